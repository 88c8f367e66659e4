// Stand-in for the PWMS (Meeza Digital wallet) service (not the product): answers the Cube's wallet calls
// POST /{PWMSCommunicatorActions name} with JSON, keeping the wallets and transactions in memory. A wallet is any mobile
// number of 11 digits starting with 01 that was not unregistered; wallets.json gives some of them a PIN and a balance.
// A deposit credits the receiver's wallet; an advice applies to a deposit this service made, for at most its amount,
// once. GetFees prices a payment (FeePercent, at least MinimumFee), StartMerchantTransferWSDLMobileXchange checks the
// wallet, PIN and balance and sends the wallet holder an OTP (kept as a message to his number, GET /Messages/{mobile}),
// OTPConfirm moves the amount and fees to the merchant when the OTP is right (three wrong ones cancel the transfer).
// The bank schemes and the Cube's maintenance and settlement modes are kept as they are told. Every request must carry
// the Cube's channel (ChannelId, SecureHash). Usage: PWMSStandIn <port> <wallets.json>
using System.Net;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;

var port = args.Length > 0 ? int.Parse(args[0]) : 8400;
var config = JsonDocument.Parse(File.ReadAllText(args.Length > 1 ? args[1] : "wallets.json")).RootElement;
decimal feePercent = Number(config, "FeePercent"), minimumFee = Number(config, "MinimumFee");
var pins = new Dictionary<string, string>();
var balances = new Dictionary<string, decimal>();
foreach (var wallet in config.GetProperty("Wallets").EnumerateObject())
{
    pins[wallet.Name] = Text(wallet.Value, "Pin");
    balances[wallet.Name] = Number(wallet.Value, "Balance");
}
var unregistered = new HashSet<string>();
var deposits = new Dictionary<long, decimal>();
var advised = new HashSet<long>();
var merchants = new Dictionary<string, decimal>();
var transfers = new Dictionary<long, Transfer>();
var messages = new Dictionary<string, List<string>>();
var schemes = new Dictionary<string, JsonElement>();
var modes = new Dictionary<string, bool>();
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
        var path = context.Request.Url.AbsolutePath.Trim('/');
        if (context.Request.HttpMethod == "GET" && path.StartsWith("Messages/"))
            lock (gate) answer = messages.GetValueOrDefault(path["Messages/".Length..]) ?? new List<string>();
        else
        {
            using var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8);
            var request = JsonDocument.Parse(await reader.ReadToEndAsync()).RootElement;
            lock (gate) answer = Handle(path, request, ref status);
        }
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
    // The channel is only checked for a positive ChannelId and a non-empty SecureHash; the hash is
    // never computed or compared, so any value passes.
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
            // An advice only marks the deposit as advised: no balance changes, and an advice for
            // less than the deposit still uses up its one advice.
            if (!advised.Add(original)) return Fail("The transaction was already advised");
            return Ok();
        case "GetFees":
            return CheckWallet(Text(request, "MobileNumber"), Text(request, "PIN")) ?? Fees(Number(request, "Amount"));
        case "StartMerchantTransferWSDLMobileXchange":
            return StartTransfer(request);
        case "OTPConfirm":
            return ConfirmTransfer(request);
        case "SaveTahweelScheme":
            // Schemes are only stored, keyed by the raw CubeBankId text; no other action reads
            // them.
            schemes[Raw(request, "CubeBankId")] = request.Clone();
            return Ok();
        case "TahweelSchemeDelete":
            return schemes.Remove(Raw(request, "CubeBankId")) ? Ok() : Fail("Scheme not found");
        case "UpdateMaintenanceMode":
            // The modes are only recorded: no action consults them, so transfers go on in
            // maintenance or settlement mode.
            foreach (var mode in new[] { "IsMaintenanceMode", "IsSettlementMode" })
                if (request.TryGetProperty(mode, out var value) && value.ValueKind is JsonValueKind.True or JsonValueKind.False)
                    modes[mode] = value.GetBoolean();
            return Ok();
        default:
            status = 404;
            return Fail("Unknown service " + action);
    }
}

object Fees(decimal amount)
{
    var fees = Math.Round(Math.Max(minimumFee, amount * feePercent / 100), 2);
    return new
    {
        Success = true, Message = "", HasExchangeRate = false, Amount = amount, ConvertedAmount = amount, ExchangeFeesAmount = 0m,
        ExRateEquation = "", FeesAmount = fees, FormatedAmount = Money(amount), FormatedConvertedAmount = Money(amount),
        TotalAmount = Money(amount + fees), TotalFeesAmount = Money(fees)
    };
}

object StartTransfer(JsonElement request)
{
    var from = Text(request, "From");
    var refused = CheckWallet(from, Text(request, "PIN"));
    if (refused != null) return refused;
    decimal amount = Number(request, "Amount"), fees = Number(request, "FeesAmount");
    var mid = Text(request, "MID");
    if (amount <= 0 || string.IsNullOrWhiteSpace(mid)) return Fail("Invalid amount or merchant");
    // The FeesAmount posted is taken as given and not checked against what GetFees would price;
    // with FeePercent 1 and MinimumFee 5, a payment of 100 posted with fees of 0 is still accepted
    // if the balance covers 100.
    if (balances.GetValueOrDefault(from) < amount + fees) return Fail("The wallet's balance is lower than the amount and fees");
    var transfer = new Transfer(++lastTxnId, from, mid, amount, fees, Random.Shared.Next(100000, 999999).ToString());
    transfers[transfer.TxnId] = transfer;
    if (!messages.ContainsKey(from)) messages[from] = new List<string>();
    messages[from].Add($"Your code to pay {amount:N2} (fees {fees:N2}) to merchant {mid} is {transfer.Otp}");
    return new { Success = true, Message = "A verification code was sent to the wallet's mobile number", transfer.TxnId };
}

object ConfirmTransfer(JsonElement request)
{
    if (!transfers.TryGetValue((long)Number(request, "TxnId"), out var transfer) || transfer.State != "Started"
        || transfer.From != Text(request, "From") || transfer.Mid != Text(request, "MID"))
        return Fail("Transfer not found");
    if (transfer.Otp != Text(request, "VerificationCode"))
    {
        if (++transfer.WrongCodes >= 3) transfer.State = "Cancelled";
        return Fail(transfer.State == "Cancelled" ? "Invalid verification code: the transfer is cancelled" : "Invalid verification code");
    }
    if (balances.GetValueOrDefault(transfer.From) < transfer.Amount + transfer.Fees)
        return Fail("The wallet's balance is lower than the amount and fees");
    balances[transfer.From] -= transfer.Amount + transfer.Fees;
    merchants[transfer.Mid] = merchants.GetValueOrDefault(transfer.Mid) + transfer.Amount;
    transfer.State = "Done";
    return new { Success = true, Message = "Transfer done", transfer.TxnId, TxnDate = DateTime.Now.ToString("yyyyMMddHHmmss") };
}

bool IsWallet(string mobile) => mobile != null && Regex.IsMatch(mobile, "^01[0-9]{9}$") && !unregistered.Contains(mobile);

object CheckWallet(string mobile, string pin) =>
    !IsWallet(mobile) ? Fail("Wallet not found") : pins.GetValueOrDefault(mobile) != pin ? Fail("Invalid PIN") : null;

static string Money(decimal amount) => amount.ToString("N2", System.Globalization.CultureInfo.InvariantCulture);

static object Ok() => new { Success = true, Message = "Done" };

static object Fail(string message) => new { Success = false, Message = message };

static string Text(JsonElement e, string name) =>
    e.TryGetProperty(name, out var v) && v.ValueKind == JsonValueKind.String ? v.GetString() : null;

static string Raw(JsonElement e, string name) => e.TryGetProperty(name, out var v) ? v.ToString() : "";

static decimal Number(JsonElement e, string name) =>
    e.TryGetProperty(name, out var v) && v.ValueKind == JsonValueKind.Number ? v.GetDecimal() : 0;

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
