// Stand-in for the PWMS (Tahweel wallet) service (not the product): POST /{action} with the Cube's JSON request, signed
// with the Cube's channel secret (SecureHash of the sorted name=value pairs). It keeps each bank's Tahweel scheme and
// answers {Success, Message}.
// Usage: PwmsStandIn <port> <the Cube's PWMS secret key>
using System.Collections.Concurrent;
using System.Net;
using System.Text;
using System.Text.Json.Nodes;
using SOLRANEX.Security;

var port = args.Length > 0 ? int.Parse(args[0]) : 8900;
var secret = args.Length > 1 ? args[1] : "";
var schemes = new ConcurrentDictionary<string, JsonNode>(); // by CubeBankId

var listener = new HttpListener();
listener.Prefixes.Add($"http://127.0.0.1:{port}/");
listener.Start();
Console.WriteLine($"PWMS stand-in on 127.0.0.1:{port}");
while (true)
{
    var context = await listener.GetContextAsync();
    _ = Task.Run(() => Serve(context));
}

void Serve(HttpListenerContext context)
{
    int status = 200;
    JsonObject answer;
    try
    {
        var request = JsonNode.Parse(new StreamReader(context.Request.InputStream).ReadToEnd())?.AsObject() ?? new JsonObject();
        string action = context.Request.Url.AbsolutePath.Trim('/');
        string bank = Text(request, "CubeBankId");
        answer = action switch
        {
            "SaveTahweelScheme" when Signed(request, "CubeBankId", "SchemeClientId", "ChannelId") => SaveScheme(bank, request),
            "TahweelSchemeDelete" when Signed(request, "CubeBankId", "ChannelId") => schemes.TryRemove(bank, out _)
                ? Result(true, "The scheme was deleted") : Result(false, "The bank has no scheme"),
            "SaveTahweelScheme" or "TahweelSchemeDelete" => Result(false, "Invalid secure hash"),
            _ => null,
        };
        if (answer == null)
        {
            status = 404;
            answer = Result(false, "Unknown service " + action);
        }
    }
    catch (Exception e) when (e is System.Text.Json.JsonException or InvalidOperationException)
    {
        status = 400;
        answer = Result(false, e.Message);
    }
    var bytes = Encoding.UTF8.GetBytes(answer.ToJsonString());
    context.Response.StatusCode = status;
    context.Response.ContentType = "application/json";
    context.Response.OutputStream.Write(bytes);
    context.Response.Close();
}

JsonObject SaveScheme(string bank, JsonObject request)
{
    foreach (var field in new[] { "SchemeClientId", "TahweelBankId", "TahweelSchemeId", "TahweelSchemeName" })
        if (string.IsNullOrWhiteSpace(Text(request, field))) return Result(false, field + " is required");
    schemes[bank] = request.DeepClone();
    return Result(true, "The scheme was saved");
}

bool Signed(JsonObject request, params string[] fields)
{
    var data = fields.ToDictionary(f => f, f => Text(request, f));
    return string.Equals(Text(request, "SecureHash"), SecureHash.GenerateSecureHash(data.ComposeData(), secret), StringComparison.OrdinalIgnoreCase);
}

static string Text(JsonObject o, string name) => o[name] is JsonValue v ? v.ToString() : null;

static JsonObject Result(bool success, string message) => new() { ["Success"] = success, ["Message"] = message };
