/*
 * Request sent by MobileClient.Led to set an LED on a board pin to red, green and blue values with
 * an animation; the model does not check the range of any channel.
 */
using BrareMex.NetStd.Lockers.MobileApp.WebSocket.Enums;

namespace BrareMex.NetStd.Lockers.MobileApp.WebSocket.Models
{
    public class LedWebSocketModel : AbstractLockersWebSocketModel
    {
        public string DestinationId { get; set; }
        public string BoardId { get; set; }
        public int BoardIdentifiant { get; set; }
        public int Pin { get; set; }
        public int Red { get; set; }
        public int Green { get; set; }
        public int Blue { get; set; }
        public LedStripAnimations Animation { get; set; }
        public override WebSocketContents WebSocketContent { get; set; } = WebSocketContents.Led;
    }
}
