/*
 * Response body of registration calls, carrying only the reported SystemStatus.
 */
using Adviser.NetStd.Library.Enum;

namespace BrareMex.NetStd.Lockers.MobileApp.Models.Core;

public class RegisterResult
{
    public virtual SystemStatus SystemStatus { get; set; }
}
