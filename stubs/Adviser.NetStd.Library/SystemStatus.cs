// Stands in for the Adviser.NetStd.Library package: the status a server answer carries (0, no member, is neither).
namespace Adviser.NetStd.Library.Enum
{
    public enum SystemStatus { OK = 1, Successfull = 2 }
}
