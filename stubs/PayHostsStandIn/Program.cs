// Stand-in for the pay page's outside hosts (not the product), on one port: the delivery host (YellowBird, POST
// /yellowbird), the loyalty points host (RENMETEC touch points, POST /touchpoints/{call}) and the Benefit gateway (POST
// /benefit, its payment page /benefit/pay/{id}). Every answer is computed from the request and the state kept in memory.
// Usage: PayHostsStandIn <port> [touch points cards file] [Benefit cards file]
using System.Net;
using System.Text;
using System.Text.Json.Nodes;
using PayHostsStandIn;

var port = args.Length > 0 ? int.Parse(args[0]) : 8950;
var delivery = new Delivery();
var touchPoints = new TouchPoints(args.Length > 1 ? args[1] : null);
var benefit = new Benefit(port, args.Length > 2 ? args[2] : null);
var listener = new HttpListener();
listener.Prefixes.Add($"http://127.0.0.1:{port}/");
listener.Start();
Console.WriteLine($"Pay hosts stand-in listening on 127.0.0.1:{port}");
while (true)
{
    var context = await listener.GetContextAsync();
    int status = 200;
    JsonNode answer;
    try
    {
        string body = await new StreamReader(context.Request.InputStream).ReadToEndAsync();
        var path = context.Request.Url.AbsolutePath.Trim('/').Split('/');
        if (path[0] == "benefit" && path.Length == 3 && path[1] == "pay")
        {
            var page = Encoding.UTF8.GetBytes(benefit.Page(path[2], context.Request.HttpMethod == "POST" ? System.Web.HttpUtility.ParseQueryString(body) : null));
            context.Response.ContentType = "text/html; charset=utf-8";
            await context.Response.OutputStream.WriteAsync(page);
            context.Response.Close();
            continue;
        }
        var request = string.IsNullOrWhiteSpace(body) ? new JsonObject() : JsonNode.Parse(body);
        answer = (context.Request.HttpMethod, path[0]) switch
        {
            ("POST", "yellowbird") => delivery.Handle(request),
            ("GET", "deliveries") => delivery.List(),
            ("POST", "touchpoints") when path.Length == 2 => touchPoints.Handle(path[1], request),
            ("GET", "touchpoints") => touchPoints.Otps(),
            ("POST", "benefit") => benefit.Handle(request),
            _ => null,
        };
        if (answer == null)
        {
            status = 404;
            answer = new JsonObject { ["error"] = "Unknown resource " + context.Request.Url.AbsolutePath };
        }
    }
    catch (Exception e) when (e is System.Text.Json.JsonException or InvalidOperationException or FormatException)
    {
        status = 400;
        answer = new JsonObject { ["error"] = e.Message };
    }
    Console.WriteLine($"{DateTime.Now:HH:mm:ss} {context.Request.HttpMethod} {context.Request.Url.AbsolutePath} -> {status}");
    var bytes = Encoding.UTF8.GetBytes(answer.ToJsonString());
    context.Response.StatusCode = status;
    context.Response.ContentType = "application/json";
    await context.Response.OutputStream.WriteAsync(bytes);
    context.Response.Close();
}
