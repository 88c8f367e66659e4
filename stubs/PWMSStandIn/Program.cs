// Stand-in for the PWMS (Meeza Digital wallet) service (not the product): answers the Cube's wallet calls
// POST /{action} with JSON, keeping the wallets and transactions in memory. A wallet is any mobile number of
// 11 digits starting with 01 that was not unregistered; a deposit credits the receiver's wallet; an advice
// applies to a deposit this service made, for at most its amount, once. Every request must carry the Cube's
// channel (ChannelId, SecureHash). Usage: PWMSStandIn <port>
using System.Net;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;

var port = args.Length > 0 ? int.Parse(args[0]) : 8400;
var unregistered = new HashSet<string>();
var balances = new Dictionary<string, decimal>();
var deposits = new Dictionary<long, decimal>();
var advised = new HashSet<long>();
long lastTxnId = DateTime.UtcNow.Ticks / 10_000_000 % 1_000_000 * 1000;
var gate = new object();

var listener = new HttpListener();
listener.Prefixes.Add($"http://127.0.0.1:{port}/");
listener.Start();
Console.WriteLine($"PWMS stand-in listening on 127.0.0.1:{port}");
while (true)
{
    var context = await listener.GetContextAsync();
    object answer;
    int status = 200;
    try
    {
        using var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8);
        var request = JsonDocument.Parse(await reader.ReadToEndAsync()).RootElement;
        lock (gate) answer = Handle(context.Request.Url.AbsolutePath.Trim('/'), request, ref status);
    }
    catch (Exception e)
    {
        status = 400;
        answer = Fail("Invalid request: " + e.Message);
    }
    Console.WriteLine($"{DateTime.Now:HH:mm:ss} {context.Request.Url.AbsolutePath} -> {status} {JsonSerializer.Serialize(answer)}");
    var body = Encoding.UTF8.GetBytes(JsonSerializer.Serialize(answer));
    context.Response.StatusCode = status;
    context.Response.ContentType = "application/json";
    await context.Response.OutputStream.WriteAsync(body);
    context.Response.Close();
}

object Handle(string action, JsonElement request, ref int status)
{
    if (Number(request, "ChannelId") <= 0 || string.IsNullOrEmpty(Text(request, "SecureHash")))
        return Fail("Unknown channel");
    switch (action)
    {
        case "CheckWalletNumber":
            return IsWallet(Text(request, "MobileNumber")) ? Ok() : Fail("The mobile number has no Meeza Digital wallet");
        case "UnRegisterMobile":
            var mobile = Text(request, "MobileNumber");
            if (!IsWallet(mobile)) return Fail("The mobile number is not registered at Meeza Digital");
            unregistered.Add(mobile);
            return Ok();
        case "Deposit":
            string from = Text(request, "From"), to = Text(request, "To");
            var amount = Number(request, "Amount");
            if (!IsWallet(from)) return Fail("The sender has no Meeza Digital wallet");
            if (!IsWallet(to)) return Fail("The receiver has no Meeza Digital wallet");
            if (from == to || amount <= 0) return Fail("Invalid deposit");
            balances[to] = balances.GetValueOrDefault(to) + amount;
            deposits[++lastTxnId] = amount;
            return new { Success = true, Message = $"Deposited {amount:0.00}, balance {balances[to]:0.00}", TxnId = lastTxnId };
        case "ForceAdvice":
            var original = (long)Number(request, "OriginalTransactionId");
            if (!deposits.TryGetValue(original, out var originalAmount)) return Fail("Original transaction not found");
            if (Number(request, "Amount") > originalAmount) return Fail("The advice's amount exceeds the original transaction's");
            if (!advised.Add(original)) return Fail("The transaction was already advised");
            return Ok();
        default:
            status = 404;
            return Fail("Unknown service " + action);
    }
}

bool IsWallet(string mobile) => mobile != null && Regex.IsMatch(mobile, "^01[0-9]{9}$") && !unregistered.Contains(mobile);

static object Ok() => new { Success = true, Message = "Done" };

static object Fail(string message) => new { Success = false, Message = message };

static string Text(JsonElement e, string name) =>
    e.TryGetProperty(name, out var v) && v.ValueKind == JsonValueKind.String ? v.GetString() : null;

static decimal Number(JsonElement e, string name) =>
    e.TryGetProperty(name, out var v) && v.ValueKind == JsonValueKind.Number ? v.GetDecimal() : 0;
