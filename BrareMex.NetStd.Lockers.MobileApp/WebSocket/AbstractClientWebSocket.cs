/*
 * Wraps a SignalR hub connection that keeps trying to connect until Disconnect stops it. The
 * constructor stores the URL, starts Connect, and registers handlers for the hub's ForceExit,
 * Login, Error and Response messages. When the hub asks for a login, the client sends the
 * ClientWebSocketModel supplied by the subclass, and a "Login" response raises OnLogged. Each
 * close of the connection calls Connect again, so the reconnect flag is the only thing that ends
 * the cycle. Subclasses send requests through SendAsync, which sends only while the connection is
 * up.
 */
using BrareMex.NetStd.Lockers.MobileApp.Models.Enums;
using BrareMex.NetStd.Lockers.MobileApp.WebSocket.ClientModels;
using Microsoft.AspNetCore.SignalR.Client;
using System;
using System.Linq;
using System.Net;
using System.Threading.Tasks;

namespace BrareMex.NetStd.Lockers.MobileApp.WebSocket
{
    public abstract class AbstractClientWebSocket
    {
        /// <summary>
        /// Built on first access from ServerWebSocketUrl. Because the instance is cached, changing
        /// ServerWebSocketUrl afterwards does not affect a connection that already exists.
        /// </summary>
        public HubConnection Connection
        {
            get
            {
                if (connection == null)
                {
                    connection = new HubConnectionBuilder()
                    .WithUrl(ServerWebSocketUrl, options =>
                    {
                    }).Build();
                }
                return connection;
            }
        }

        protected string ServerWebSocketUrl;
        /// <summary>
        /// A new GUID for each instance, so each client object reports its own key unless a
        /// subclass overrides it.
        /// </summary>
        protected virtual string KeyId { get; set; } = Guid.NewGuid().ToString();
        protected virtual string Name { get; set; }
        protected virtual string ApiaryId { get; set; }


        private HubConnection connection;
        /// <summary>
        /// Only Disconnect clears this flag. Connect checks it first, so once it is false, neither
        /// the retry loop nor the Closed handler starts the connection again.
        /// </summary>
        public bool reconnect = true;

        /// <summary>
        /// Built by the subclass and sent to the hub by Login.
        /// </summary>
        public abstract AbstractClientWebSocketModel ClientWebSocketModel
        {
            get;
        }

        public delegate void ErrorEventHandler(WebSocketErrors error);
        public event ErrorEventHandler ErrorReceived;

        public event EventHandler OnLogged;
        public delegate void ResponseEventHandler(string error);
        public event ResponseEventHandler ResponseReceived;

        public AbstractClientWebSocket(string serverWebSocketUrl = Constants.DefaultWebSocketUrl)
        {
            ServerWebSocketUrl = serverWebSocketUrl;
            reconnect = true;
            // Connect is async void, so the constructor does not wait for the connection; the
            // handlers below are registered after the start has begun.
            Connect();

            // The hub can end this client: ForceExit runs Disconnect, which also stops
            // reconnecting.
            Connection.On("ForceExit", () =>
            {
                return Disconnect();
            });

            Connection.On("Login", Login);

            Connection.On<WebSocketErrors>("Error", (error) =>
            {
                ErrorReceived?.Invoke(error);
            });


            Connection.On<String>("Response", (id) =>
            {
                // A Response whose id is "Login" confirms the login and raises OnLogged; every
                // other id goes to ResponseReceived.
                if (id == "Login")
                {
                    OnLogged?.Invoke(this, null);
                }
                else
                {
                    ResponseReceived?.Invoke(id);
                }
            });

            // Any close, including one caused by Disconnect, calls Connect, which returns at once
            // if reconnect is false.
            Connection.Closed += Connection_Closed;
        }

        async Task Connection_Closed(Exception arg)
        {
            await Task.Run(Connect);
        }

        public virtual void Error(WebSocketErrors error)
        {
            Console.WriteLine($"WEB SOCKET ERROR : {error}");
        }

        /// <summary>
        /// The page that built this client may already be stopping it when the hub's login request
        /// comes in; the send then fails like a failed start in Connect, instead of ending the app.
        /// </summary>
        protected virtual async void Login()
        {
            try
            {
                await Connection.SendAsync("Login", this.ClientWebSocketModel);
            }
            catch (Exception ex)
            {
                Console.WriteLine("ERROR : " + ex.Message);
            }
        }

        /// <summary>
        /// Retries every five seconds until the connection is up, unless Disconnect has cleared
        /// reconnect. Each failed attempt waits without blocking the calling thread (the UI thread
        /// when a page built the client) and then recurses.
        /// </summary>
        protected virtual async void Connect()
        {
            if (!reconnect)
            {
                return;
            }   

            try
            {
                await Connection.StartAsync();
                Console.WriteLine("Connected on server " + ServerWebSocketUrl + " with id " + KeyId);
            }
            catch (Exception ex)
            {
                Console.WriteLine("ERROR : " + ex.Message);
            }

            // A failed start reaches this point. With the server down, for example, attempts start
            // at about 0, 5 and 10 seconds, and each one schedules the next after the delay.
            if (Connection.State != HubConnectionState.Connected)
            {
                await Task.Delay(5000);
                Connect();
            }
        }

        public virtual async Task Disconnect()
        {
            // Only a connected client clears reconnect. Called while the client is still
            // connecting or retrying, Disconnect does nothing and the retries continue.
            if (Connection.State == HubConnectionState.Connected)
            {
                reconnect = false;
                await Connection.StopAsync();
            }
        }

        /// <summary>
        /// Returns false and sends nothing when the connection is not up. A send that fails while
        /// connected surfaces as an exception from Connection.SendAsync.
        /// </summary>
        protected virtual async Task<bool> SendAsync(string methodName, object data)
        {
            if (Connection.State == HubConnectionState.Connected)
            {
                await Connection.SendAsync(methodName, data);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Joins every local address whose text contains a dot, which keeps IPv4 forms and joins
        /// them as "a / b". A failure in either lookup yields "NO IP".
        /// </summary>
        protected static string Ip
        {
            get
            {
                try
                {
                    var host = Dns.GetHostEntry(Dns.GetHostName());
                    return string.Join(" / ", host.AddressList.Where(d => d.ToString().Contains('.')).Select(d => d.ToString()));
                }
                catch
                {
                    return "NO IP";
                }
            }
        }
    }
}
