using BrareMex.NetStd.Lockers.MobileApp.Models.Core;
using CommunityToolkit.Mvvm.ComponentModel;

namespace BrareMex.NetStd.Lockers.MobileApp.Models.DataModels;

/// <summary>
/// The apiary an app link names, and whether the user's e-mail domain may use it.
/// </summary>
public partial class ApiaryAppLink : AbstractDataModel
{
    [ObservableProperty]
    private Apiary apiary;
    [ObservableProperty]
    private bool isDomainValid;
}
