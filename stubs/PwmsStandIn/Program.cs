// Stand-in for the PWMS wallet service (not the product): the services that SOLRANEX.HostsCommunicatorEngine.PWMSCommunicator
// posts to (POST /{PWMSCommunicatorActions name}), worked out from the Cube's PWMS messages (TerminalFeesInqReq,
// StartMerchantTransferReq, ConfirmMerchantTransferReq, ...). Wallets (PIN, balance) come from wallets.json and live in
// memory: GetFees prices a payment (FeePercent, at least MinimumFee), StartMerchantTransferWSDLMobileXchange checks the
// wallet, PIN and balance and sends the wallet holder an OTP (kept as a message to his number, GET /Messages/{mobile}),
// OTPConfirm moves the amount and fees to the merchant when the OTP is right (three wrong ones cancel the transfer).
// The bank schemes and the Cube's maintenance and settlement modes are kept as they are told.
// Usage: PwmsStandIn <port> [wallets.json]
using System.Collections.Concurrent;
using System.Globalization;
using System.Text.Json.Nodes;

var port = args.Length > 0 ? int.Parse(args[0]) : 8801;
var config = JsonNode.Parse(File.ReadAllText(args.Length > 1 ? args[1] : Path.Combine(AppContext.BaseDirectory, "wallets.json")));
decimal feePercent = (decimal)config["FeePercent"], minimumFee = (decimal)config["MinimumFee"];
var wallets = config["Wallets"].AsObject().ToDictionary(w => w.Key, w => new Wallet((string)w.Value["Pin"], (decimal)w.Value["Balance"]));
var merchants = new ConcurrentDictionary<string, decimal>();
var transfers = new ConcurrentDictionary<long, Transfer>();
var messages = new ConcurrentDictionary<string, List<string>>();
var schemes = new ConcurrentDictionary<string, JsonObject>();
var modes = new JsonObject();
long lastTxnId = 0;
var books = new object();

Environment.SetEnvironmentVariable("DOTNET_hostBuilder__reloadConfigOnChange", "false"); // no file watcher (inotify)
var builder = WebApplication.CreateSlimBuilder();
builder.WebHost.UseUrls($"http://127.0.0.1:{port}");
builder.Logging.ClearProviders();
var app = builder.Build();

app.MapPost("/GetFees", (JsonObject request) =>
{
    var refused = CheckWallet((string)request["MobileNumber"], (string)request["PIN"]);
    if (refused != null) return refused;
    decimal amount = Amount(request, "Amount"), fees = Fees(amount);
    return Results.Json(new
    {
        Success = true, Message = "", HasExchangeRate = false, Amount = amount, ConvertedAmount = amount, ExchangeFeesAmount = 0m,
        ExRateEquation = "", FeesAmount = fees, FormatedAmount = amount.ToString("N2", CultureInfo.InvariantCulture),
        FormatedConvertedAmount = amount.ToString("N2", CultureInfo.InvariantCulture),
        TotalAmount = (amount + fees).ToString("N2", CultureInfo.InvariantCulture), TotalFeesAmount = fees.ToString("N2", CultureInfo.InvariantCulture)
    });
});

app.MapPost("/StartMerchantTransferWSDLMobileXchange", (JsonObject request) =>
{
    string from = (string)request["From"];
    var refused = CheckWallet(from, (string)request["PIN"]);
    if (refused != null) return refused;
    decimal amount = Amount(request, "Amount"), fees = Amount(request, "FeesAmount");
    if (amount <= 0 || string.IsNullOrWhiteSpace((string)request["MID"])) return Answer(false, "Invalid amount or merchant");
    if (wallets[from].Balance < amount + fees) return Answer(false, "The wallet's balance is lower than the amount and fees");
    var transfer = new Transfer(Interlocked.Increment(ref lastTxnId), from, (string)request["MID"], amount, fees, Random.Shared.Next(100000, 999999).ToString());
    transfers[transfer.TxnId] = transfer;
    messages.GetOrAdd(from, _ => new List<string>()).Add($"Your code to pay {amount:N2} (fees {fees:N2}) to merchant {transfer.Mid} is {transfer.Otp}");
    Console.WriteLine($"transfer {transfer.TxnId} of {amount} from {from} to {transfer.Mid}: OTP sent");
    return Results.Json(new { Success = true, Message = "A verification code was sent to the wallet's mobile number", transfer.TxnId });
});

app.MapPost("/OTPConfirm", (JsonObject request) =>
{
    lock (books)
    {
        if (!transfers.TryGetValue((long?)request["TxnId"] ?? 0, out var transfer) || transfer.State != "Started"
            || transfer.From != (string)request["From"] || transfer.Mid != (string)request["MID"])
            return Answer(false, "Transfer not found");
        if (transfer.Otp != (string)request["VerificationCode"])
        {
            transfer.WrongCodes++;
            if (transfer.WrongCodes >= 3) transfer.State = "Cancelled";
            Console.WriteLine($"transfer {transfer.TxnId}: wrong OTP ({transfer.WrongCodes})");
            return Answer(false, transfer.State == "Cancelled" ? "Invalid verification code: the transfer is cancelled" : "Invalid verification code");
        }
        if (wallets[transfer.From].Balance < transfer.Amount + transfer.Fees) return Answer(false, "The wallet's balance is lower than the amount and fees");
        wallets[transfer.From].Balance -= transfer.Amount + transfer.Fees;
        merchants.AddOrUpdate(transfer.Mid, transfer.Amount, (_, balance) => balance + transfer.Amount);
        transfer.State = "Done";
        Console.WriteLine($"transfer {transfer.TxnId}: done, wallet {transfer.From} balance {wallets[transfer.From].Balance}");
        return Results.Json(new { Success = true, Message = "Transfer done", transfer.TxnId, TxnDate = DateTime.Now.ToString("yyyyMMddHHmmss") });
    }
});

app.MapGet("/Messages/{mobile}", (string mobile) => Results.Json(messages.TryGetValue(mobile, out var sent) ? sent : new List<string>()));
app.MapPost("/SaveTahweelScheme", (JsonObject request) => { schemes[(string)request["CubeBankId"]] = request; return Answer(true, ""); });
app.MapPost("/TahweelSchemeDelete", (JsonObject request) => Answer(schemes.TryRemove((string)request["CubeBankId"], out _), ""));
app.MapPost("/UpdateMaintenanceMode", (JsonObject request) =>
{
    foreach (var mode in new[] { "IsMaintenanceMode", "IsSettlementMode" })
        if (request[mode] != null) modes[mode] = (bool)request[mode];
    return Answer(true, "");
});
Console.WriteLine($"PWMS stand-in listening on 127.0.0.1:{port}");
app.Run();

IResult CheckWallet(string mobile, string pin) =>
    mobile == null || !wallets.TryGetValue(mobile, out var wallet) ? Answer(false, "Wallet not found")
    : wallet.Pin != pin ? Answer(false, "Invalid PIN") : null;

decimal Fees(decimal amount) => Math.Round(Math.Max(minimumFee, amount * feePercent / 100), 2);

static decimal Amount(JsonObject request, string name) => request[name] == null ? 0 : (decimal)request[name];

static IResult Answer(bool success, string message) => Results.Json(new { Success = success, Message = message });

class Wallet(string pin, decimal balance)
{
    public string Pin { get; } = pin;
    public decimal Balance { get; set; } = balance;
}

class Transfer(long txnId, string from, string mid, decimal amount, decimal fees, string otp)
{
    public long TxnId { get; } = txnId;
    public string From { get; } = from;
    public string Mid { get; } = mid;
    public decimal Amount { get; } = amount;
    public decimal Fees { get; } = fees;
    public string Otp { get; } = otp;
    public string State { get; set; } = "Started";
    public int WrongCodes { get; set; }
}
