// Stands in for the app's two web services: the pump reports API (CORE.IService, Service.cs) and the
// truck API (Core.Services.IAppService), plus the files they link to (manuals, terms, firmware, news
// images). One in-memory store; content from seed.json beside the program. Start with
// `dotnet run --project stubs/Server -- --urls http://127.0.0.1:PORT`.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

// Serves the seeded content and keeps what clients send (users, login tokens, reports, actions,
// trucks, interventions, orders, manual requests) in lists that live only as long as the process.
// Handlers that touch these lists do so inside a lock on the gate object. A single counter hands
// out ids to users, reports and interventions alike. Login puts a new token into the map, and Auth
// resolves the request's Authorization header, with or without a Bearer prefix, back to its user.
// Answers go out through Ok or Fail as a JSON envelope. Report uploads are saved under a
// per-process temp folder, which is deleted when the app stops.
var builder = WebApplication.CreateBuilder(args);
if (string.IsNullOrEmpty(builder.Configuration["urls"])) builder.WebHost.UseUrls("http://127.0.0.1:5080");
builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
var app = builder.Build();

var json = new JsonSerializerOptions { Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping, PropertyNameCaseInsensitive = true, IncludeFields = true, NumberHandling = JsonNumberHandling.AllowReadingFromString };
var seed = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "seed.json")));
var gate = new object();
var random = new Random();
var users = new List<User>();
var tokens = new Dictionary<string, User>();
var reports = new List<(int user, JsonObject report)>();
var actions = new List<(int user, ActionItem action)>();
var trucks = new List<(int user, TruckItem truck)>();
var interventions = new List<Intervention>();
var orders = new List<(int user, JsonNode order)>();
var manualRequests = new List<(int user, JsonNode request)>();
int nextId = 1;
var uploads = Path.Combine(Path.GetTempPath(), "app-server-" + Environment.ProcessId);
app.Lifetime.ApplicationStopped.Register(() => { try { Directory.Delete(uploads, true); } catch (IOException) { } });

var started = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
foreach (var u in seed["users"].Deserialize<List<User>>(json)) { u.id = nextId++; u.created_at = u.updated_at = Stamp(); users.Add(u); }
var news = seed["news"].AsArray().Select(n => new NewsItem
{
    news_post_id = (int)n["news_post_id"], title = (string)n["title"], type = (string)n["type"], content = (string)n["content"],
    image = (string)n["image"], created_at = started - (long)((double)n["age_hours"] * 3600)
}).OrderByDescending(n => n.created_at).ToList();

// The linked files: each path in the seed's file list answers deterministic bytes of its size (a PDF
// header and trailer for .pdf), so downloads and firmware flashing get the same image every time.
foreach (var file in seed["files"].AsArray())
{
    var path = (string)file["path"];
    var bytes = FileBytes(path, (int)file["size"]);
    var type = path.EndsWith(".pdf") ? "application/pdf" : path.EndsWith(".jpg") ? "image/jpeg" : "application/octet-stream";
    app.MapGet("/" + path, () => Results.Bytes(bytes, type, Path.GetFileName(path)));
}
app.MapGet("/", () => Ok(new object[0]));

// ---- Pump reports API (CORE.IService): envelope {status_code, error, errors, data:[T]} ----
app.MapPost("/api/auth/login", async (HttpRequest req) =>
{
    var form = req.HasFormContentType ? await req.ReadFormAsync() : FormCollection.Empty;
    lock (gate) return Login(form["email"], form["pin"]);
});
app.MapPost("/api/auth/logout", async (HttpRequest req) =>
{
    var form = req.HasFormContentType ? await req.ReadFormAsync() : null;
    lock (gate)
    {
        var token = TokenOf(req);
        if (string.IsNullOrEmpty(token) && form != null) token = form["param"];
        if (string.IsNullOrEmpty(token) || !tokens.Remove(token)) return Unauthorized();
        return Ok(new object[0]);
    }
});
app.MapPost("/api/user/register", async (HttpRequest req) =>
{
    var dto = await Body<User>(req);
    lock (gate) return Register(dto, true);
});
app.MapPost("/api/user/change-pin", async (HttpRequest req) =>
{
    var form = req.HasFormContentType ? await req.ReadFormAsync() : FormCollection.Empty;
    lock (gate)
    {
        var user = Auth(req);
        if (user == null) return Unauthorized();
        string pin = form["pin"], newPin = form["new_pin"];
        if (pin != user.pin) return Fail(422, "The current PIN is wrong.");
        if (string.IsNullOrEmpty(newPin) || !newPin.All(char.IsDigit)) return Fail(422, "The new PIN must be digits.");
        user.pin = newPin;
        user.updated_at = Stamp();
        return Ok(new[] { new { token = TokenOf(req), user } });
    }
});
app.MapPost("/api/user/reset-pin", (HttpRequest req) =>
{
    lock (gate) return ResetPin(req.Query["email"]);
});
app.MapPost("/api/user/edit_profile", async (HttpRequest req) =>
{
    var dto = await Body<User>(req);
    lock (gate)
    {
        var user = Auth(req);
        if (user == null) return Unauthorized();
        if (dto == null || string.IsNullOrEmpty(dto.email)) return Fail(422, "The email field is required.");
        if (FindUser(dto.email) is User other && other != user) return Fail(422, "The email has already been taken.");
        user.email = dto.email;
        user.name = dto.name;
        user.company_name = dto.company_name;
        user.nation = dto.nation;
        user.updated_at = Stamp();
        return Ok(new[] { new { token = TokenOf(req), user } });
    }
});
app.MapGet("/api/reports", (HttpRequest req) =>
{
    lock (gate)
    {
        var user = Auth(req);
        if (user == null) return Unauthorized();
        return Ok(reports.Where(r => r.user == user.id).Select(r => new { report = r.report }).ToList());
    }
});
app.MapGet("/api/manual", (HttpRequest req) =>
{
    lock (gate) return Auth(req) == null ? Unauthorized() : Ok(seed["pump_manuals"]);
});
// Multipart from RestSharp: the report's fields, gps as a JSON string, files "graphic" and
// "upload_files[img{i}]". Files are kept in a temp folder; the report lists their local paths,
// which the app shows as file images.
string[] reportFields = { "report_name", "company_name", "adr_pomp_inst", "name", "time_function", "on_number", "total_consumtion", "mode_function", "volume", "pressure", "speed_engine", "inst_com_energy", "installation_id", "pump_name", "note", "email" };
app.MapPost("/api/report/insert", async (HttpRequest req) =>
{
    User user;
    int id;
    lock (gate)
    {
        user = Auth(req);
        if (user == null) return Unauthorized();
        id = nextId++;
    }
    if (!req.HasFormContentType) return Fail(422, "The report must be sent as form data.");
    var form = await req.ReadFormAsync();
    var report = new JsonObject { ["id"] = id, ["created_at"] = int.TryParse(form["created_at"], out var created) ? created : (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds() };
    foreach (var field in reportFields) report[field] = form.ContainsKey(field) ? (string)form[field] : null;
    try { report["gps"] = JsonNode.Parse((string)form["gps"] ?? ""); } catch (JsonException) { report["gps"] = null; }
    // A gps without latitude and longitude (the app sends {} when it has no fix) is no position.
    if (report["gps"] is JsonObject gps && (gps["lat"] == null || gps["long"] == null)) report["gps"] = null;
    var folder = Directory.CreateDirectory(Path.Combine(uploads, id.ToString())).FullName;
    async Task<string> Save(IFormFile file, string prefix)
    {
        var path = Path.Combine(folder, prefix + "_" + Path.GetFileName(file.FileName));
        using (var stream = File.Create(path)) await file.CopyToAsync(stream);
        return path;
    }
    var graphic = form.Files.GetFile("graphic");
    report["graphic"] = graphic == null ? "" : await Save(graphic, "graphic");
    var images = new JsonArray();
    foreach (var file in form.Files.Where(f => f.Name.StartsWith("upload_files[img")).OrderBy(f => int.TryParse(f.Name.Substring(16).TrimEnd(']'), out var i) ? i : int.MaxValue))
        images.Add(await Save(file, file.Name.Substring(13).TrimEnd(']')));
    report["upload_files"] = images;
    lock (gate) reports.Add((user.id, report));
    Console.WriteLine($"report {id} from {user.email}: {(string)report["report_name"]}, {images.Count} photo(s)");
    return Ok(new object[0]);
});

// ---- Truck API (Core.Services.IAppService): envelope {status_code, errors, data:T} ----
app.MapPost("/api/login", async (HttpRequest req) =>
{
    var dto = await Body<User>(req);
    lock (gate) return Login(dto?.email, dto?.pin);
});
app.MapPost("/api/register", async (HttpRequest req) =>
{
    var dto = await Body<User>(req);
    lock (gate)
    {
        if (dto != null && dto.pin != dto.pin_confirmation) return Fail(422, "The PIN confirmation does not match.");
        return Register(dto, false);
    }
});
app.MapPost("/api/reset-pin", async (HttpRequest req) =>
{
    var dto = await Body<User>(req);
    lock (gate) return ResetPin(dto?.email);
});
app.MapGet("/api/terms", (HttpRequest req) =>
{
    var terms = seed["terms"];
    string code = req.Query["code"];
    return Ok(new[] { new { link = Url(req, (string)terms["link"]), manual = Url(req, (string)terms["manual"]), cover_link = string.IsNullOrEmpty(code) ? null : Url(req, (string)terms["cover_link"]) } });
});
app.MapPost("/api/change-pin", async (HttpRequest req) =>
{
    var dto = await Body<User>(req);
    lock (gate)
    {
        var user = Auth(req);
        if (user == null) return Unauthorized();
        if (dto == null || dto.old_pin != user.pin) return Fail(422, "The current PIN is wrong.");
        if (string.IsNullOrEmpty(dto.pin) || !dto.pin.All(char.IsDigit)) return Fail(422, "The new PIN must be digits.");
        if (dto.pin != dto.pin_confirmation) return Fail(422, "The PIN confirmation does not match.");
        user.pin = dto.pin;
        user.updated_at = Stamp();
        return Ok(new object[0]);
    }
});
app.MapPost("/api/change-username", (HttpRequest req) => Change(req, user =>
{
    string email = req.Query["email"];
    if (string.IsNullOrEmpty(email) || !email.Contains('@')) return "The email must be a valid email address.";
    if (FindUser(email) is User other && other != user) return "The email has already been taken.";
    user.email = email;
    return null;
}));
app.MapPost("/api/change-sound", (HttpRequest req) => Change(req, user =>
{
    if (!int.TryParse(req.Query["sound"], out var sound) || sound < 0 || sound > 1) return "The sound must be 0 or 1.";
    user.sound = sound;
    return null;
}));
app.MapPost("/api/manuals/request", async (HttpRequest req) =>
{
    var dto = await Body<JsonNode>(req);
    lock (gate)
    {
        var user = Auth(req);
        if (user == null) return Unauthorized();
        if (dto == null || string.IsNullOrEmpty((string)dto["cover_code"])) return Fail(422, "The cover code is required.");
        manualRequests.Add((user.id, dto));
        Console.WriteLine($"manual request from {user.email} for {(string)dto["cover_code"]}");
        return Ok(new object[0]);
    }
});
app.MapGet("/api/news", (HttpRequest req) =>
{
    lock (gate)
    {
        if (Auth(req) == null) return Unauthorized();
        int perPage = (int)seed["news_per_page"], page = Math.Max(1, int.TryParse(req.Query["page"], out var p) ? p : 1);
        var items = news.Skip((page - 1) * perPage).Take(perPage).Select(n => new { n.news_post_id, n.title, n.type, n.content, image = string.IsNullOrEmpty(n.image) ? "" : Url(req, n.image), n.created_at }).ToList();
        var pagination = new { total = news.Count, count = items.Count, per_page = perPage, current_page = page, total_pages = Math.Max(1, (news.Count + perPage - 1) / perPage) };
        return Results.Json(new { status_code = 0, errors = new string[0], data = items, meta = new { pagination } }, json);
    }
});
app.MapGet("/api/actions", (HttpRequest req) =>
{
    lock (gate)
    {
        var user = Auth(req);
        if (user == null) return Unauthorized();
        string code = req.Query["code"];
        return Ok(actions.Where(a => a.user == user.id && (string.IsNullOrEmpty(code) || a.action.code == code))
            .Select(a => new { a.action.code, a.action.name_number, a.action.action, a.action.date }).ToList());
    }
});
app.MapPost("/api/actions", async (HttpRequest req) =>
{
    var list = await Body<List<ActionItem>>(req);
    lock (gate)
    {
        var user = Auth(req);
        if (user == null) return Unauthorized();
        if (list == null || list.Any(a => string.IsNullOrEmpty(a.code))) return Fail(422, "Each action needs a code.");
        actions.AddRange(list.Select(a => (user.id, a)));
        return Ok(new object[0]);
    }
});
app.MapGet("/api/assistance-centers", (HttpRequest req) => Public(req, seed["assistance_centers"]));
app.MapGet("/api/firmware", (HttpRequest req) => Public(req, new[] { seed["firmware"] }));
app.MapGet("/api/helpline", (HttpRequest req) => Public(req, seed["helpline"]));
app.MapGet("/api/interventions/parts", (HttpRequest req) => Public(req, seed["parts"]));
// One call holds one intervention: an item per part, all with the same code, date, service and
// notes. It replaces the user's intervention of the same code and date, else it is added. Success
// answers an empty body (JSON null): the app's save treats a null response as saved.
app.MapPost("/api/interventions", async (HttpRequest req) =>
{
    var list = await Body<List<InterventionPart>>(req);
    lock (gate)
    {
        var user = Auth(req);
        if (user == null) return Unauthorized();
        if (list == null || list.Count == 0 || list.Any(i => string.IsNullOrEmpty(i.code))) return Fail(422, "Select at least one part of a cover.");
        foreach (var group in list.GroupBy(i => (i.code, i.date)))
        {
            var first = group.First();
            interventions.RemoveAll(i => i.user == user.id && i.code == first.code && i.created_at == first.date);
            interventions.Add(new Intervention
            {
                intervention_id = nextId++, user = user.id, code = first.code, created_at = (int)first.date,
                name_parts = string.Join(", ", group.Select(i => i.part_name)), service_name = first.service_name, notes = first.notes
            });
        }
        return Ok(new object[0]);
    }
});
app.MapGet("/api/interventions", (HttpRequest req) =>
{
    lock (gate)
    {
        var user = Auth(req);
        if (user == null) return Unauthorized();
        return Ok(interventions.Where(i => i.user == user.id).GroupBy(i => i.code).Select(g => new
        {
            code = g.Key,
            interventions = g.OrderByDescending(i => i.created_at).Select(i => new { i.intervention_id, i.name_parts, i.service_name, i.notes, i.created_at }).ToList()
        }).ToList());
    }
});
app.MapDelete("/api/interventions/{id:int}", (HttpRequest req, int id) =>
{
    lock (gate)
    {
        var user = Auth(req);
        if (user == null) return Unauthorized();
        return interventions.RemoveAll(i => i.user == user.id && i.intervention_id == id) == 0 ? Fail(404, "Intervention not found.") : Ok(new object[0]);
    }
});
app.MapPost("/api/orders", async (HttpRequest req) =>
{
    var dto = await Body<JsonNode>(req);
    lock (gate)
    {
        var user = Auth(req);
        if (user == null) return Unauthorized();
        if (dto == null || string.IsNullOrEmpty((string)dto["cover_code"]) || string.IsNullOrEmpty((string)dto["part_name"])) return Fail(422, "The order needs a cover and its parts.");
        orders.Add((user.id, dto));
        Console.WriteLine($"order from {user.email} for {(string)dto["cover_code"]}: {(string)dto["part_name"]}");
        return Ok(new object[0]);
    }
});
app.MapPost("/api/trucks", async (HttpRequest req) =>
{
    var dto = await Body<TruckItem>(req);
    lock (gate)
    {
        var user = Auth(req);
        if (user == null) return Unauthorized();
        if (dto == null || string.IsNullOrEmpty(dto.code)) return Fail(422, "The truck code is required.");
        trucks.RemoveAll(t => t.user == user.id && t.truck.code == dto.code);
        trucks.Add((user.id, dto));
        return Ok(new object[0]);
    }
});
// Deleting a truck the server doesn't hold answers ok, so the app's offline delete queue drains.
app.MapPost("/api/trucks/delete", async (HttpRequest req) =>
{
    var dto = await Body<TruckItem>(req);
    lock (gate)
    {
        var user = Auth(req);
        if (user == null) return Unauthorized();
        if (dto == null || string.IsNullOrEmpty(dto.code)) return Fail(422, "The truck code is required.");
        trucks.RemoveAll(t => t.user == user.id && t.truck.code == dto.code);
        return Ok(new object[0]);
    }
});
app.MapGet("/api/trucks", (HttpRequest req) =>
{
    lock (gate)
    {
        var user = Auth(req);
        return user == null ? Unauthorized() : Ok(trucks.Where(t => t.user == user.id).Select(t => t.truck).ToList());
    }
});

app.Run();

// ---- Shared by both APIs (callers hold the gate) ----
IResult Ok(object data) => Results.Json(new { status_code = 0, error = (string)null, errors = new string[0], data }, json);
IResult Fail(int code, string message) => Results.Json(new { status_code = code, error = message, errors = new[] { message }, data = (object)null }, json);
IResult Unauthorized() => Fail(401, "Unauthenticated.");
IResult Public(HttpRequest req, object data) { lock (gate) return Auth(req) == null ? Unauthorized() : Ok(data); }
string Stamp() => DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss");
string Url(HttpRequest req, string path) => $"{req.Scheme}://{req.Host}/{path}";
User FindUser(string email) => users.FirstOrDefault(u => string.Equals(u.email, email, StringComparison.OrdinalIgnoreCase));
string TokenOf(HttpRequest req)
{
    string header = req.Headers.Authorization;
    header = header?.Trim() ?? "";
    return header.StartsWith("Bearer", StringComparison.OrdinalIgnoreCase) ? header.Substring(6).Trim() : header;
}
User Auth(HttpRequest req) => tokens.TryGetValue(TokenOf(req), out var user) ? user : null;

async Task<T> Body<T>(HttpRequest req) where T : class
{
    try { return await JsonSerializer.DeserializeAsync<T>(req.Body, json); }
    catch (JsonException) { return null; }
}

IResult Login(string email, string pin)
{
    var user = FindUser(email);
    if (user == null || string.IsNullOrEmpty(pin) || user.pin != pin) return Fail(401, "Wrong email or PIN.");
    var token = Guid.NewGuid().ToString("N");
    tokens[token] = user;
    return Ok(new[] { new { token, user } });
}

// The pump register answers an empty list, the truck register the new user's record.
IResult Register(User dto, bool pump)
{
    if (dto == null || string.IsNullOrEmpty(dto.email) || !dto.email.Contains('@')) return Fail(422, "The email must be a valid email address.");
    if (string.IsNullOrEmpty(dto.pin) || !dto.pin.All(char.IsDigit)) return Fail(422, "The PIN must be digits.");
    if (FindUser(dto.email) != null) return Fail(422, "The email has already been taken.");
    dto.id = nextId++;
    dto.created_at = dto.updated_at = Stamp();
    dto.pin_confirmation = dto.old_pin = null;
    users.Add(dto);
    if (pump) return Ok(new object[0]);
    var address = string.Join(", ", new[] { dto.street, dto.cap, dto.city }.Where(s => !string.IsNullOrEmpty(s)));
    return Ok(new[] { new { user_id = dto.id, dto.email, dto.company_name, address, dto.vta, dto.phone, dto.pin } });
}

// The new PIN would go out by e-mail: it is printed instead.
IResult ResetPin(string email)
{
    var user = FindUser(email);
    if (user == null) return Fail(404, "No user with this email.");
    user.pin = random.Next(10000).ToString("D4");
    user.updated_at = Stamp();
    Console.WriteLine($"reset-pin: new PIN for {user.email} is {user.pin}");
    return Ok(new object[0]);
}

IResult Change(HttpRequest req, Func<User, string> change)
{
    lock (gate)
    {
        var user = Auth(req);
        if (user == null) return Unauthorized();
        var error = change(user);
        if (error != null) return Fail(422, error);
        user.updated_at = Stamp();
        return Ok(new object[0]);
    }
}

static byte[] FileBytes(string path, int size)
{
    var pdf = path.EndsWith(".pdf");
    var head = Encoding.ASCII.GetBytes(pdf ? "%PDF-1.4\n%" + path + "\n" : "");
    var tail = Encoding.ASCII.GetBytes(pdf ? "\n%%EOF\n" : "");
    var bytes = new byte[Math.Max(size, head.Length + tail.Length)];
    uint state = 2166136261;
    foreach (var c in path) state = (state ^ c) * 16777619;
    for (int i = 0; i < bytes.Length; i++)
    {
        state = state * 1664525 + 1013904223;
        bytes[i] = (byte)(state >> 24);
    }
    head.CopyTo(bytes, 0);
    tail.CopyTo(bytes, bytes.Length - tail.Length);
    return bytes;
}

// One user record for both APIs (each reads the fields it knows); old_pin and pin_confirmation only
// carry request values.
class User
{
    public int id;
    public string email, name, company_name, street, cap, city, nation, vta, phone, pin;
    public int terms_and_cond, sound;
    public string created_at, updated_at;
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)] public string old_pin, pin_confirmation;
}

class ActionItem { public string code, name_number; public int action, date; }
class TruckItem { public string cover_name, code, name_number, guid; }
class NewsItem { public int news_post_id; public string title, type, content, image; public long created_at; }
class InterventionPart { public string part_name, code, service_name, notes; public long date; }
class Intervention { public int intervention_id, user, created_at; public string code, name_parts, service_name, notes; }
