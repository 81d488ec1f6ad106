#pragma warning disable CS1591

#pragma warning restore CS1591

[assembly: global::Xamarin.Forms.Xaml.XamlResourceIdAttribute("BrareMex.NetStd.Lockers.MobileApp.Views.ApiaryPages.ApiaryDetail.xaml", "Views/ApiaryPages/ApiaryDetail.xaml", typeof(global::BrareMex.NetStd.Lockers.MobileApp.Views.ApiaryPages.ApiaryDetail))]

namespace BrareMex.NetStd.Lockers.MobileApp.Views.ApiaryPages {
    
    
    [global::Xamarin.Forms.Xaml.XamlFilePathAttribute("Views/ApiaryPages/ApiaryDetail.xaml")]
    public partial class ApiaryDetail : global::Xamarin.Forms.ContentPage {
        
        private void InitializeComponent() {
            global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(ApiaryDetail));
            page = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.ContentPage>(this, "page");
            LockerList = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.ScrollView>(this, "LockerList");
        }
        
        /// <summary>
        /// Plays the tap effect, then asks the server for an access code for the locker; returns
        /// early if the hub is not connected or a request is already running.
        /// </summary>
        private async global::System.Threading.Tasks.Task RequestLockerCode(global::Xamarin.Forms.View element, global::BrareMex.NetStd.Lockers.MobileApp.Models.Core.LockerOwnership locker) {
            await global::BrareMex.NetStd.Lockers.MobileApp.Utilities.EffectUtility.LockerEffect(element);
            
            // Checked before the tap guard, so a disconnected tap never sets CanClick to false.
            if (App.client?.Connection?.State != global::Microsoft.AspNetCore.SignalR.Client.HubConnectionState.Connected) {
                ShowConnectionError(global::BrareMex.NetStd.Lockers.MobileApp.Factories.TranslationFactory.Translate("apiary_unavailable"));
                return;
            }
            
            if (!Model.CanClick) {
                return;
            }
            // Blocks repeat taps until the request finishes; the flag is only reset at the end, so
            // an exception below would leave taps blocked.
            Model.CanClick = false;
            
            if (Model.IsAdmin) {
                var ownership = await new global::BrareMex.NetStd.Lockers.MobileApp.Jobs.SyncJob().GetOne<global::BrareMex.NetStd.Lockers.MobileApp.Models.Core.LockerOwnership>("Locker", "GetOwnership", new string[] { locker.Id });
                // For admins the id is overwritten with the looked-up ownership id; a failed
                // lookup leaves it null, which sends the error branch below.
                locker.Id = ownership?.Id;
            }
            
            if (!string.IsNullOrEmpty(locker?.Id)) {
                await App.client.CodeRequest(new global::BrareMex.NetStd.Lockers.MobileApp.WebSocket.Models.CodeRequestWebSocketModel() {
                    LockerOwnershipId = locker.Id,
                    DestinationId = Model.Apiary.Id
                });
            } else {
                global::BrareMex.NetStd.Lockers.MobileApp.Factories.ToastFactory.ToastError(global::BrareMex.NetStd.Lockers.MobileApp.Factories.TranslationFactory.Translate("error_occurred"));
            }
            
            // Keeps taps blocked 500 ms after the request to absorb rapid repeats.
            await global::System.Threading.Tasks.Task.Delay(500);
            Model.CanClick = true;
        }
    }
}
