using BrareMex.NetStd.Lockers.MobileApp.Extensions;
using BrareMex.NetStd.Lockers.MobileApp.Jobs;
using BrareMex.NetStd.Lockers.MobileApp.Models.Authentication;
using BrareMex.NetStd.Lockers.MobileApp.Models.Enums;
using BrareMex.NetStd.Lockers.MobileApp.Persistence.Context;
using BrareMex.NetStd.Lockers.MobileApp.Properties;
using BrareMex.NetStd.Lockers.MobileApp.Serializers;
using BrareMex.NetStd.Lockers.MobileApp.WebSocket;
using BrareMex.NetStd.Lockers.Persistence.Context;
using BrareMex.NetStd.Lockers.Persistence.Models.Authentication;
using Plugin.PushNotification;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrareMex.NetStd.Lockers.MobileApp
{
    public partial class App : Xamarin.Forms.Application
    {
    }
}
