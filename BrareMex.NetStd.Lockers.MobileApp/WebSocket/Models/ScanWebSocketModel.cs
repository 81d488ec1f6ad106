/*
 * Message carrying text scanned at the source named by SourceId; its content kind is Scan.
 */
using BrareMex.NetStd.Lockers.MobileApp.WebSocket.Enums;

namespace BrareMex.NetStd.Lockers.MobileApp.WebSocket.Models
{
    public class ScanWebSocketModel : AbstractLockersWebSocketModel
    {
        public string SourceId { get; set; }
        public string ScannedText { get; set; }
        public override WebSocketContents WebSocketContent { get; set; } = WebSocketContents.Scan;
    }
}
