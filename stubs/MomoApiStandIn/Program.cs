// Stand-in for the MTN MoMo API (not the product): the calls that SOLRANEX.HostsCommunicatorEngine.MOMOPayCommunicator
// makes, worked out from the Cube's MoMo messages (SendR2PReq, TransferReq, RefundReq and their status answers).
// POST /{collection|disbursement}/token/ gives a bearer token to an API user of wallets.json (basic authentication);
// POST requesttopay, transfer and refund are accepted (202) under their X-Reference-Id and kept in memory, PENDING until
// SettleSeconds later they become SUCCESSFUL or FAILED by the rules of Settle (unknown wallet, not enough funds, ...),
// moving the amounts between the wallets; their GET answers the state (200, or 500 with the reason once FAILED), and
// the state is posted to the X-Callback-Url that the request named.
// Usage: MomoApiStandIn <port> [wallets.json]
using System.Collections.Concurrent;
using System.Globalization;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

var port = args.Length > 0 ? int.Parse(args[0]) : 8800;
var config = JsonNode.Parse(File.ReadAllText(args.Length > 1 ? args[1] : Path.Combine(AppContext.BaseDirectory, "wallets.json")));
var settleDelay = TimeSpan.FromSeconds((double)config["SettleSeconds"]);
var apiUsers = config["ApiUsers"].AsObject().ToDictionary(u => u.Key, u => (Key: (string)u.Value["Key"], Account: (string)u.Value["Account"]));
var wallets = config["Wallets"].AsObject().ToDictionary(w => w.Key, w => (decimal)w.Value);
var tokens = new ConcurrentDictionary<string, string>();
var requests = new ConcurrentDictionary<string, MomoRequest>();
var books = new object();
var callbacks = new HttpClient();

Environment.SetEnvironmentVariable("DOTNET_hostBuilder__reloadConfigOnChange", "false"); // no file watcher (inotify)
var builder = WebApplication.CreateSlimBuilder();
builder.WebHost.UseUrls($"http://127.0.0.1:{port}");
builder.Logging.ClearProviders();
var app = builder.Build();

app.MapPost("/{product}/token/", (HttpRequest http) =>
{
    var basic = http.Headers.Authorization.ToString();
    var pair = basic.StartsWith("Basic ") ? Encoding.UTF8.GetString(Convert.FromBase64String(basic[6..])).Split(':', 2) : null;
    if (pair?.Length != 2 || !apiUsers.TryGetValue(pair[0], out var user) || user.Key != pair[1])
        return Error(401, "UNAUTHORIZED", "Invalid API user or key");
    var token = Guid.NewGuid().ToString("N");
    tokens[token] = pair[0];
    return Results.Json(new { access_token = token, token_type = "access_token", expires_in = "3600" });
});

app.MapPost("/collection/v1_0/requesttopay", (HttpRequest http, JsonObject body) => Accept(http, body, "requesttopay", "payer"));
app.MapPost("/disbursement/v1_0/transfer", (HttpRequest http, JsonObject body) => Accept(http, body, "transfer", "payee"));
app.MapPost("/disbursement/v2_0/refund", (HttpRequest http, JsonObject body) => Accept(http, body, "refund", null));
app.MapGet("/collection/v1_0/requesttopay/{reference}", (HttpRequest http, string reference) => State(http, "requesttopay", reference));
app.MapGet("/disbursement/v1_0/transfer/{reference}", (HttpRequest http, string reference) => State(http, "transfer", reference));
app.MapGet("/disbursement/v2_0/refund/{reference}", (HttpRequest http, string reference) => State(http, "refund", reference));
Console.WriteLine($"MoMo API stand-in listening on 127.0.0.1:{port}");
app.Run();

// The API user of the bearer token, or null.
string Caller(HttpRequest http)
{
    var bearer = http.Headers.Authorization.ToString();
    return bearer.StartsWith("Bearer ") && tokens.TryGetValue(bearer[7..], out var user) ? user : null;
}

IResult Accept(HttpRequest http, JsonObject body, string kind, string partyField)
{
    var user = Caller(http);
    if (user == null) return Error(401, "UNAUTHORIZED", "Access token missing or expired");
    var reference = http.Headers["X-Reference-Id"].ToString();
    if (!Guid.TryParse(reference, out _)) return Error(400, "INVALID_REFERENCE_ID", "X-Reference-Id must be a UUID");
    if (!decimal.TryParse((string)body["amount"], NumberStyles.Number, CultureInfo.InvariantCulture, out var amount) || amount <= 0
        || string.IsNullOrWhiteSpace((string)body["currency"]))
        return Error(400, "INVALID_AMOUNT", "amount and currency are required");
    var request = new MomoRequest(kind, reference, apiUsers[user].Account, amount, body,
        partyField == null ? null : (string)body[partyField]?["partyId"], http.Headers["X-Callback-Url"].ToString());
    if (!requests.TryAdd(reference, request)) return Error(409, "RESOURCE_ALREADY_EXIST", "Duplicated reference id");
    _ = Task.Delay(settleDelay).ContinueWith(_ => Settle(request));
    return Results.StatusCode(202);
}

IResult State(HttpRequest http, string kind, string reference)
{
    if (Caller(http) == null) return Error(401, "UNAUTHORIZED", "Access token missing or expired");
    if (!requests.TryGetValue(reference, out var request) || request.Kind != kind)
        return Error(404, "RESOURCE_NOT_FOUND", "Requested resource was not found");
    var state = request.State();
    return Results.Text(state.ToJsonString(), "application/json", null, request.Status == "FAILED" ? 500 : 200);
}

// Moves the amount and ends the request: a request to pay takes it from the payer's wallet into the API user's account,
// a transfer from that account to the payee, a refund from that account back to the payer of the request to pay it names.
void Settle(MomoRequest request)
{
    lock (books)
    {
        string from = request.Account, to = request.Party, failure = null;
        MomoRequest paid = null;
        if (request.Kind == "requesttopay")
        {
            (from, to) = (request.Party, request.Account);
            if (from == null || !wallets.ContainsKey(from)) failure = "PAYER_NOT_FOUND";
        }
        else if (request.Kind == "transfer")
        {
            if (to == null || !wallets.ContainsKey(to)) failure = "PAYEE_NOT_FOUND";
        }
        else
        {
            requests.TryGetValue((string)request.Body["referenceIdToRefund"] ?? "", out paid);
            to = paid?.Party;
            if (paid == null || paid.Kind != "requesttopay" || paid.Status != "SUCCESSFUL" || paid.Account != request.Account)
                failure = "RESOURCE_NOT_FOUND";
            else if (paid.Refunded + request.Amount > paid.Amount) failure = "REFUND_AMOUNT_EXCEEDS_ORIGINAL";
        }
        if (failure == null && wallets.GetValueOrDefault(from) < request.Amount) failure = "NOT_ENOUGH_FUNDS";
        if (failure == null)
        {
            wallets[from] -= request.Amount;
            wallets[to] += request.Amount;
            if (paid != null) paid.Refunded += request.Amount;
            request.FinancialTransactionId = Random.Shared.NextInt64(1_000_000_000, 9_999_999_999).ToString();
        }
        request.Status = failure == null ? "SUCCESSFUL" : "FAILED";
        request.Reason = failure;
        Console.WriteLine($"{request.Kind} {request.Reference} {request.Amount} {from} -> {to}: {request.Status} {failure}");
    }
    if (!string.IsNullOrWhiteSpace(request.CallbackUrl))
    {
        try
        {
            callbacks.PostAsync(request.CallbackUrl, new StringContent(request.State().ToJsonString(), Encoding.UTF8, "application/json")).Wait();
        }
        catch (Exception e)
        {
            Console.Error.WriteLine($"call-back of {request.Reference} to {request.CallbackUrl} failed: {e.Message}");
        }
    }
}

static IResult Error(int status, string code, string message) =>
    Results.Json(new { code, message }, (JsonSerializerOptions)null, null, status);

class MomoRequest(string kind, string reference, string account, decimal amount, JsonObject body, string party, string callbackUrl)
{
    public string Kind { get; } = kind;
    public string Reference { get; } = reference;
    public string Account { get; } = account;
    public decimal Amount { get; } = amount;
    public JsonObject Body { get; } = body;
    public string Party { get; } = party;
    public string CallbackUrl { get; } = callbackUrl;
    public string Status { get; set; } = "PENDING";
    public string Reason { get; set; }
    public string FinancialTransactionId { get; set; }
    public decimal Refunded { get; set; }

    // The request as sent, with its state (and, once FAILED, the reason as an error code and message).
    public JsonObject State()
    {
        var state = Body.DeepClone().AsObject();
        state["status"] = Status;
        state["financialTransactionId"] = FinancialTransactionId;
        if (Reason != null)
        {
            state["reason"] = Reason;
            state["code"] = Reason;
            state["message"] = Reason switch
            {
                "PAYER_NOT_FOUND" => "The payer's wallet does not exist",
                "PAYEE_NOT_FOUND" => "The payee's wallet does not exist",
                "NOT_ENOUGH_FUNDS" => "The wallet's balance is lower than the amount",
                "RESOURCE_NOT_FOUND" => "The request to pay to refund was not found or not paid",
                _ => "The refund exceeds the amount paid"
            };
        }
        return state;
    }
}
