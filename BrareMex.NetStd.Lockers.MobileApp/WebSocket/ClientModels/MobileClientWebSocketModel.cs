/*
 * Mobile subtype of the client description, adding no members of its own.
 */
namespace BrareMex.NetStd.Lockers.MobileApp.WebSocket.ClientModels
{
    public class MobileClientWebSocketModel : AbstractClientWebSocketModel
    {

    }
}
