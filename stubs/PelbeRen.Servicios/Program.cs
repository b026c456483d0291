// Stand-in for the institute's REST services (not the real service): start-up on 127.0.0.1, the
// in-process API for tests, and the small request/JSON/PDF helpers the route files share.
using System.Net;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;

namespace PelbeRen.Servicios;

public static class ServiciosStandIn
{
    /// <summary>dotnet run --project stubs/PelbeRen.Servicios -- --port 5080 [--datos file.json]</summary>
    public static int Main(string[] args)
    {
        int port = 5080; string datos = null;
        for (int i = 0; i + 1 < args.Length; i++)
        {
            if (args[i] == "--port") port = int.Parse(args[i + 1]);
            if (args[i] == "--datos") datos = args[i + 1];
        }
        using var server = Start(port, datos);
        Console.WriteLine($"[servicios] stand-in listening on {server.BaseUrl}");
        server.App.WaitForShutdown();
        return 0;
    }

    /// <summary>Starts the stand-in on 127.0.0.1 (port 0 = a free port) with the given or the bundled data file.</summary>
    public static StandInServer Start(int port = 0, string dataFile = null)
    {
        var store = Store.Load(dataFile);
        var builder = WebApplication.CreateBuilder(new WebApplicationOptions
        {
            ApplicationName = typeof(ServiciosStandIn).Assembly.GetName().Name,
            ContentRootPath = AppContext.BaseDirectory
        });
        builder.Logging.ClearProviders();
        builder.WebHost.ConfigureKestrel(k => k.Listen(IPAddress.Loopback, port));
        var app = builder.Build();
        app.Use(async (c, next) =>
        {
            try { await next(); }
            finally { Console.WriteLine($"[servicios] {c.Request.Method} {c.Request.Path}{c.Request.QueryString} -> {c.Response.StatusCode}"); }
        });
        var rutas = new Rutas(app, store);
        Canalmovil.Map(rutas);
        Movil.Map(rutas);
        Chkt.Map(rutas);
        Rpci.Map(rutas);
        Violencia.Map(rutas);
        Otros.Map(rutas);
        app.MapFallback((HttpContext c) => Http.J(new { code = "404", description = $"Ruta no atendida por el sustituto: {c.Request.Method} {c.Request.Path}" }, 404));
        app.StartAsync().GetAwaiter().GetResult();
        var bound = app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First();
        return new StandInServer(app, store, $"http://127.0.0.1:{new Uri(bound).Port}/");
    }
}

/// <summary>A running stand-in: its base URL (for PELBEREN_SERVICIOS), its store and how to stop it.</summary>
public sealed class StandInServer : IDisposable, IAsyncDisposable
{
    bool stopped;
    internal StandInServer(WebApplication app, Store store, string baseUrl) { App = app; Store = store; BaseUrl = baseUrl; }
    public string BaseUrl { get; }
    public Store Store { get; }
    public WebApplication App { get; }
    public async Task StopAsync()
    {
        if (stopped) return;
        stopped = true;
        await App.StopAsync();
        await App.DisposeAsync();
    }
    public void Dispose() => StopAsync().GetAwaiter().GetResult();
    public async ValueTask DisposeAsync() => await StopAsync();
}

/// <summary>Registers a handler for a path under one or more original hosts (the first path segment).</summary>
public sealed class Rutas
{
    readonly WebApplication app;
    public readonly Store St;
    public Rutas(WebApplication app, Store st) { this.app = app; St = st; }

    public void Get(string hosts, string path, Func<Req, IResult> f) => Add("GET", hosts, path, q => Task.FromResult(f(q)));
    public void Post(string hosts, string path, Func<Req, IResult> f) => Add("POST", hosts, path, q => Task.FromResult(f(q)));
    public void Delete(string hosts, string path, Func<Req, IResult> f) => Add("DELETE", hosts, path, q => Task.FromResult(f(q)));
    public void Patch(string hosts, string path, Func<Req, IResult> f) => Add("PATCH", hosts, path, q => Task.FromResult(f(q)));
    public void Put(string hosts, string path, Func<Req, IResult> f) => Add("PUT", hosts, path, q => Task.FromResult(f(q)));
    void Add(string verb, string hosts, string path, Func<Req, Task<IResult>> f)
    {
        foreach (var host in hosts.Split(' ', StringSplitOptions.RemoveEmptyEntries))
            app.MapMethods("/" + host + path, new[] { verb }, async (HttpContext c) =>
            {
                var q = await Req.Read(c, host);
                lock (St) return f(q).Result;
            });
    }
}

/// <summary>What a handler reads from a request: route values, query, JSON or form body, headers.</summary>
public sealed class Req
{
    public HttpContext C;
    public string Host, Text = "";
    public JsonNode Body;

    public static async Task<Req> Read(HttpContext c, string host)
    {
        var q = new Req { C = c, Host = host };
        if (!HttpMethods.IsGet(c.Request.Method))
        {
            using var sr = new StreamReader(c.Request.Body, Encoding.UTF8);
            q.Text = await sr.ReadToEndAsync();
            try { if (q.Text.Trim().Length > 0) q.Body = JsonNode.Parse(q.Text); } catch (JsonException) { }
        }
        return q;
    }

    public string R(string name) => C.Request.RouteValues.TryGetValue(name, out var v) ? v?.ToString() : null;
    public string Q(string name) { var v = C.Request.Query[name]; return v.Count == 0 ? null : v.ToString(); }
    public string B(string name) => Http.S(Body, name);
    public string H(string name) { var v = C.Request.Headers[name]; return v.Count == 0 ? null : v.ToString(); }
    /// <summary>The raw rest of the path after a marker, e.g. the Base64 text after ".../esvigente/".</summary>
    public string Tail(string marker)
    {
        var p = C.Request.Path.Value ?? "";
        int i = p.IndexOf(marker, StringComparison.Ordinal);
        return i < 0 ? "" : p[(i + marker.Length)..];
    }
}

public static class Http
{
    static readonly JsonSerializerOptions Opt = new() { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping, IncludeFields = true };

    /// <summary>JSON reply with the property names exactly as written (no naming policy).</summary>
    public static IResult J(object o, int status = 200) =>
        Results.Text(JsonSerializer.Serialize(o, Opt), "application/json", Encoding.UTF8, status);
    public static IResult NoContent() => Results.StatusCode(204);
    public static IResult Pdf(byte[] pdf) => Results.Bytes(pdf, "application/pdf");

    /// <summary>Case-insensitive string member of a JSON object (numbers and booleans as text).</summary>
    public static string S(JsonNode n, string name)
    {
        if (n is not JsonObject o) return null;
        foreach (var p in o)
            if (string.Equals(p.Key, name, StringComparison.OrdinalIgnoreCase))
                return p.Value is JsonValue v ? v.ToString() : p.Value?.ToJsonString();
        return null;
    }
    public static JsonNode N(JsonNode n, string name) =>
        n is JsonObject o ? o.FirstOrDefault(p => string.Equals(p.Key, name, StringComparison.OrdinalIgnoreCase)).Value : null;
    public static int? I(JsonNode n, string name) => int.TryParse(S(n, name), out var i) ? i : null;

    /// <summary>Decodes ServiciosRest.CodeData text: Base64 of a single-quoted pseudo-object such as
    /// {Nss:'1234567890', Folio: '...'}. Returns the members case-insensitively, or null.</summary>
    public static Dictionary<string, string> Pseudo(string b64)
    {
        b64 = Uri.UnescapeDataString(b64 ?? "").Trim().Replace('-', '+').Replace('_', '/');
        if (b64.Length % 4 != 0) b64 = b64.PadRight(b64.Length + 4 - b64.Length % 4, '=');
        string text;
        try { text = Encoding.UTF8.GetString(Convert.FromBase64String(b64)); } catch (FormatException) { return null; }
        var d = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        foreach (Match m in Regex.Matches(text, @"(\w+)\s*:\s*'([^']*)'")) d[m.Groups[1].Value] = m.Groups[2].Value.Trim();
        return d.Count == 0 ? null : d;
    }
    public static string G(this Dictionary<string, string> d, string k) => d != null && d.TryGetValue(k, out var v) ? v : null;

    public static string B64(string s) => Convert.ToBase64String(Encoding.UTF8.GetBytes(s ?? ""));
    public static bool EsCorreo(string s) => !string.IsNullOrWhiteSpace(s) && Regex.IsMatch(s.Trim(), @"^[^@\s]+@[^@\s]+\.[^@\s]+$");

    /// <summary>A one-page PDF (Helvetica, WinAnsi) with one line per text.</summary>
    public static byte[] MakePdf(params string[] lines)
    {
        var enc = Encoding.Latin1;
        var text = new StringBuilder("BT /F1 11 Tf 50 760 Td 16 TL\n");
        foreach (var l in lines) text.Append('(').Append((l ?? "").Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)")).Append(") Tj T*\n");
        text.Append("ET");
        var objs = new[]
        {
            "<< /Type /Catalog /Pages 2 0 R >>",
            "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
            "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 612 792] /Resources << /Font << /F1 5 0 R >> >> /Contents 4 0 R >>",
            $"<< /Length {enc.GetByteCount(text.ToString())} >>\nstream\n{text}\nendstream",
            "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica /Encoding /WinAnsiEncoding >>"
        };
        var pdf = new StringBuilder("%PDF-1.4\n");
        var offsets = new List<int>();
        for (int i = 0; i < objs.Length; i++)
        {
            offsets.Add(enc.GetByteCount(pdf.ToString()));
            pdf.Append($"{i + 1} 0 obj\n{objs[i]}\nendobj\n");
        }
        int xref = enc.GetByteCount(pdf.ToString());
        pdf.Append($"xref\n0 {objs.Length + 1}\n0000000000 65535 f \n");
        foreach (var o in offsets) pdf.Append($"{o:D10} 00000 n \n");
        pdf.Append($"trailer\n<< /Size {objs.Length + 1} /Root 1 0 R >>\nstartxref\n{xref}\n%%EOF\n");
        return enc.GetBytes(pdf.ToString());
    }
}
