using BrareMex.NetStd.Lockers.MobileApp.Models.Core;

namespace BrareMex.NetStd.Lockers.MobileApp.Models.DataModels;

/// <summary>
/// A locker's place in a group, as a locker demand returns it.
/// </summary>
public partial class LockerGroup : AbstractDataModel
{
}
