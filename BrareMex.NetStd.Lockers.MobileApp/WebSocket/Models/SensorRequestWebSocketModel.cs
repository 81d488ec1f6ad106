/*
 * Request sent by MobileClient.SensorRequest to read one sensor, addressed by sensor id, board
 * number and pin, with its sensor type given as a CanFrameType.
 */
using BrareMex.NetStd.Lockers.MobileApp.WebSocket.Enums;

namespace BrareMex.NetStd.Lockers.MobileApp.WebSocket.Models
{
    public class SensorRequestWebSocketModel : AbstractLockersWebSocketModel
    {
        public string SensorId { get; set; }
        public int Pin { get; set; }
        public CanFrameType SensorType { get; set; }
        public int BoardIdentifiant { get; set; }
        public override WebSocketContents WebSocketContent { get; set; } = WebSocketContents.SensorRequest;
    }
}
