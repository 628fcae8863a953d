// Stand-in for the club's web services (club data, the app's update tables, banners, RSS, the Twitter
// timeline, a distance matrix and the media upload), which can't be had here. It answers the requests
// of the app's SybeDex.SAL code from the data files in data/ for two fictional clubs.
//
// Run: dotnet run --project stubs/ClubApi -- --urls http://127.0.0.1:5005   (the default URL)
// In the data, URLs are written with {base}, replaced by this service's own base URL when answering,
// and dates as {d-3} (yyyy-MM-dd, 3 days ago) or {r-3} (RFC 1123), so the data stays recent.
//
// Routes ({club} is a club code: my-club, vv-voorbeeld). The club routes answer
// {"errorcode": "", "data": ...}; an unknown club gives errorcode CLUB_ONBEKEND, an unknown team,
// match or kind NIET_GEVONDEN.
//   GET  {club}/config                    club config (colours, sponsors, RSS feeds, Twitter accounts)
//   GET  {club}/teams                     the club's teams
//   GET  {club}/competities               the competitions of the club's teams (with TeamId)
//   GET  {club}/recentmatches             the club's matches from 3 weeks ago to 2 weeks ahead
//   GET  {club}/wedstrijd/{id}            one match of the club (facility, coordinates)
//   POST {club}/wedstrijd/{id}/{photos|videos}   upload JSON {Title, Description, Filename, Filetype,
//                                         File (base64)}; kept in memory and listed by media
//   GET  {club}/competities/{team}/{district}/{comp}/{class}/{poule}/schedule|results  ?weeknummer=A|n
//   GET  {club}/competities/{team}/{district}/{comp}/{class}/{poule}/ranking  ?periode=A|S|n
//   GET  {club}/nieuws/pages              news pages
//   GET  media?club=&weeknummer=A|n       the club's photos and videos, uploads included
//   GET  proefabbo                        the list of clubs
// Plain answers:
//   GET  update?club=                     Update table: EditDate per table, plus "club" for a known club
//   GET  translate|analytics|menuitem|pagina   the other tables (JSON arrays)
//   GET  banner?club=&type=mobile|mobilesplash&device=   banner HTML snippet, empty when there is none
//   GET  rss/{club}                       RSS 2.0 feed
//   GET  twitter?screen_name=|q=          tweets of an account, or containing a tag
//   GET  distance?origins=lat,lon&destinations=lat,lon   Distance-Matrix JSON (straight line, 50 km/h)
//   GET  img/{name}                       blank placeholder PNG
//   GET  files/{name}                     an uploaded file, else the placeholder
using System.Globalization;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

var builder = WebApplication.CreateBuilder(args);
builder.WebHost.UseUrls(builder.Configuration["urls"] ?? "http://127.0.0.1:5005");
var app = builder.Build();

var dataDir = Path.Combine(AppContext.BaseDirectory, "data");
var png = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAIAAACQd1PeAAAADElEQVR4nGP4//8/AAX+Av4N70a4AAAAAElFTkSuQmCC");
var uploads = new List<(string Club, JsonObject Media)>();
var files = new Dictionary<string, (byte[] Bytes, string Type)>();
var jsonOptions = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
var readOptions = new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip };

// A data file's text with its dates filled in, or null when there is no such file.
string? Read(string name)
{
    var path = Path.Combine(dataDir, name);
    if (!Regex.IsMatch(name, @"^[\w/-]+\.\w+$") || !File.Exists(path))
        return null;
    return Regex.Replace(File.ReadAllText(path), @"\{([dr])([+-]\d+)\}", m =>
    {
        var day = DateTime.Today.AddDays(int.Parse(m.Groups[2].Value));
        return m.Groups[1].Value == "d" ? day.ToString("yyyy-MM-dd") : day.AddHours(10).ToString("R");
    });
}

JsonNode? Load(string name) => Read(name + ".json") is string text ? JsonNode.Parse(text, null, readOptions) : null;
string S(JsonNode? node, string key) => node?[key]?.ToString() ?? "";
JsonArray Arr(IEnumerable<JsonNode?> items) => new(items.Select(i => i?.DeepClone()).ToArray());
JsonArray List(JsonNode? node, string key) => node?[key] as JsonArray ?? new JsonArray();
bool InWeek(JsonNode? node, string key, string? week) => string.IsNullOrEmpty(week) || week == "A"
    || (DateTime.TryParse(S(node, key), CultureInfo.InvariantCulture, out var d) && ISOWeek.GetWeekOfYear(d).ToString() == week);
string Fill(string text, HttpRequest req) => text.Replace("{base}", $"{req.Scheme}://{req.Host}/");
IResult Plain(HttpRequest req, JsonNode? data) => Results.Text(Fill(data?.ToJsonString(jsonOptions) ?? "null", req), "application/json");
IResult Send(HttpRequest req, JsonNode? data, string errorcode = "") =>
    Plain(req, new JsonObject { ["errorcode"] = errorcode, ["data"] = data?.DeepClone() });

IEnumerable<JsonNode?> Clubs() => Directory.GetFiles(Path.Combine(dataDir, "clubs"), "*.json").Order()
    .Select(f => Load("clubs/" + Path.GetFileNameWithoutExtension(f)));
IEnumerable<string> TeamIds(JsonNode club) => List(club, "teams").Select(t => S(t, "TeamId"));
IEnumerable<JsonNode?> ClubMatches(JsonNode club) => List(Load("poules"), "matches")
    .Where(m => TeamIds(club).Contains(S(m, "ThuisTeamId")) || TeamIds(club).Contains(S(m, "UitTeamId")));

// Answers a club route: the club's data, or an errorcode when the club or the item is unknown.
IResult ForClub(HttpRequest req, string? club, Func<JsonNode, JsonNode?> answer)
{
    if (Load("clubs/" + club) is not JsonNode c)
        return Send(req, null, "CLUB_ONBEKEND");
    return answer(c) is JsonNode data ? Send(req, data) : Send(req, null, "NIET_GEVONDEN");
}

app.MapGet("/{club}/config", (HttpRequest req, string club) => ForClub(req, club, c => c["config"]));
app.MapGet("/{club}/teams", (HttpRequest req, string club) => ForClub(req, club, c => c["teams"]));
app.MapGet("/{club}/competities", (HttpRequest req, string club) => ForClub(req, club, c => c["competities"]));
app.MapGet("/{club}/nieuws/pages", (HttpRequest req, string club) => ForClub(req, club, c => c["pages"]));
app.MapGet("/{club}/recentmatches", (HttpRequest req, string club) => ForClub(req, club, c => Arr(ClubMatches(c)
    .Where(m => DateTime.TryParse(S(m, "Datum"), CultureInfo.InvariantCulture, out var d) && d >= DateTime.Today.AddDays(-21) && d <= DateTime.Today.AddDays(14)))));
app.MapGet("/{club}/wedstrijd/{id}", (HttpRequest req, string club, string id) =>
    ForClub(req, club, c => ClubMatches(c).FirstOrDefault(m => S(m, "MatchId") == id)));

app.MapGet("/{club}/competities/{team}/{district}/{comp}/{klasse}/{poule}/{kind}", (HttpRequest req, string club, string team, string poule, string kind) =>
    ForClub(req, club, c =>
    {
        if (!TeamIds(c).Contains(team))
            return null;
        var poules = Load("poules");
        if (kind == "ranking")
        {
            string periode = req.Query["periode"].ToString();
            return Arr(List(poules, "ranking").Where(r => S(r, "PouleId") == poule && (periode is "" or "A" || S(r, "Periode") == periode)));
        }
        if (kind != "schedule" && kind != "results")
            return null;
        return Arr(List(poules, "matches").Where(m => S(m, "PouleId") == poule && InWeek(m, "Datum", req.Query["weeknummer"])
            && (S(m, "PuntenTeam1") != "") == (kind == "results")));
    }));

app.MapPost("/{club}/wedstrijd/{id}/{kind}", async (HttpRequest req, string club, string id, string kind) =>
{
    var body = JsonNode.Parse(await new StreamReader(req.Body).ReadToEndAsync());
    return ForClub(req, club, c =>
    {
        var match = ClubMatches(c).FirstOrDefault(m => S(m, "MatchId") == id);
        if (match == null || (kind != "photos" && kind != "videos"))
            return null;
        lock (uploads)
        {
            var name = $"{uploads.Count + 1}-{Path.GetFileName(S(body, "Filename"))}";
            files[name] = (Convert.FromBase64String(S(body, "File")), S(body, "Filetype"));
            var media = new JsonObject
            {
                ["Id"] = 1000 + uploads.Count, ["Type"] = kind == "videos" ? "video" : "afbeelding", ["MatchId"] = id,
                ["Url"] = "{base}files/" + name, ["Titel"] = S(body, "Title"), ["UploadTime"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                ["Teams"] = new JsonArray(S(match, "ThuisTeamId"), S(match, "UitTeamId"))
            };
            uploads.Add((club, media));
            return media;
        }
    });
});

app.MapGet("/media", (HttpRequest req, string? club) => ForClub(req, club, c =>
{
    lock (uploads)
        return Arr(List(c, "media").Concat(uploads.Where(u => u.Club == club).Select(u => u.Media))
            .Where(m => InWeek(m, "UploadTime", req.Query["weeknummer"])));
}));

app.MapGet("/proefabbo", (HttpRequest req) => Send(req, Arr(Clubs().Select(c => c?["club"]))));

app.MapGet("/update", (HttpRequest req) =>
{
    var rows = Arr(List(Load("tables"), "update"));
    if (Load("clubs/" + req.Query["club"]) is JsonNode c)
        rows.Add(new JsonObject { ["Table"] = "club", ["EditDate"] = S(c, "edit") });
    return Plain(req, rows);
});
app.MapGet("/{table}", (HttpRequest req, string table) =>
    Load("tables")?[table] is JsonArray rows ? Plain(req, rows) : Results.NotFound());

app.MapGet("/banner", (HttpRequest req) =>
    Results.Content(Fill(S(Load("clubs/" + req.Query["club"])?["banners"], req.Query["type"].ToString()), req), "text/html"));

app.MapGet("/rss/{club}", (HttpRequest req, string club) =>
    Read($"rss-{club}.xml") is string rss ? Results.Content(Fill(rss, req), "application/rss+xml") : Results.NotFound());

app.MapGet("/twitter", (HttpRequest req) =>
{
    string account = req.Query["screen_name"].ToString(), tag = req.Query["q"].ToString();
    return Plain(req, Arr(List(Load("twitter"), "tweets").Where(t =>
        (account != "" && string.Equals(S(t?["user"], "screen_name"), account, StringComparison.OrdinalIgnoreCase))
        || (tag != "" && S(t, "text").Contains(tag, StringComparison.OrdinalIgnoreCase)))));
});

app.MapGet("/distance", (string origins, string destinations) =>
{
    double[] Point(string s) => s.Split(',').Select(v => double.Parse(v, CultureInfo.InvariantCulture) * Math.PI / 180).ToArray();
    double[] a = Point(origins), b = Point(destinations);
    var h = Math.Pow(Math.Sin((b[0] - a[0]) / 2), 2) + Math.Cos(a[0]) * Math.Cos(b[0]) * Math.Pow(Math.Sin((b[1] - a[1]) / 2), 2);
    var metres = (int)(2 * 6371000 * Math.Asin(Math.Sqrt(h)));
    var seconds = (int)(metres / (50 / 3.6));
    return Results.Json(new
    {
        destination_addresses = new[] { destinations },
        origin_addresses = new[] { origins },
        rows = new[] { new { elements = new[] { new {
            distance = new { text = (metres / 1000.0).ToString("0.0", CultureInfo.InvariantCulture) + " km", value = metres },
            duration = new { text = (seconds / 60) + " min", value = seconds },
            status = "OK" } } } },
        status = "OK"
    });
});

app.MapGet("/img/{name}", () => Results.Bytes(png, "image/png"));
app.MapGet("/files/{name}", (string name) =>
{
    lock (uploads)
        return files.TryGetValue(name, out var file) ? Results.Bytes(file.Bytes, file.Type) : Results.Bytes(png, "image/png");
});

app.Run();
