/*
 * Incoming end-of-discovery message raised through MobileClient.OnDiscoverEnd. Duration is
 * computed as End minus Start, so 10:00:00 to 10:00:30 gives 30 seconds.
 */
using BrareMex.NetStd.Lockers.MobileApp.WebSocket.Enums;
using System;

namespace BrareMex.NetStd.Lockers.MobileApp.WebSocket.Models
{
    public class DiscoverEndWebSocketModel : AbstractLockersWebSocketModel
    {
        public string SourceId { get; set; }
        public override WebSocketContents WebSocketContent { get; set; } = WebSocketContents.DiscoverEnd;
        public DateTime Start { get; set; }
        public DateTime End { get; set; }
        public TimeSpan Duration { get => End - Start; }
    }
}
