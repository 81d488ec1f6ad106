// Stand-in for the lockers API server the app calls: routes under /Api/{Controller}/{Action}/… built
// from the app's ApiJob/SyncJob callers, working on the in-memory data of seed.json, plus the hub /LockersHub.
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Nodes;
using LockersServer;
using Microsoft.AspNetCore.StaticFiles;

var builder = WebApplication.CreateBuilder(args);
builder.Services.ConfigureHttpJsonOptions(o => { o.SerializerOptions.PropertyNamingPolicy = null; o.SerializerOptions.IncludeFields = true; });
builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
builder.Services.AddSignalR().AddJsonProtocol(o => o.PayloadSerializerOptions.PropertyNamingPolicy = null);
var db = Db.Load(Path.Combine(AppContext.BaseDirectory, "seed.json"));
builder.Services.AddSingleton(db);
var app = builder.Build();
var uploads = Path.Combine(AppContext.BaseDirectory, "uploads");
const int Successfull = 2, OK = 1, Failed = 3; // SystemStatus numbers
var now = () => DateTime.Now;

app.Use(async (c, next) =>
{
    if (!c.Request.Path.StartsWithSegments("/Api")) { await next(); return; }
    Console.WriteLine($"{c.Request.Method} {c.Request.Path}");
    await Db.Gate.WaitAsync();
    try { await next(); } finally { Db.Gate.Release(); }
});
app.MapHub<LockersHub>("/LockersHub");
app.MapGet("/Uploads/{name}", (string name) =>
{
    var path = Path.Combine(uploads, Path.GetFileName(name));
    return File.Exists(path) ? Results.File(path, new FileExtensionContentTypeProvider().TryGetContentType(path, out var t) ? t : "application/octet-stream") : Results.NotFound();
});

var api = app.MapGroup("/Api");
void On(string verb, string pattern, Func<Req, object?> f, bool anonymous = false) =>
    api.MapMethods(pattern, new[] { verb }, async (HttpContext c) =>
    {
        var r = await Req.Read(c, db);
        if (!anonymous && r.Me == null) return Results.Unauthorized();
        var o = f(r);
        return o as IResult ?? Results.Json(o, (JsonSerializerOptions?)null);
    });
IResult Status(bool ok) => ok ? Results.Ok() : Results.NotFound();
bool Eq(string? a, string? b) => string.Equals(a?.Trim(), b?.Trim(), StringComparison.OrdinalIgnoreCase);

// ---- outputs (the app's models: PascalCase, enums as numbers)
object AccountOut(Account a, string? key) => new { a.Id, a.Name, a.Firstname, a.Email, a.PhoneNumber, a.ProfileIcon, a.LanguageId, a.IsAdmin, LoginKey = key };
IEnumerable<Ownership> Mine(Account me) => db.Ownerships.Where(o => o.AccountId == me.Id && o.Expiration > now());
bool DomainValid(Account me, Apiary p) => string.IsNullOrEmpty(p.Domain) || db.EmailAddresses.Any(e => e.AccountId == me.Id && e.Enabled && e.Email.EndsWith("@" + p.Domain, StringComparison.OrdinalIgnoreCase));
double Dist(double la1, double lo1, double la2, double lo2)
{
    static double R(double d) => d * Math.PI / 180;
    var a = Math.Pow(Math.Sin(R(la2 - la1) / 2), 2) + Math.Cos(R(la1)) * Math.Cos(R(la2)) * Math.Pow(Math.Sin(R(lo2 - lo1) / 2), 2);
    return 6371000 * 2 * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1 - a));
}
object ApiaryOut(Req r, Apiary p, double? lat = null, double? lng = null)
{
    var mine = Mine(r.Me!).Where(o => db.Lock(o.LockerId)?.ApiaryId == p.Id).ToList();
    var d = Far(p, lat, lng);
    return new
    {
        p.Id, p.Identifiant, p.Name, p.CustomerName, p.AreaName, p.SectorName, p.Domain, p.LockerPageEnabled, p.LoanPageEnabled, p.FreePageEnabled,
        AccountLockers = mine.Count(o => o.ParentId == null), AccountShares = mine.Count(o => o.ParentId != null), p.Latitude, p.Longitude,
        DistanceInMeters = d, DistanceInMetersText = d >= 1000 ? (d / 1000).ToString("0.#", CultureInfo.GetCultureInfo("fr-FR")) + " km" : $"{d} m",
        IsAdmin = p.AdminIds.Contains(r.Me!.Id), p.Picture, PictureUrl = (string?)null, CanalUrlConnection = r.Hub
    };
}
IEnumerable<object> SensorsOut(Locker l) => l.Sensors.Select(s => new { s.Id, s.SensorType, SensorTypeText = Db.SensorTypes[s.SensorType], s.SensorValue, SensorValueText = Db.SensorText(s) });
object OwnOut(Req r, Ownership o)
{
    var l = db.Lock(o.LockerId)!; var p = db.Api(l.ApiaryId)!; var parent = o.ParentId == null ? o : db.Own(o.ParentId) ?? o;
    var who = db.Acc(o.ParentId != null && parent.AccountId == r.Me!.Id ? o.AccountId : parent.AccountId);
    return new
    {
        o.Id, o.LockerId, l.Name, o.CustomName, ApiaryId = p.Id, ApiaryName = p.Name, o.Comment, o.IsFavourite, IsOwner = o.ParentId == null, l.Pmr,
        o.Expiration, o.TimeCreated, o.NumberAttemptMax, o.NumberAttempt, ToAccountId = o.ParentId == null ? null : o.AccountId, o.PhoneNumber,
        AccountName = who?.Name, AccountFirstname = who?.Firstname, o.Network, Link = o.ParentId == null ? null : $"{r.Base}/Share/{o.Id}",
        CanalUrlConnection = r.Hub, Sensors = SensorsOut(l), Shares = o.ParentId == null ? db.SharesOf(o).Select(s => OwnOut(r, s)).ToList() : new()
    };
}
object LockerOut(Req r, Locker l)
{
    var o = db.Owner(l); var who = db.Acc(o?.AccountId); var p = db.Api(l.ApiaryId)!;
    return new
    {
        l.Id, LockerId = l.Id, l.Name, o?.CustomName, ApiaryId = p.Id, ApiaryName = p.Name, l.Pmr, IsOwner = false, Expiration = o?.Expiration ?? DateTime.MaxValue,
        TimeCreated = o?.TimeCreated ?? now(), o?.NumberAttemptMax, NumberAttempt = o?.NumberAttempt ?? 0, AccountName = who?.Name, AccountFirstname = who?.Firstname,
        CanalUrlConnection = r.Hub, Sensors = SensorsOut(l)
    };
}
double Far(Apiary p, double? lat, double? lng) => lat is { } la && lng is { } lo ? Math.Round(Dist(la, lo, p.Latitude, p.Longitude)) : 0;
List<object> Associated(Req r, double? lat = null, double? lng = null) =>
    db.Apiaries.Where(p => r.Me!.Apiaries.Contains(p.Id)).OrderBy(p => Far(p, lat, lng)).Select(p => ApiaryOut(r, p, lat, lng)).ToList();
double? Num(string? s) => double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out var d) ? d : null;

// ---- Login, Register, push tokens (form posts, no bearer)
On("POST", "Login/Index", r =>
{
    var a = db.Accounts.FirstOrDefault(x => Eq(x.Email, r["Login"]));
    if (a == null || a.Password != r["Password"]) return Results.Unauthorized();
    var key = Guid.NewGuid().ToString("N");
    db.Sessions[key] = new Session(a.Id, r["DeviceName"], r["Version"]);
    return new { LoginKey = key };
}, true);
On("POST", "Login/Logout", r => db.Sessions.Remove(r["LoginKey"] ?? "") ? Results.Ok() : Results.Unauthorized(), true);
On("POST", "Login/Update", r =>
{
    if (!db.Sessions.TryGetValue(r["LoginKey"] ?? "", out var s)) return Results.Unauthorized();
    db.Sessions[r["LoginKey"]!] = s with { Version = r["Version"] };
    return Results.Ok();
}, true);
On("GET", "Login/GetCurrent", r => AccountOut(r.Me!, r.Key));
On("POST", "Login/ForgottenPassword", r =>
{
    var a = db.Accounts.FirstOrDefault(x => Eq(x.Email, r["Email"]));
    if (a != null) Console.WriteLine($"Mail to {a.Email}: password reminder");
    return Status(a != null);
}, true);
On("POST", "Register/Index", r =>
{
    if (string.IsNullOrWhiteSpace(r["Email"]) || !r["Email"]!.Contains('@') || string.IsNullOrEmpty(r["Password"]) || db.Accounts.Any(x => Eq(x.Email, r["Email"])))
        return new { SystemStatus = Failed };
    db.Accounts.Add(new Account { Id = Db.NewId(), Email = r["Email"]!.Trim(), Password = r["Password"]!, Name = r["Name"], Firstname = r["Firstname"] });
    return new { SystemStatus = Successfull };
}, true);
On("POST", "Register/PhoneCode", r =>
{
    var p = db.PhoneChecks.FirstOrDefault(x => x.PhoneNumber == r["PhoneNumber"] && x.Code == r["PhoneCode"]);
    if (p == null || db.Acc(p.AccountId) is not { } a) return new { SystemStatus = Failed };
    db.PhoneChecks.Remove(p); a.PhoneNumber = p.PhoneNumber;
    return new { SystemStatus = OK };
}, true);
On("POST", "PushNotificationToken/Update", r =>
{
    if (!db.Sessions.TryGetValue(r["LoginKey"] ?? "", out var s) || string.IsNullOrEmpty(r["Token"])) return Results.Unauthorized();
    db.Tokens.RemoveAll(t => t.Token == r["Token"]);
    db.Tokens.Add(new PushToken(s.AccountId, r["Token"]!, r["Platform"], 0));
    return Results.Ok();
}, true);
On("POST", "PushNotificationToken/Remove", r =>
    db.Sessions.TryGetValue(r["LoginKey"] ?? "", out var s) && db.Tokens.RemoveAll(t => t.AccountId == s.AccountId) >= 0 ? Results.Ok() : Results.Unauthorized(), true);
On("POST", "PushNotificationToken/Reset", r =>
{
    var i = db.Tokens.FindIndex(t => t.Token == r["Token"]);
    if (i >= 0) db.Tokens[i] = db.Tokens[i] with { Badge = (int)(Num(r["Badge"]) ?? 0) };
    return Status(i >= 0);
}, true);

// ---- start: translations, languages, important message
On("GET", "Translation/Find", r => db.Translations.SelectMany(l => l.Value.Select(t => new { LanguageId = l.Key, Code = t.Key, TranslationText = t.Value, TranslationGroupCode = t.Key.Split('_')[0] })), true);
On("GET", "Language/Find", r => db.Languages, true);
On("POST", "ImportantMessage/Get", r => db.ImportantMessages.FirstOrDefault(m => m.Version == r["Version"]), true);

// ---- account
On("POST", "Account/Update", r =>
{
    var a = r.Me!; string? email = r["Email"], pw = r["Password"], phone = r["PhoneNumber"];
    if ((!string.IsNullOrEmpty(email) && !Eq(email, a.Email) && db.Accounts.Any(x => Eq(x.Email, email))) || (!string.IsNullOrEmpty(pw) && pw != r["ConfirmPassword"]))
        return new { SystemStatus = Failed, PhoneNumber = (string?)null };
    a.Name = r["Name"] ?? a.Name; a.Firstname = r["Firstname"] ?? a.Firstname;
    if (!string.IsNullOrEmpty(email)) a.Email = email.Trim();
    if (!string.IsNullOrEmpty(pw)) a.Password = pw;
    if (string.IsNullOrEmpty(phone) || phone == a.PhoneNumber) return new { SystemStatus = OK, PhoneNumber = (string?)null };
    var code = Random.Shared.Next(100000000).ToString("D8");
    db.PhoneChecks.RemoveAll(x => x.AccountId == a.Id);
    db.PhoneChecks.Add(new PhoneCheck(a.Id, phone, code));
    Console.WriteLine($"SMS to {phone}: code {code}");
    return new { SystemStatus = OK, PhoneNumber = (string?)phone };
});
On("POST", "Account/UpdateProfileIcon", r =>
{
    if (r.Form?.Files.FirstOrDefault() is not { } f) return Results.BadRequest();
    var name = r.Me!.Id + "_" + Path.GetFileName(f.FileName);
    Directory.CreateDirectory(uploads);
    using (var s = File.Create(Path.Combine(uploads, name))) f.CopyTo(s);
    r.Me.ProfileIcon = $"{r.Base}/Uploads/{name}";
    return Results.Ok();
});
On("POST", "Account/Remove", r =>
{
    var id = r.Me!.Id;
    foreach (var o in db.Ownerships.Where(o => o.AccountId == id).ToList()) db.Remove(o);
    db.Accounts.Remove(r.Me); db.Activities.RemoveAll(x => x.AccountId == id); db.Badges.RemoveAll(x => x.AccountId == id);
    db.EmailAddresses.RemoveAll(x => x.AccountId == id); db.Tokens.RemoveAll(x => x.AccountId == id);
    foreach (var k in db.Sessions.Where(s => s.Value.AccountId == id).Select(s => s.Key).ToList()) db.Sessions.Remove(k);
    return Results.Ok();
});
On("GET", "Account/GetPushNotification", r => Enumerable.Range(0, 11).Select(t => new { Id = $"{r.Me!.Id}_{t}", NotificationType = t, Toggle = !r.Me.NotificationsOff.Contains(t) }));
On("POST", "Account/EditPushNotification", r =>
{
    var t = (int)(Num(r["NotificationType"]) ?? -1);
    if (t is < 0 or > 10) return Results.BadRequest();
    r.Me!.NotificationsOff.Remove(t);
    if (r["Toggle"] is not ("true" or "True")) r.Me.NotificationsOff.Add(t);
    return Results.Ok();
});
On("POST", "Account/FindByAccount", r => db.Apiaries.Where(p => r.Me!.Apiaries.Contains(p.Id))
    .SelectMany(p => db.Accounts.Where(a => a.Id != r.Me!.Id && a.Apiaries.Contains(p.Id)).Select(a => (p, a))).DistinctBy(x => x.a.Id)
    .Select(x => new { x.a.Id, AccountId = x.a.Id, SectorId = x.p.Id, x.p.SectorName, AccountName = x.a.Name, AccountFirstname = x.a.Firstname, AccountProfileIcon = x.a.ProfileIcon }));

// ---- apiaries and groups
On("POST", "Apiary/GetAllAssociated", r => Associated(r));
On("GET", "Apiary/FindByAccount/{lat}/{lng}", r => Associated(r, Num(r["lat"]), Num(r["lng"])));
On("GET", "Apiary/FindAvailable", r => db.Apiaries.Where(p => !r.Me!.Apiaries.Contains(p.Id) && DomainValid(r.Me, p)).Select(p => ApiaryOut(r, p)));
On("GET", "Apiary/Find/{lat}/{lng}", r => db.Apiaries.Where(p => !r.Me!.Apiaries.Contains(p.Id))
    .OrderBy(p => Far(p, Num(r["lat"]), Num(r["lng"]))).Select(p => ApiaryOut(r, p, Num(r["lat"]), Num(r["lng"]))));
On("GET", "Apiary/Get/{id}", r => db.Api(r["id"]) is { } p ? ApiaryOut(r, p) : Results.NotFound());
On("GET", "Apiary/GetByIdentifiant/{identifiant}", r =>
    db.Apiaries.FirstOrDefault(p => Eq(p.Identifiant, r["identifiant"])) is { } p ? new { Apiary = ApiaryOut(r, p), IsDomainValid = DomainValid(r.Me!, p) } : Results.NotFound());
On("POST", "Apiary/Associate", r =>
{
    if (db.Api(r["apiaryId"]) is not { } p) return Results.NotFound();
    if (!r.Me!.Apiaries.Contains(p.Id)) { r.Me.Apiaries.Add(p.Id); db.Act(r.Me.Id, 0, $"Vous avez rejoint {p.Name} ({p.CustomerName})"); }
    return Associated(r);
});
On("POST", "Apiary/Dissociate", r => r.Me!.Apiaries.Remove(r["apiaryId"] ?? "") ? Associated(r) : Results.NotFound());
On("POST", "Group/FindByApiary", r => db.Groups.Where(g => g.ApiaryId == r["apiaryId"]).Select(g => new { g.Id, g.Name, g.LockerNumberMax }));

// ---- lockers
On("GET", "Locker/FindByApiary/{apiaryId}/{isAdmin}", r =>
{
    var p = db.Api(r["apiaryId"]);
    if (p == null) return Results.NotFound();
    if (r["isAdmin"] is "True" or "true" && p.AdminIds.Contains(r.Me!.Id)) return db.Lockers.Where(l => l.ApiaryId == p.Id).Select(l => LockerOut(r, l));
    return Mine(r.Me!).Where(o => db.Lock(o.LockerId)?.ApiaryId == p.Id).Select(o => OwnOut(r, o));
});
On("GET", "Locker/Find", r => Mine(r.Me!).Where(o => o.ParentId == null).Select(o => OwnOut(r, o)));
On("GET", "Locker/FindFavourite", r => Mine(r.Me!).Where(o => o.IsFavourite).Select(o => OwnOut(r, o)));
On("GET", "Locker/GetOwnership/{lockerId}", r =>
{
    var l = db.Lock(r["lockerId"]); var o = l == null ? null : db.Owner(l);
    return o != null && (o.AccountId == r.Me!.Id || db.Api(l!.ApiaryId)!.AdminIds.Contains(r.Me.Id)) ? OwnOut(r, o) : Results.NotFound();
});
On("POST", "Locker/FindAvailableByApiaryAndGroup", r => db.Lockers.Where(l => l.ApiaryId == r["apiaryId"] && l.GroupId == r["groupId"] && db.Owner(l) == null).Select(l => LockerOut(r, l)));
On("POST", "Locker/Demand", r =>
{
    var l = db.Lock(r["lockerId"]); var g = db.Groups.FirstOrDefault(x => x.Id == r["groupId"]);
    int Count(Group x) => Mine(r.Me!).Count(o => o.ParentId == null && db.Lock(o.LockerId)?.GroupId == x.Id);
    if (l == null || g == null || l.GroupId != g.Id || db.Owner(l) != null || !r.Me!.Apiaries.Contains(l.ApiaryId) || Count(g) >= g.LockerNumberMax) return Results.Conflict();
    db.Ownerships.RemoveAll(o => o.LockerId == l.Id && o.ParentId == null);
    db.Ownerships.Add(new Ownership { Id = Db.NewId(), LockerId = l.Id, AccountId = r.Me.Id, TimeCreated = now(), Expiration = g.Days is { } d ? now().AddDays(d) : DateTime.MaxValue });
    db.Act(r.Me.Id, 8, $"Le casier {l.Name} vous est attribué");
    return db.Groups.Where(x => x.ApiaryId == l.ApiaryId).Select(x => new { x.Id, x.Name, x.LockerNumberMax, LockerNumber = Count(x) });
});
On("POST", "Locker/Favourite", r =>
{
    var o = Mine(r.Me!).FirstOrDefault(x => x.Id == r["Id"]);
    if (o != null) o.IsFavourite = !o.IsFavourite;
    return Status(o != null);
});
On("POST", "Locker/CustomName", r =>
{
    var o = Mine(r.Me!).FirstOrDefault(x => x.Id == r["Id"]);
    if (o != null) o.CustomName = r["CustomName"];
    return Status(o != null);
});
On("DELETE", "Locker/Impute/{id}", r =>
{
    var o = db.Own(r["id"]);
    if (o != null && o.AccountId == r.Me!.Id) { db.Remove(o); if (o.ParentId == null) db.Act(r.Me.Id, 9, $"Le casier {db.Lock(o.LockerId)?.Name} ne vous est plus attribué"); return Results.Ok(); }
    if (db.Lock(r["id"]) is not { } l || !db.Api(l.ApiaryId)!.AdminIds.Contains(r.Me!.Id)) return Results.NotFound();
    foreach (var x in db.Ownerships.Where(x => x.LockerId == l.Id && x.ParentId == null).ToList()) { db.Remove(x); db.Act(x.AccountId, 9, $"Le casier {l.Name} ne vous est plus attribué"); }
    return Results.Ok();
});
On("DELETE", "Locker/Impute/{lockerId}/{shareId}", r =>
{
    var o = db.Own(r["shareId"]);
    if (o == null || o.ParentId == null || o.LockerId != r["lockerId"] || o.AccountId != r.Me!.Id) return Results.NotFound();
    db.Remove(o);
    return Results.Ok();
});

// ---- shares
On("POST", "Share/Add", r =>
{
    var parent = Mine(r.Me!).FirstOrDefault(o => o.Id == r["Id"] && o.ParentId == null);
    var to = db.Acc(r["ToAccountId"]) ?? (string.IsNullOrEmpty(r["PhoneNumber"]) ? null : db.Accounts.FirstOrDefault(a => a.PhoneNumber == r["PhoneNumber"]));
    var network = r["Network"] is "true" or "True";
    if (parent == null || (to == null && string.IsNullOrEmpty(r["PhoneNumber"]) && !network) || to?.Id == r.Me!.Id) return new { Success = false, Link = (string?)null };
    var exp = DateTime.TryParse(r["Expiration"], CultureInfo.InvariantCulture, DateTimeStyles.None, out var e) && e < parent.Expiration ? e : parent.Expiration;
    var max = (int?)Num(r["NumberAttemptMax"]);
    var s = new Ownership { Id = Db.NewId(), LockerId = parent.LockerId, ParentId = parent.Id, AccountId = to?.Id, PhoneNumber = r["PhoneNumber"], Comment = r["Comment"], Expiration = exp, TimeCreated = now(), NumberAttemptMax = max is > 0 ? max : null, Network = network };
    db.Ownerships.Add(s);
    db.Act(to?.Id, 4, $"{r.Me.Firstname} {r.Me.Name} vous a partagé le casier {db.Lock(s.LockerId)!.Name}");
    return new { Success = true, Link = (string?)$"{r.Base}/Share/{s.Id}" };
});
On("GET", "Share/Find", r => db.Ownerships.Where(s => s.ParentId != null && db.Own(s.ParentId)?.AccountId == r.Me!.Id).Select(s => OwnOut(r, s)));
On("GET", "Share/FindSharedActive", r => Mine(r.Me!).Where(s => s.ParentId != null && db.Usable(db.Own(s.ParentId))).Select(s => OwnOut(r, s)));
On("DELETE", "Share/Remove/{id}", r =>
{
    var s = db.Own(r["id"]);
    if (s?.ParentId == null || db.Own(s.ParentId)?.AccountId != r.Me!.Id) return Results.NotFound();
    db.Remove(s);
    db.Act(s.AccountId, 5, $"Le partage du casier {db.Lock(s.LockerId)?.Name} est terminé");
    return Results.Ok();
});

// ---- e-mail addresses, badges, posts, activities
object MailOut(EmailAddress e) => new { e.Id, e.Email, e.Enabled, CustomerName = db.Apiaries.FirstOrDefault(p => !string.IsNullOrEmpty(p.Domain) && e.Email.EndsWith("@" + p.Domain, StringComparison.OrdinalIgnoreCase))?.CustomerName };
On("GET", "EmailAddress/Find", r => db.EmailAddresses.Where(e => e.AccountId == r.Me!.Id).Select(MailOut));
On("POST", "EmailAddress/Add", r =>
{
    var email = r["Email"]?.Trim();
    if (string.IsNullOrEmpty(email) || email.IndexOf('@') < 1 || db.EmailAddresses.Any(e => Eq(e.Email, email))) return Results.Conflict();
    var e = new EmailAddress { Id = Db.NewId(), AccountId = r.Me!.Id, Email = email };
    db.EmailAddresses.Add(e);
    return MailOut(e);
});
On("POST", "EmailAddress/SendMail", r =>
{
    var e = db.EmailAddresses.FirstOrDefault(x => x.Id == r["Id"] && x.AccountId == r.Me!.Id && !x.Enabled);
    if (e != null) Console.WriteLine($"Mail to {e.Email}: address confirmation");
    return Status(e != null);
});
On("DELETE", "EmailAddress/Remove/{id}", r => Status(db.EmailAddresses.RemoveAll(e => e.Id == r["id"] && e.AccountId == r.Me!.Id) > 0));
On("GET", "Badge/Find", r => db.Badges.Where(b => b.AccountId == r.Me!.Id).Select(b => new { b.Id, b.Identifiant, b.Name, b.AccountId, b.Expiration, b.Enabled, b.Type }));
On("GET", "Post/Find", r => db.Posts.Where(p => p.DateTimeAppearance <= now()).OrderByDescending(p => p.DateTimeAppearance)
    .Select(p => new { p.Id, p.Title, p.Subtitle, p.Picture, RedirectUrl = p.RedirectUrl?.StartsWith('/') == true ? r.Base + p.RedirectUrl : p.RedirectUrl, p.DateTimeAppearance }));
On("GET", "Activity/Find", r => db.Activities.Where(a => a.AccountId == r.Me!.Id).OrderByDescending(a => a.DateHour).Select(a => new { a.Id, a.DateHour, a.Type, a.Data, a.Viewed }));
On("POST", "Activity/Viewed", r =>
{
    var a = db.Activities.FirstOrDefault(x => x.Id == r["Id"] && x.AccountId == r.Me!.Id);
    if (a != null) a.Viewed = true;
    return Status(a != null);
});

app.Run();

// One request: the signed-in account (bearer login key), route values, then form fields or JSON body properties by name.
class Req
{
    public HttpContext C = null!; public Account? Me; public string? Key; public IFormCollection? Form; public JsonNode? Body;
    public string Base => $"{C.Request.Scheme}://{C.Request.Host}";
    public string Hub => Base + "/LockersHub";
    public static async Task<Req> Read(HttpContext c, Db db)
    {
        var r = new Req { C = c };
        var auth = c.Request.Headers.Authorization.ToString();
        r.Key = auth.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) ? auth[7..].Trim() : null;
        r.Me = r.Key != null && db.Sessions.TryGetValue(r.Key, out var s) ? db.Acc(s.AccountId) : null;
        if (c.Request.HasFormContentType) r.Form = await c.Request.ReadFormAsync();
        else if (c.Request.ContentType?.Contains("json") == true)
            try { r.Body = await JsonNode.ParseAsync(c.Request.Body, new JsonNodeOptions { PropertyNameCaseInsensitive = true }); } catch (JsonException) { }
        return r;
    }
    public string? this[string k] => C.Request.RouteValues.TryGetValue(k, out var v) ? v?.ToString()
        : Form != null && Form.TryGetValue(k, out var f) ? f.ToString()
        : Body is JsonObject o && o[k] is JsonValue j ? (j.GetValueKind() == JsonValueKind.String ? j.GetValue<string>() : j.ToJsonString()) : null;
}
