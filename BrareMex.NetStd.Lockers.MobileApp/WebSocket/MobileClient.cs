/*
 * Mobile-side hub client for one apiary. It turns hub messages about discovery, sensors, codes and
 * locker opening into C# events, and sends matching requests. Each request method passes its model
 * to SendAsync under the method's own name, so a request made while disconnected is dropped
 * without an error. The handlers are registered in the constructor, after the base class has begun
 * connecting and has added its own. ClientWebSocketModel identifies this client at login as a
 * Mobile type, with its apiary id, address and app version.
 */
using BrareMex.NetStd.Lockers.MobileApp.WebSocket.Enums;
using BrareMex.NetStd.Lockers.MobileApp.WebSocket.Models;
using Microsoft.AspNetCore.SignalR.Client;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using BrareMex.NetStd.Lockers.MobileApp.WebSocket.ClientModels;

namespace BrareMex.NetStd.Lockers.MobileApp.WebSocket
{
    public class MobileClient : AbstractClientWebSocket
    {
        public delegate void DiscoverResultHandler(DiscoverResultWebSocketModel model);
        public event DiscoverResultHandler OnDiscoverResult;

        public delegate void DiscoverEndHandler(DiscoverEndWebSocketModel model);
        public event DiscoverEndHandler OnDiscoverEnd;

        public delegate void SensorResultHandler(SensorResultWebSocketModel model);
        public event SensorResultHandler OnSensorResult;


        public delegate void CodeResultEventHandler(bool success);
        public event CodeResultEventHandler CodeResultReceived;


        public delegate void OpenLockerResultHandler(bool success);
        public event CodeResultEventHandler OpenLockerResultReceived;


        /// <summary>
        /// The url goes to the base constructor, which starts connecting before ApiaryId and Name
        /// are set; in this class both are read only when the login model is built.
        /// </summary>
        public MobileClient(string apiaryId, string url = Constants.DefaultWebSocketUrl, string name = "Mobile") : base(url)
        {
            ApiaryId = apiaryId;
            Name = name;

            // Asynchronous events
            Connection.On<DiscoverEndWebSocketModel>("DiscoverEnd", model =>
            {
                OnDiscoverEnd?.Invoke(model);
            });

            Connection.On<DiscoverResultWebSocketModel>("DiscoverResult", model =>
            {
                OnDiscoverResult?.Invoke(model);
            });

            Connection.On<SensorResultWebSocketModel>("SensorResult", model =>
            {
                OnSensorResult?.Invoke(model);
            });

            Connection.On<bool>("CodeResult", success =>
            {
                CodeResultReceived?.Invoke(success);
            });

            Connection.On<bool>("OpenLockerResult", success =>
            {
                OpenLockerResultReceived?.Invoke(success);
            });

            Connection.On("Test", () =>
            {
            });
        }

        /// <summary>
        /// Like the other request methods, this returns once SendAsync finishes; its result, false
        /// when not connected, is not passed on to the caller.
        /// </summary>
        public async Task Restart(RestartWebSocketModel model)
        {
            await SendAsync("Restart", model);
        }

        public async Task Discover(DiscoverWebSocketModel model)
        {
            await SendAsync("Discover", model);
        }

        public async Task Reboot(RebootWebSocketModel model)
        {
            await SendAsync("Reboot", model);
        }

        public async Task CodeRequest(CodeRequestWebSocketModel model)
        {
            await SendAsync("CodeRequest", model);
        }

        public async Task OpenLocker(OpenLockerWebSocketModel model)
        {
            await SendAsync("OpenLocker", model);
        }

        public async Task SensorRequest(SensorRequestWebSocketModel model)
        {
            await SendAsync("SensorRequest", model);
        }

        public async Task Led(LedWebSocketModel model)
        {
            await SendAsync("Led", model);
        }

        /// <summary>
        /// Built anew on each read, so Ip and the app version are read again at every login.
        /// </summary>
        public override AbstractClientWebSocketModel ClientWebSocketModel => new AbstractClientWebSocketModel
        {
            Key = KeyId,
            Name = Name,
            Type = ClientWebSocketTypes.Mobile,
            ApiaryId = ApiaryId,
            IpAddress = Ip,
            Version = VersionTracking.CurrentVersion
        };
    }
}
