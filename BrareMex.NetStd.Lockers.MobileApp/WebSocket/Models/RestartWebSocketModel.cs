/*
 * Restart request that MobileClient.Restart sends to the destination named by DestinationId.
 */
using BrareMex.NetStd.Lockers.MobileApp.WebSocket.Enums;

namespace BrareMex.NetStd.Lockers.MobileApp.WebSocket.Models
{
    public class RestartWebSocketModel : AbstractLockersWebSocketModel
    {
        public string DestinationId { get; set; }
        public override WebSocketContents WebSocketContent { get; set; } = WebSocketContents.Restart;
    }
}
