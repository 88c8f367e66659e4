// Stand-in for an online biller's API (not the product): answers the invoice host's OnlineAdapter from the bills it
// keeps. POST /inquiry (FetchInvoiceExternalReq) answers what is left to pay on a bill, POST /notify
// (InvoiceNotifyServiceExternalReq) takes a payment off it; both check PS_hmac (HMAC-SHA256 over the sorted
// "PS_BillerId=..&PS_InvoiceNo=..&PS_TxnDateTime=.." with the biller's secret key) and refuse an unknown bill reference
// (PS_InvoiceNo, else PS_AccountNo). The biller's bills are issued with POST /bills
// {"Reference","Name","Amount","Currency","AllowPartialPayment"} and listed by GET /bills.
// Usage: BillerStandIn <port> <secret key>
using System.Collections.Concurrent;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

var port = args.Length > 0 ? int.Parse(args[0]) : 8601;
var secretKey = args.Length > 1 ? args[1] : "";
var bills = new ConcurrentDictionary<string, Bill>();
var listener = new HttpListener();
listener.Prefixes.Add($"http://127.0.0.1:{port}/");
listener.Start();
Console.WriteLine($"Biller stand-in listening on 127.0.0.1:{port}");
while (true)
{
    var context = await listener.GetContextAsync();
    try
    {
        string body = await new StreamReader(context.Request.InputStream).ReadToEndAsync();
        var request = string.IsNullOrWhiteSpace(body) ? new JsonObject() : JsonNode.Parse(body).AsObject();
        var path = context.Request.Url.AbsolutePath.TrimEnd('/');
        object answer = (context.Request.HttpMethod, path) switch
        {
            ("GET", "/bills") => bills.Values.OrderBy(b => b.Reference),
            ("POST", "/bills") => Issue(request),
            ("POST", "/inquiry") => Inquire(request),
            ("POST", "/notify") => Pay(request),
            _ => null
        };
        await Answer(context.Response, answer == null ? 404 : 200, answer ?? new { Message = "Not found" });
    }
    catch (Exception e)
    {
        await Answer(context.Response, 400, new { StatusCode = 9, Message = e.Message });
    }
}

Bill Issue(JsonObject request)
{
    var bill = new Bill
    {
        Reference = Text(request, "Reference"),
        Name = Text(request, "Name"),
        Due = request["Amount"]?.GetValue<decimal>() ?? 0,
        Currency = Text(request, "Currency") ?? "EGP",
        AllowPartialPayment = request["AllowPartialPayment"]?.GetValue<bool>() ?? false
    };
    if (string.IsNullOrWhiteSpace(bill.Reference) || bill.Due <= 0)
        throw new ArgumentException("A bill needs a Reference and an Amount above zero");
    return bills[bill.Reference] = bill;
}

object Inquire(JsonObject request)
{
    if (Refusal(request, out var bill) is { } refusal) return refusal;
    if (bill.Due == 0) return new { StatusCode = 2, Message = "The bill is already paid" };
    return new { StatusCode = 0, Account_Name = bill.Name, Amount = bill.Due, bill.Currency, bill.AllowPartialPayment };
}

object Pay(JsonObject request)
{
    if (Refusal(request, out var bill) is { } refusal) return refusal;
    var amount = request["PS_Amount"]?.GetValue<decimal>() ?? 0;
    lock (bill)
    {
        if (bill.Due == 0) return new { StatusCode = 2, Message = "The bill is already paid" };
        if (amount <= 0 || amount > bill.Due) return new { StatusCode = 3, Message = "The amount is more than the bill's due amount" };
        if (amount < bill.Due && !bill.AllowPartialPayment) return new { StatusCode = 4, Message = "The bill can't be paid in part" };
        bill.Due -= amount;
        bill.Payments.Add($"{amount} ref {Text(request, "PS_TransactionRefNo")} at {DateTime.Now:s}");
    }
    return new { StatusCode = 0, Message = "Paid" };
}

object Refusal(JsonObject request, out Bill bill)
{
    bill = null;
    var signed = new SortedDictionary<string, string>(StringComparer.Ordinal)
    {
        ["PS_BillerId"] = request["PS_BillerId"]?.ToString(),
        ["PS_InvoiceNo"] = Text(request, "PS_InvoiceNo"),
        ["PS_TxnDateTime"] = Text(request, "PS_TxnDateTime")
    };
    var data = string.Join("&", signed.Where(p => !string.IsNullOrWhiteSpace(p.Value)).Select(p => p.Key + "=" + p.Value));
    if (!string.Equals(Text(request, "PS_hmac"), Hmac(data), StringComparison.Ordinal))
        return new { StatusCode = 5, Message = "The request's hmac is not valid" };
    var reference = Text(request, "PS_InvoiceNo") ?? Text(request, "PS_AccountNo");
    if (reference == null || !bills.TryGetValue(reference, out bill))
        return new { StatusCode = 1, Message = "Unknown bill reference" };
    return null;
}

string Hmac(string data)
{
    bool hex = secretKey.Length > 0 && secretKey.Length % 2 == 0 && secretKey.All(Uri.IsHexDigit);
    var key = hex ? Convert.FromHexString(secretKey) : Encoding.UTF8.GetBytes(secretKey);
    return Convert.ToHexString(HMACSHA256.HashData(key, Encoding.UTF8.GetBytes(data)));
}

static string Text(JsonObject o, string name) => o[name] is JsonValue v && v.ToString() is { Length: > 0 } s ? s : null;

static async Task Answer(HttpListenerResponse response, int status, object answer)
{
    response.StatusCode = status;
    response.ContentType = "application/json";
    await response.OutputStream.WriteAsync(JsonSerializer.SerializeToUtf8Bytes(answer));
    response.Close();
}

class Bill
{
    public string Reference { get; set; }
    public string Name { get; set; }
    public decimal Due { get; set; }
    public string Currency { get; set; }
    public bool AllowPartialPayment { get; set; }
    public List<string> Payments { get; } = new();
}
