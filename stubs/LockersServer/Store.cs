// Stand-in for the lockers server's data: in-memory records loaded from seed.json.
using System.Text.Json;

namespace LockersServer;

public class Account { public string Id = "", Email = "", Password = ""; public string? Name, Firstname, PhoneNumber, ProfileIcon, LanguageId = "fr"; public bool IsAdmin; public List<string> Apiaries = new(); public List<int> NotificationsOff = new(); }
public class Apiary { public string Id = "", Name = ""; public string? Identifiant, CustomerName, AreaName, SectorName, Domain, Picture; public bool LockerPageEnabled = true, LoanPageEnabled, FreePageEnabled; public double Latitude, Longitude; public List<string> AdminIds = new(); }
public class Group { public string Id = "", ApiaryId = "", Name = ""; public int LockerNumberMax; public double? Days; }
public class Sensor { public string Id = ""; public int SensorType; public double SensorValue; }
public class Locker { public string Id = "", ApiaryId = "", GroupId = "", Name = "", Code = ""; public bool Pmr; public int BoardIdentifiant, Pin; public List<Sensor> Sensors = new(); }
public class Ownership { public string Id = "", LockerId = ""; public string? AccountId, ParentId, PhoneNumber, Comment, CustomName; public double? Days; public DateTime Expiration, TimeCreated; public int? NumberAttemptMax; public int NumberAttempt; public bool IsFavourite, Network; }
public class Activity { public string Id = ""; public string? AccountId, Data; public double Days; public DateTime DateHour; public int Type; public bool Viewed; }
public class Post { public string Id = ""; public string? Title, Subtitle, Picture, RedirectUrl; public double Days; public DateTime DateTimeAppearance; }
public class Badge { public string Id = ""; public string? Identifiant, Name, AccountId; public double? Days; public DateTime? Expiration; public bool Enabled; public int Type; }
public class EmailAddress { public string Id = "", AccountId = "", Email = ""; public bool Enabled; }
public class ImportantMessage { public string? Version, Message, ButtonText; public bool LockApp; }
public record Session(string AccountId, string? Device, string? Version);
public record PushToken(string AccountId, string Token, string? Platform, int Badge);
public record PhoneCheck(string AccountId, string PhoneNumber, string Code);

public class Db
{
    public static readonly SemaphoreSlim Gate = new(1, 1);
    public List<Account> Accounts = new();
    public List<Dictionary<string, string>> Languages = new();
    public Dictionary<string, Dictionary<string, string>> Translations = new();
    public List<Apiary> Apiaries = new();
    public List<Group> Groups = new();
    public List<Locker> Lockers = new();
    public List<Ownership> Ownerships = new();
    public List<Activity> Activities = new();
    public List<Post> Posts = new();
    public List<Badge> Badges = new();
    public List<EmailAddress> EmailAddresses = new();
    public List<ImportantMessage> ImportantMessages = new();
    public Dictionary<string, Session> Sessions = new();
    public List<PushToken> Tokens = new();
    public List<PhoneCheck> PhoneChecks = new();

    // Seed dates are "Days" from now, so the seed stays valid whenever it is started.
    public static Db Load(string path)
    {
        var db = JsonSerializer.Deserialize<Db>(File.ReadAllText(path), new JsonSerializerOptions { IncludeFields = true, PropertyNameCaseInsensitive = true })!;
        var now = DateTime.Now;
        foreach (var o in db.Ownerships) { o.Expiration = o.Days is { } d ? now.AddDays(d) : DateTime.MaxValue; o.TimeCreated = now.AddDays(-10); }
        foreach (var a in db.Activities) a.DateHour = now.AddDays(a.Days);
        foreach (var p in db.Posts) p.DateTimeAppearance = now.AddDays(p.Days);
        foreach (var b in db.Badges) b.Expiration = b.Days is { } d ? now.AddDays(d) : null;
        return db;
    }

    public static string NewId() => Guid.NewGuid().ToString("N")[..12];
    public Account? Acc(string? id) => Accounts.FirstOrDefault(a => a.Id == id);
    public Apiary? Api(string? id) => Apiaries.FirstOrDefault(a => a.Id == id);
    public Locker? Lock(string? id) => Lockers.FirstOrDefault(l => l.Id == id);
    public Ownership? Own(string? id) => Ownerships.FirstOrDefault(o => o.Id == id);
    public IEnumerable<Ownership> SharesOf(Ownership o) => Ownerships.Where(s => s.ParentId == o.Id);
    public Ownership? Owner(Locker l) => Ownerships.FirstOrDefault(o => o.LockerId == l.Id && o.ParentId == null && o.Expiration > DateTime.Now);

    // An ownership can be used while it and its parent are unexpired and its openings are not used up.
    public bool Usable(Ownership? o) => o != null && o.Expiration > DateTime.Now && (o.NumberAttemptMax is not > 0 || o.NumberAttempt < o.NumberAttemptMax)
        && (o.ParentId == null || Usable(Own(o.ParentId)));

    public void Remove(Ownership o) { foreach (var s in SharesOf(o).ToList()) Ownerships.Remove(s); Ownerships.Remove(o); }

    public void Act(string? accountId, int type, string data)
    {
        if (Acc(accountId) != null) Activities.Add(new Activity { Id = NewId(), AccountId = accountId, Type = type, Data = data, DateHour = DateTime.Now });
    }

    public static string SensorText(Sensor s) => s.SensorType switch { 0 => s.SensorValue == 1 ? "Fermé" : "Ouvert", 1 => $"{s.SensorValue:0.#} °C", _ => $"{s.SensorValue:0} %" };
    public static string[] SensorTypes = { "Fermeture", "Température", "Humidité" };
}
