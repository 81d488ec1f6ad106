using CommunityToolkit.Mvvm.ComponentModel;

namespace BrareMex.NetStd.Lockers.MobileApp.Models.Core;

/// <summary>
/// Base of every model read from the API: an observable object with its Id and creation time.
/// </summary>
public partial class AbstractDataModel : ObservableObject
{
    [ObservableProperty]
    private string id;

    [ObservableProperty]
    private DateTime timeCreated;
}
