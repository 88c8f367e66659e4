// Stand-in for the URL shortener service (not the product): POST / {"longUrl": ...} with "Authorization: Bearer <token>"
// gives a short link {"ShortUrl": "127.0.0.1:<port>/<code>", "ShortToken": "<code>"}; GET /<code> redirects to the long
// link. A wrong token is refused (401), an unknown code is not found (404).
// Usage: UrlShortenerStandIn <port> <token>
using System.Collections.Concurrent;
using System.Net;
using System.Security.Cryptography;
using System.Text.Json;
using System.Text.Json.Nodes;

var port = args.Length > 0 ? int.Parse(args[0]) : 8603;
var token = args.Length > 1 ? args[1] : "";
var links = new ConcurrentDictionary<string, string>();
var listener = new HttpListener();
listener.Prefixes.Add($"http://127.0.0.1:{port}/");
listener.Start();
Console.WriteLine($"URL shortener stand-in listening on 127.0.0.1:{port}");
while (true)
{
    var context = await listener.GetContextAsync();
    var response = context.Response;
    var code = context.Request.Url.AbsolutePath.Trim('/');
    if (context.Request.HttpMethod == "GET")
    {
        if (links.TryGetValue(code, out var longUrl)) response.Redirect(longUrl);
        else response.StatusCode = 404;
    }
    else if (context.Request.Headers["Authorization"] != "Bearer " + token)
        response.StatusCode = 401;
    else
    {
        var body = JsonNode.Parse(await new StreamReader(context.Request.InputStream).ReadToEndAsync());
        var link = body?["longUrl"]?.GetValue<string>();
        if (!Uri.IsWellFormedUriString(link, UriKind.Absolute))
            response.StatusCode = 400;
        else
        {
            do code = Convert.ToHexString(RandomNumberGenerator.GetBytes(4)).ToLowerInvariant(); while (!links.TryAdd(code, link));
            response.ContentType = "application/json";
            await response.OutputStream.WriteAsync(JsonSerializer.SerializeToUtf8Bytes(new { ShortUrl = $"127.0.0.1:{port}/{code}", ShortToken = code }));
        }
    }
    response.Close();
}
