// Stand-in for the RENMETEC touch points host (not the product): the loyalty points of the cards in its cards file
// (lines "PAN EXPIRY POINTS"; 100 points are worth 1.00 of the payment's currency). The card number arrives encrypted as
// the Cube's encryption library (stubs/TouchPointsEncryption) does it: cardNumber the hex of AES/GCM("PAN;EXPIRY") under
// the SHA-256 of the store's id (subMerchantId), expiryDate the hex of its IV. Calls (POST /touchpoints/{call}, answered
// as {"response": {...}}): balance (redeemedTouchPoints: the points, balance: their worth), paymentinitiation (sends the
// holder a one-time code, listed by GET /touchpoints/otps; approvalCode: the code's reference), redemption (with the code:
// takes the points worth transactionAmount), reversal (gives back the points of originalTransactionNumber).
using System.Collections.Concurrent;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;

namespace PayHostsStandIn;

public sealed class TouchPoints
{
    sealed class Initiation
    {
        public string Pan, Otp, Reference;
        public bool Used;
    }

    const int PointsPerUnit = 100;
    readonly ConcurrentDictionary<string, long> points = new();
    readonly ConcurrentDictionary<string, string> expiries = new();
    readonly ConcurrentDictionary<string, Initiation> initiations = new();
    readonly ConcurrentDictionary<string, (string Pan, long Points)> redemptions = new();
    readonly object sync = new();

    public TouchPoints(string cardsFile)
    {
        if (cardsFile == null || !File.Exists(cardsFile)) return;
        foreach (var line in File.ReadAllLines(cardsFile))
        {
            var parts = line.Split('#')[0].Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length != 3) continue;
            expiries[parts[0]] = parts[1];
            points[parts[0]] = long.Parse(parts[2]);
        }
    }

    public JsonNode Handle(string call, JsonNode request)
    {
        string requestId = (string)request["requestId"];
        string pan = Decrypt((string)request["cardNumber"], (string)request["expiryDate"], (string)request["subMerchantId"]);
        if (pan == null)
            return Error(requestId, "14", "The card has no touch points");
        lock (sync)
        {
            switch (call)
            {
                case "balance":
                    return Answer(requestId, null, points[pan], 0);
                case "paymentinitiation":
                    var initiation = new Initiation
                    {
                        Pan = pan, Otp = RandomNumberGenerator.GetInt32(0, 1000000).ToString("D6"),
                        Reference = "OTP" + RandomNumberGenerator.GetInt32(0, 100000000).ToString("D8"),
                    };
                    initiations[requestId] = initiation;
                    Console.WriteLine($"one-time code {initiation.Otp} sent to the holder of card {pan[..6]}******{pan[^4..]}");
                    return Answer(requestId, initiation.Reference, points[pan], 0);
                case "redemption":
                    if (!initiations.TryGetValue(requestId ?? "", out var started) || started.Pan != pan || started.Used
                        || started.Reference != (string)request["otpReferenceNbr"])
                        return Error(requestId, "25", "The redemption was not initiated");
                    if ((string)request["otp"] != started.Otp)
                        return Error(requestId, "55", "Wrong one-time code");
                    long needed = (long)Math.Ceiling(decimal.Parse((string)request["transactionAmount"], CultureInfo.InvariantCulture) * PointsPerUnit);
                    if (needed <= 0 || needed > points[pan])
                        return Error(requestId, "51", "Not enough touch points");
                    started.Used = true;
                    points[pan] -= needed;
                    redemptions[requestId] = (pan, needed);
                    return Answer(requestId, "TP" + RandomNumberGenerator.GetInt32(0, 1000000).ToString("D6"), points[pan], needed);
                case "reversal":
                    if (!redemptions.TryRemove((string)request["originalTransactionNumber"] ?? "", out var redeemed) || redeemed.Pan != pan)
                        return Error(requestId, "25", "The redemption was not found");
                    points[pan] += redeemed.Points;
                    return Answer(requestId, "TP" + RandomNumberGenerator.GetInt32(0, 1000000).ToString("D6"), points[pan], redeemed.Points);
                default:
                    throw new InvalidOperationException("call " + call + " is not served");
            }
        }
    }

    public JsonNode Otps()
    {
        lock (sync)
            return new JsonArray(initiations.Select(i => (JsonNode)new JsonObject
            {
                ["requestId"] = i.Key, ["card"] = i.Value.Pan[..6] + "******" + i.Value.Pan[^4..], ["otp"] = i.Value.Otp,
                ["reference"] = i.Value.Reference, ["used"] = i.Value.Used,
            }).ToArray());
    }

    /// <summary>The card number of a known card, when it decrypts under the store's key with the card's own expiry.</summary>
    string Decrypt(string cipherHex, string ivHex, string store)
    {
        try
        {
            byte[] data = Convert.FromHexString(cipherHex ?? ""), iv = Convert.FromHexString(ivHex ?? "");
            byte[] plain = new byte[data.Length - 16];
            using var aes = new AesGcm(SHA256.HashData(Encoding.UTF8.GetBytes(store ?? "")), 16);
            aes.Decrypt(iv, data[..^16], data[^16..], plain);
            var parts = Encoding.UTF8.GetString(plain).Split(';');
            return parts.Length == 2 && expiries.TryGetValue(parts[0], out var expiry) && expiry == parts[1] ? parts[0] : null;
        }
        catch (Exception e) when (e is FormatException or CryptographicException or ArgumentException)
        {
            return null;
        }
    }

    static JsonNode Answer(string requestId, string approvalCode, long left, long redeemed) => new JsonObject
    {
        ["response"] = new JsonObject
        {
            ["requestId"] = requestId, ["approvalCode"] = approvalCode,
            ["redeemedTouchPoints"] = (redeemed > 0 ? redeemed : left).ToString(CultureInfo.InvariantCulture),
            ["balance"] = (left / (decimal)PointsPerUnit).ToString("0.00", CultureInfo.InvariantCulture),
        },
    };

    static JsonNode Error(string requestId, string code, string description) => new JsonObject
    {
        ["response"] = new JsonObject { ["requestId"] = requestId, ["errorCode"] = code, ["errorDesc"] = description },
    };
}
