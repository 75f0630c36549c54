// The vendor backend replacement: serves what shared/API.md lists, on 127.0.0.1 only.
// Settings (environment): SERVER_DATA (store folder), POST_KEY, PAY_KEY, APP_VERSION; port from --urls.
using System.Net;
using Microsoft.AspNetCore.Http.Features;

static string Env(string k, string d) => Environment.GetEnvironmentVariable(k) is { Length: > 0 } v ? v : d;

var dataDir = Path.GetFullPath(Env("SERVER_DATA", Path.Combine(Path.GetTempPath(), "app-backend-data")));
Api.PostKey = Env("POST_KEY", "PDBPOSTK");
Api.PayKey = Env("PAY_KEY", "PAYKEY01");
Api.AppVersion = Env("APP_VERSION", "");
Directory.CreateDirectory(dataDir);
Store.Init(Path.Combine(AppContext.BaseDirectory, "data"), dataDir);

string urls = null;
var rest = new List<string>();
for (int i = 0; i < args.Length; i++)
    if (args[i] == "--urls" && i + 1 < args.Length) urls = args[++i];
    else if (args[i].StartsWith("--urls=")) urls = args[i][7..];
    else rest.Add(args[i]);
urls ??= Env("ASPNETCORE_URLS", "http://127.0.0.1:5080");
Environment.SetEnvironmentVariable("ASPNETCORE_URLS", null);
var builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = rest.ToArray(), ContentRootPath = AppContext.BaseDirectory });
// Only the port of each URL is used: the server always listens on the loopback address.
var ports = urls.Split(';', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
    .Select(x => int.Parse(x.TrimEnd('/').Split(':').Last())).ToList();
builder.WebHost.ConfigureKestrel(k =>
{
    k.Limits.MaxRequestBodySize = 1L << 30;
    foreach (var p in ports) k.Listen(IPAddress.Loopback, p);
});
builder.Services.Configure<FormOptions>(o =>
{
    o.ValueLengthLimit = int.MaxValue;
    o.MultipartBodyLengthLimit = 1L << 30;
    o.BufferBodyLengthLimit = 1L << 30;
});
builder.Logging.SetMinimumLevel(LogLevel.Warning);

var app = builder.Build();
Api.Map(app);
app.Lifetime.ApplicationStarted.Register(() => Console.WriteLine(
    $"backend stand-in for brand {Store.Brand} listening on {string.Join(", ", ports.Select(p => "http://127.0.0.1:" + p))}; data {dataDir}"));
app.Run();
