/*
 * Base for every message model: each instance gets a new GUID id, is a Request by default, and
 * names its content kind.
 */
using BrareMex.NetStd.Lockers.MobileApp.WebSocket.Enums;
using System;

namespace BrareMex.NetStd.Lockers.MobileApp.WebSocket.Models
{
    public abstract class AbstractLockersWebSocketModel
    {
        public string Id { get; set; } = Guid.NewGuid().ToString();
        public abstract WebSocketContents WebSocketContent { get; set; }
        public WebSocketTypes Type { get; set; } = WebSocketTypes.Request;
    }
}
