// Stand-in for the outside SMS gateways and the mail server (not the product): one HTTP port answers each SMS
// gateway the Cube's SMS managers call, in that gateway's own success and error shapes, and one SMTP port takes
// the Cube's e-mails and writes each to a file. A receiver that is not a phone number (8 to 15 digits, an optional
// leading +) fails. GET /messages lists the SMS received, GET /mails the e-mails written.
// Usage: MessagingStandIn <http port> <smtp port> <mail folder>
using System.Collections.Concurrent;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Web;
using System.Xml.Linq;
using MessagingStandIn;

var httpPort = args.Length > 0 ? int.Parse(args[0]) : 8700;
var smtpPort = args.Length > 1 ? int.Parse(args[1]) : 8725;
var mailFolder = args.Length > 2 ? args[2] : "/tmp/solranex-run/mail";
Directory.CreateDirectory(mailFolder);
_ = new SmtpServer(smtpPort, mailFolder).RunAsync();

var received = new ConcurrentQueue<object>();
var tokens = new ConcurrentDictionary<string, bool>();
var listener = new HttpListener();
listener.Prefixes.Add($"http://127.0.0.1:{httpPort}/");
listener.Start();
Console.WriteLine($"SMS gateway stand-in on 127.0.0.1:{httpPort}, SMTP stand-in on 127.0.0.1:{smtpPort} writing to {mailFolder}");
while (true)
{
    var context = await listener.GetContextAsync();
    _ = Task.Run(() =>
    {
        try { Serve(context); }
        catch (Exception e) { Console.Error.WriteLine(e); Answer(context, 500, "text/plain", e.Message); }
    });
}

void Serve(HttpListenerContext context)
{
    var request = context.Request;
    var path = request.Url.AbsolutePath.TrimEnd('/');
    var body = new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd();
    var query = request.QueryString;
    if (request.HttpMethod == "GET" && path == "/messages")
    {
        Json(context, 200, JsonSerializer.Serialize(received.ToArray()));
    }
    else if (request.HttpMethod == "GET" && path == "/mails")
    {
        Json(context, 200, JsonSerializer.Serialize(SmtpServer.List(mailFolder)));
    }
    else if (path == "/vodafone")
    {
        Vodafone(context, body);
    }
    else if (path == "/ivas")
    {
        var sms = JsonNode.Parse(body);
        string to = (string)sms["msisdn"], user = (string)sms["username"];
        int code = string.IsNullOrEmpty(user) || string.IsNullOrEmpty((string)sms["password"]) ? 1 : IsPhone(to) ? 5 : 3;
        Keep("Ivas", to, user, (string)sms["message"], code == 5);
        Json(context, 200, new JsonObject { ["code"] = code, ["message"] = code == 5 ? "Message sent" : code == 1 ? "Invalid credentials" : "Invalid msisdn" }.ToJsonString());
    }
    else if (path == "/smart")
    {
        var to = query["to"];
        var ok = Keep("SmartSMSGateway", to, query["sender"], query["message"], IsPhone(to) && !string.IsNullOrEmpty(query["username"]));
        var answer = new JsonObject { ["data"] = new JsonObject { ["status"] = ok ? "SUCCESS" : "FAILED", ["id"] = ok ? Guid.NewGuid().ToString("N") : null } };
        if (!ok) answer["errors"] = new JsonArray(new JsonObject { ["title"] = "Invalid recipient", ["detail"] = $"'{to}' is not a valid number" });
        Json(context, 200, answer.ToJsonString());
    }
    else if (Regex.Match(path, "^/2010-04-01/Accounts/([^/]+)/Messages.json$") is { Success: true } twilio)
    {
        Twilio(context, twilio.Groups[1].Value, HttpUtility.ParseQueryString(body));
    }
    else if (path == "/banknotification")
    {
        // The bank's notification service: a SendBankNotificationReq, whose data fields the bank words into its SMS.
        var sms = JsonNode.Parse(body)["Body"].AsObject();
        string to = (string)sms["SrcAccount"];
        var data = string.Join(" ", sms.Where(p => p.Key.StartsWith("Data") || p.Key.StartsWith("Amount")).Select(p => $"{p.Key}={p.Value}"));
        var ok = Keep("BankNotification", to, (string)sms["Data1"], data, IsPhone(to) && !string.IsNullOrEmpty((string)sms["AccessKey"]));
        Json(context, 200, new JsonObject { ["Response"] = new JsonObject { ["ResponseCode"] = ok ? "0" : "1", ["ResponseMessage"] = ok ? "Sent" : "Invalid mobile number" } }.ToJsonString());
    }
    else if (path.StartsWith("/momo"))
    {
        MoMo(context, path.Substring("/momo".Length), body);
    }
    else
    {
        Answer(context, 404, "text/plain", "Unknown path " + path);
    }
}

// Vodafone Web2SMS: an XML SubmitSMSRequest signed with a 64-hex HMAC; answers a SubmitSMSResponse.
void Vodafone(HttpListenerContext context, string body)
{
    var sms = XDocument.Parse(body).Root;
    string Value(string name) => sms.Descendants().FirstOrDefault(e => e.Name.LocalName == name)?.Value;
    string to = Value("ReceiverMSISDN"), result, status;
    // Only the form of SecureHash is checked here (64 uppercase hex digits). Its value is not
    // compared with an HMAC made from the account's secret key, as the real Web2SMS service does.
    if (string.IsNullOrEmpty(Value("AccountId")) || string.IsNullOrEmpty(Value("Password")) || !Regex.IsMatch(Value("SecureHash") ?? "", "^[0-9A-F]{64}$"))
    {
        (result, status) = ("INVALID_REQUEST", "AUTHENTICATION_FAILED");
    }
    else
    {
        (result, status) = IsPhone(to) ? ("SUCCESS", "SUCCESS") : ("FAILED", "INVALID_RECEIVER");
    }
    Keep("Vodafone", to, Value("SenderName"), Value("SMSText"), result == "SUCCESS");
    Answer(context, 200, "application/xml", $"<?xml version=\"1.0\" encoding=\"UTF-8\"?><SubmitSMSResponse xmlns=\"http://www.edafa.com/web2sms/sms/model/\"><ResultStatus>{result}</ResultStatus><Description>{status}</Description><SMSStatus>{status}</SMSStatus></SubmitSMSResponse>");
}

// Twilio's Messages resource: form fields To, From, Body with the account's basic authentication.
void Twilio(HttpListenerContext context, string accountSid, System.Collections.Specialized.NameValueCollection form)
{
    var auth = context.Request.Headers["Authorization"] ?? "";
    // Only the user part of the Basic credentials is compared with the account SID in the path.
    // The password, which Twilio checks as the account's auth token, is ignored here.
    var user = auth.StartsWith("Basic ") ? Encoding.UTF8.GetString(Convert.FromBase64String(auth.Substring(6))).Split(':')[0] : null;
    string to = form["To"];
    if (user != accountSid)
    {
        Json(context, 401, TwilioError(20003, "Authenticate", 401));
    }
    else if (!Keep("Twilio", to, form["From"], form["Body"], IsPhone(to)))
    {
        Json(context, 400, TwilioError(21211, $"The 'To' number {to} is not a valid phone number.", 400));
    }
    else
    {
        var sid = "SM" + Guid.NewGuid().ToString("N");
        // num_segments is always 1 here, whatever the length of Body, whereas Twilio counts the
        // segments the body needs. From is also not checked against the account's numbers, as
        // Twilio checks it.
        Json(context, 201, new JsonObject
        {
            ["sid"] = sid, ["account_sid"] = accountSid, ["to"] = to, ["from"] = form["From"], ["body"] = form["Body"],
            ["status"] = "queued", ["num_segments"] = "1", ["direction"] = "outbound-api", ["api_version"] = "2010-04-01",
            ["date_created"] = DateTime.UtcNow.ToString("r"), ["error_code"] = null, ["error_message"] = null,
            ["uri"] = $"/2010-04-01/Accounts/{accountSid}/Messages/{sid}.json"
        }.ToJsonString());
    }
}

string TwilioError(int code, string message, int status) => new JsonObject
{
    ["code"] = code, ["message"] = message, ["more_info"] = $"https://www.twilio.com/docs/errors/{code}", ["status"] = status
}.ToJsonString();

// The MTN notification API: version 1 (x-api-key, or the gateway's api?action=sendmessage), and versions 2 and 3
// (an OAuth client-credentials token, then outbound SMS).
void MoMo(HttpListenerContext context, string path, string body)
{
    var request = context.Request;
    if (path == "/v1/oauth/access_token/accesstoken")
    {
        var form = HttpUtility.ParseQueryString(body);
        // Any non-empty client_id and client_secret get a token here, whereas a real OAuth token
        // endpoint checks them against the registered client.
        if (string.IsNullOrEmpty(form["client_id"]) || string.IsNullOrEmpty(form["client_secret"]))
        {
            Json(context, 401, "{\"error\":\"invalid_client\"}");
            return;
        }
        var token = Guid.NewGuid().ToString("N");
        // Tokens are kept for the life of the process and never expire here, even though the
        // answer says they last 3599 seconds.
        tokens[token] = true;
        Json(context, 200, new JsonObject { ["access_token"] = token, ["token_type"] = "Bearer", ["expires_in"] = "3599" }.ToJsonString());
    }
    else if (path == "/v2/messages/sms/outbound" || path == "/v3/messages/sms/outbound")
    {
        var auth = request.Headers["Authorization"] ?? "";
        if (!auth.StartsWith("Bearer ") || !tokens.ContainsKey(auth.Substring(7)))
        {
            Json(context, 401, "{\"statusCode\":\"4010\",\"statusMessage\":\"Invalid access token\"}");
            return;
        }
        var sms = JsonNode.Parse(body);
        var to = (string)sms["receiverAddress"]?[0];
        var ok = Keep("MoMo " + path.Substring(1, 2), to, (string)sms["senderAddress"], (string)sms["message"], IsPhone(to));
        Json(context, ok ? 201 : 400, new JsonObject
        {
            ["statusCode"] = ok ? "0000" : "4000", ["statusMessage"] = ok ? "Created" : "Invalid receiver address",
            ["transactionId"] = Guid.NewGuid().ToString(),
            ["data"] = new JsonObject { ["requestId"] = Guid.NewGuid().ToString(), ["clientCorrelator"] = (string)sms["clientCorrelator"] }
        }.ToJsonString());
    }
    else
    {
        string to, from, text;
        if (path == "/api")
        {
            var query = request.QueryString;
            (to, from, text) = (query["recipient"], query["username"], query["messagedata"]);
        }
        else
        {
            var sms = JsonNode.Parse(body);
            (to, from, text) = ((string)sms["to"], (string)sms["from"], (string)sms["body"]);
        }
        var ok = Keep("MoMo v1", to, from, text, IsPhone(to));
        Json(context, ok || path == "/api" ? 200 : 400, new JsonObject
        {
            ["statusCode"] = ok ? "0000" : "4000", ["statusDescription"] = ok ? "Success" : "Invalid recipient",
            ["messages"] = new JsonObject { ["to"] = to, ["deliveryStatus"] = ok ? "DeliveredToNetwork" : "DeliveryImpossible", ["messageId"] = Guid.NewGuid().ToString() }
        }.ToJsonString());
    }
}

static bool IsPhone(string number) => number != null && Regex.IsMatch(number, @"^\+?[0-9]{8,15}$");

bool Keep(string gateway, string to, string from, string text, bool accepted)
{
    var status = accepted ? "Accepted" : "Failed";
    received.Enqueue(new { Id = received.Count + 1, Time = DateTime.Now, Gateway = gateway, To = to, From = from, Text = text, Status = status });
    Console.WriteLine($"{DateTime.Now:s} SMS {gateway} to {to}: {status}: {text}");
    return accepted;
}

static void Json(HttpListenerContext context, int status, string json) => Answer(context, status, "application/json", json);

static void Answer(HttpListenerContext context, int status, string contentType, string text)
{
    var bytes = Encoding.UTF8.GetBytes(text);
    context.Response.StatusCode = status;
    context.Response.ContentType = contentType + "; charset=utf-8";
    context.Response.OutputStream.Write(bytes);
    context.Response.Close();
}
