/*
 * Holds the login key for a connection update as a toolkit-generated observable property.
 */
using BrareMex.NetStd.Lockers.MobileApp.Models;
using CommunityToolkit.Mvvm.ComponentModel;
using Xamarin.Essentials;

namespace BrareMex.NetStd.Lockers.MobileApp.ViewModels
{
    public partial class UpdateConnectionViewModel : AbstractViewModel
    {
        /// <summary>
        /// Without a property: target, this attribute applies to the field, not to the generated
        /// LoginKey property.
        /// </summary>
        [FormPostHttpProperty]
        [ObservableProperty]
        private string loginKey;

        public UpdateConnectionViewModel()
        {
        }
    }
}
