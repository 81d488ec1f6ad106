using BrareMex.NetStd.Lockers.MobileApp.Jobs;
using BrareMex.NetStd.Lockers.MobileApp.Models.Core;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrareMex.NetStd.Lockers.MobileApp.Views
{
    public partial class ApiaryPage : AbstractContentPage
    {
        private async Task OnPageAppearing()
        {
            try
            {
                // Without a model there is nowhere to store results, so nothing is fetched.
                if (Model == null)
                {
                    return;
                }

                Model.IsLoading = true;

                try
                {
                    // Waits at most three seconds. Any failure is swallowed, so loading continues
                    // with whatever Location the model already held.
                    var location = await Geolocation.GetLocationAsync(new GeolocationRequest(GeolocationAccuracy.Best, TimeSpan.FromSeconds(3)));
                    Model.Location = location;
                }
                catch { }

                // Current-culture ToString may use a comma as decimal separator; it is swapped for
                // a dot so the URL path segment parses. With no location, both coordinates become
                // "0".
                var latitude = Model?.Location?.Latitude.ToString()?.Replace(",", ".") ?? "0";
                var longitude = Model?.Location?.Longitude.ToString()?.Replace(",", ".") ?? "0";

                Model.Apiaries = await new SyncJob().Get<Apiary>(nameof(Apiary), $"FindByAccount/{latitude}/{longitude}");
                Model.AvailableApiaries = await new SyncJob().Get<Apiary>(nameof(Apiary), $"FindAvailable");

                ManageApiaryList();
                Model.IsLoading = false;
            }
            catch (Exception exception) { }
        }
    }
}
