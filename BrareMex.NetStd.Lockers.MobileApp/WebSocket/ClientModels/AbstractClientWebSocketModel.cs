/*
 * Describes a client to the hub by key, name, version, type, address and apiary; MobileClient
 * fills every field except the two timestamps when it logs in.
 */
using BrareMex.NetStd.Lockers.MobileApp.WebSocket.Enums;
using System;

namespace BrareMex.NetStd.Lockers.MobileApp.WebSocket.ClientModels
{
    public class AbstractClientWebSocketModel
    {
        public string Key { get; set; }
        public string Name { get; set; }
        public string Version { get; set; }
        public ClientWebSocketTypes Type { get; set; }
        public string IpAddress { get; set; }
        public DateTime FirstConnection { get; set; }
        public DateTime LastCommunication { get; set; }
        public string ApiaryId { get; set; }
    }
}
