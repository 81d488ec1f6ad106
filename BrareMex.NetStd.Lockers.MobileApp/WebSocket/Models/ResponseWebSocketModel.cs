/*
 * Message model whose content kind has no default of its own, so it starts at the enum's zero
 * value.
 */
using BrareMex.NetStd.Lockers.MobileApp.WebSocket.Enums;

namespace BrareMex.NetStd.Lockers.MobileApp.WebSocket.Models
{
    public class ResponseWebSocketModel : AbstractLockersWebSocketModel
    {
        public override WebSocketContents WebSocketContent { get; set; }
    }
}
