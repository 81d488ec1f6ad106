// Stand-in for the locker boards' hub the app's MobileClient talks to (SignalR, PascalCase JSON, enums as numbers).
using Microsoft.AspNetCore.SignalR;

namespace LockersServer;

// Every message the app sends, read case-insensitively; each method reads the members its model has.
public record HubMessage(string? Id, string? ApiaryId, string? DestinationId, string? LockerOwnershipId, string? Code, bool ClearOwner,
    string? SensorId, int SensorType, int BoardIdentifiant, int Pin);

public class LockersHub(Db db, IHubContext<LockersHub> hubContext) : Hub
{
    const int Unknown = 0, CodeInvalid = 1, Unauthorized = 2; // WebSocketErrors
    const int DiscoverEnd = 2, DiscoverResult = 3, SensorResult = 10, Response = 1; // WebSocketContents, WebSocketTypes

    string? ApiaryId => Context.Items.TryGetValue("ApiaryId", out var v) ? v as string : null;
    IEnumerable<Locker> Lockers => db.Lockers.Where(l => l.ApiaryId == ApiaryId);

    public override Task OnConnectedAsync() => Clients.Caller.SendAsync("Login");

    static object Result(Locker l, Sensor s) => new
    {
        Id = Db.NewId(), WebSocketContent = SensorResult, Type = Response, SensorId = s.Id, s.SensorValue, SensorValueText = Db.SensorText(s),
        LockerId = l.Id, SourceId = l.ApiaryId, l.BoardIdentifiant, l.Pin, s.SensorType
    };

    async Task Locked(Func<Task> f, string? to = null)
    {
        await Db.Gate.WaitAsync();
        try { if ((to ?? ApiaryId) == null) await Clients.Caller.SendAsync("Error", Unauthorized); else await f(); }
        finally { Db.Gate.Release(); }
    }

    public async Task Login(HubMessage m)
    {
        if (db.Api(m.ApiaryId) == null) { await Clients.Caller.SendAsync("Error", Unauthorized); return; }
        Context.Items["ApiaryId"] = m.ApiaryId;
        await Groups.AddToGroupAsync(Context.ConnectionId, m.ApiaryId!);
        await Locked(async () =>
        {
            await Clients.Caller.SendAsync("Response", "Login");
            foreach (var l in Lockers) foreach (var s in l.Sensors) await Clients.Caller.SendAsync("SensorResult", Result(l, s));
        });
    }

    Ownership? Allowed(HubMessage m) => db.Own(m.LockerOwnershipId) is { } o && db.Usable(o) && db.Lock(o.LockerId)?.ApiaryId == (m.DestinationId ?? ApiaryId) ? o : null;

    // A code request names its apiary (DestinationId), so it is answered even before the caller's Login arrives.
    public Task CodeRequest(HubMessage m) => Locked(() => Allowed(m) != null ? Clients.Caller.SendAsync("CodeResult", true) : Clients.Caller.SendAsync("Error", Unauthorized), m.DestinationId);

    public Task OpenLocker(HubMessage m) => Locked(async () =>
    {
        if (Allowed(m) is not { } o) { await Clients.Caller.SendAsync("Error", Unauthorized); return; }
        var l = db.Lock(o.LockerId)!;
        if (m.Code != l.Code) { await Clients.Caller.SendAsync("Error", CodeInvalid); return; }
        o.NumberAttempt++;
        var owner = o.ParentId == null ? o : db.Own(o.ParentId)!;
        db.Act(owner.AccountId, o == owner ? 7 : 6, o == owner ? $"Casier {l.Name} ouvert" : $"Votre casier {l.Name} partagé a été ouvert");
        if (m.ClearOwner) db.Remove(o);
        await Clients.Caller.SendAsync("OpenLockerResult", true);
        // The door opens, then closes again a few seconds later, as a board would report it.
        var close = l.Sensors.Where(s => s.SensorType == 0).ToList();
        foreach (var s in close) { s.SensorValue = 0; await Clients.Group(l.ApiaryId).SendAsync("SensorResult", Result(l, s)); }
        _ = Task.Delay(5000).ContinueWith(async _ =>
        {
            await Db.Gate.WaitAsync();
            try { foreach (var s in close) { s.SensorValue = 1; await hubContext.Clients.Group(l.ApiaryId).SendAsync("SensorResult", Result(l, s)); } }
            finally { Db.Gate.Release(); }
        });
    });

    public Task SensorRequest(HubMessage m) => Locked(async () =>
    {
        var hit = Lockers.SelectMany(l => l.Sensors.Select(s => (l, s)))
            .FirstOrDefault(x => x.s.Id == m.SensorId || (m.SensorId == null && x.l.BoardIdentifiant == m.BoardIdentifiant && x.l.Pin == m.Pin && x.s.SensorType == m.SensorType));
        await (hit.s == null ? Clients.Caller.SendAsync("Error", Unknown) : Clients.Caller.SendAsync("SensorResult", Result(hit.l, hit.s)));
    });

    public Task Discover(HubMessage m) => Locked(async () =>
    {
        var start = DateTime.Now;
        foreach (var b in Lockers.Select(l => l.BoardIdentifiant).Distinct())
            await Clients.Caller.SendAsync("DiscoverResult", new { Id = Db.NewId(), WebSocketContent = DiscoverResult, Type = Response, SourceId = ApiaryId, BoardType = 0, BoardIdentifiant = b });
        await Clients.Caller.SendAsync("DiscoverEnd", new { Id = Db.NewId(), WebSocketContent = DiscoverEnd, Type = Response, SourceId = ApiaryId, Start = start, End = DateTime.Now });
    });

    /// <summary>
    /// Restart, Reboot and Led only answer with the message's Id, and no board is acted on.
    /// </summary>
    public Task Restart(HubMessage m) => Locked(() => Clients.Caller.SendAsync("Response", m.Id));
    public Task Reboot(HubMessage m) => Locked(() => Clients.Caller.SendAsync("Response", m.Id));
    public Task Led(HubMessage m) => Locked(() => Clients.Caller.SendAsync("Response", m.Id));
}
