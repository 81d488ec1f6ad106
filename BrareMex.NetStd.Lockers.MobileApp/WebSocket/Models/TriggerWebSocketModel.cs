/*
 * Message whose Content names another content kind, separate from its own WebSocketContent, which
 * stays Trigger.
 */
using BrareMex.NetStd.Lockers.MobileApp.WebSocket.Enums;

namespace BrareMex.NetStd.Lockers.MobileApp.WebSocket.Models
{
    public class TriggerWebSocketModel : AbstractLockersWebSocketModel
    {
        public WebSocketContents Content { get; set; }
        public override WebSocketContents WebSocketContent { get; set; } = WebSocketContents.Trigger;
    }
}
