/*
 * Request sent by MobileClient.OpenLocker to open a locker. It carries the ownership, code, pin,
 * board and delay values, plus ClearOwner; the model validates none of them.
 */
using BrareMex.NetStd.Lockers.MobileApp.WebSocket.Enums;

namespace BrareMex.NetStd.Lockers.MobileApp.WebSocket.Models
{
    public class OpenLockerWebSocketModel : AbstractLockersWebSocketModel
    {
        public string LockerOwnershipId { get; set; }
        public string Code { get; set; }
        public bool ClearOwner { get; set; }
        public int Pin { get; set; }
        public int Delay { get; set; }
        public int DelayMultiplicator { get; set; }
        public int BoardIdentifiant { get; set; }

        public override WebSocketContents WebSocketContent { get; set; } = WebSocketContents.OpenLocker;
    }
}
