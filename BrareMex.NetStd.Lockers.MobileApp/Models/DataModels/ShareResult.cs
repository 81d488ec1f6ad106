using BrareMex.NetStd.Lockers.MobileApp.Models.Core;
using CommunityToolkit.Mvvm.ComponentModel;

namespace BrareMex.NetStd.Lockers.MobileApp.Models.DataModels
{
    /// <summary>
    /// Answer of Share/Add: whether the share was made, and its link.
    /// </summary>
    public partial class ShareResult : AbstractDataModel
    {
        [ObservableProperty]
        private bool success;

        [ObservableProperty]
        private string link;
    }
}
