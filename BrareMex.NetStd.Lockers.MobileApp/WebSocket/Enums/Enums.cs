namespace BrareMex.NetStd.Lockers.MobileApp.WebSocket.Enums;

/// <summary>
/// The kind of a locker board's sensor; Close reads 1 when the door is closed.
/// </summary>
public enum CanFrameType
{
    Close, Temperature, Humidity
}

public enum WebSocketContents
{
    CodeRequest, Discover, DiscoverEnd, DiscoverResult, Led, OpenLocker, Reboot, Restart,
    Scan, SensorRequest, SensorResult, Trigger
}

public enum WebSocketTypes
{
    Request, Response
}

public enum ClientWebSocketTypes
{
    Mobile, Board
}

public enum BoardTypes
{
    Locker, Sensor
}

public enum LedStripAnimations
{
    None, Fixed, Blink
}
