/*
 * Incoming sensor reading raised through MobileClient.OnSensorResult. It carries the value both as
 * a number and as text, along with the sensor, locker, source, board and pin it came from.
 */
using BrareMex.NetStd.Lockers.MobileApp.WebSocket.Enums;

namespace BrareMex.NetStd.Lockers.MobileApp.WebSocket.Models
{
    public class SensorResultWebSocketModel : AbstractLockersWebSocketModel
    {
        public string SensorId { get; set; }
        public double SensorValue { get; set; }
        public string SensorValueText { get; set; }
        public string LockerId { get; set; }
        public string SourceId { get; set; }
        public int BoardIdentifiant { get; set; }
        public int Pin { get; set; }
        public CanFrameType SensorType { get; set; }
        public override WebSocketContents WebSocketContent { get; set; } = WebSocketContents.SensorResult;
    }
}
