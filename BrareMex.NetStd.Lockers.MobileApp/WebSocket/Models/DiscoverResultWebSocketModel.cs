/*
 * Incoming message for one board found during discovery, raised through
 * MobileClient.OnDiscoverResult with the board's type, identifier number and source.
 */
using BrareMex.NetStd.Lockers.MobileApp.WebSocket.Enums;

namespace BrareMex.NetStd.Lockers.MobileApp.WebSocket.Models
{
    public class DiscoverResultWebSocketModel : AbstractLockersWebSocketModel
    {
        public string SourceId { get; set; }
        public override WebSocketContents WebSocketContent { get; set; } = WebSocketContents.DiscoverResult;
        public BoardTypes BoardType { get; set; }
        public int BoardIdentifiant { get; set; }
    }
}
