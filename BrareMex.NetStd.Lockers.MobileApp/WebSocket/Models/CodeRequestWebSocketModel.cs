/*
 * Request that MobileClient.CodeRequest sends to check a code for a locker ownership at a
 * destination, with a Test flag; its content kind is CodeRequest.
 */
using BrareMex.NetStd.Lockers.MobileApp.WebSocket.Enums;


namespace BrareMex.NetStd.Lockers.MobileApp.WebSocket.Models
{
    public class CodeRequestWebSocketModel : AbstractLockersWebSocketModel
    {
        public string DestinationId { get; set; }
        public string LockerOwnershipId { get; set; }
        public string Code { get; set; }
        public bool Test { get; set; }
        public override WebSocketContents WebSocketContent { get; set; } = WebSocketContents.CodeRequest;
    }
}
