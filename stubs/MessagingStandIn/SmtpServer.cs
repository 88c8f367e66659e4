// Stand-in for the mail server (not the product): takes SMTP sessions (HELO/EHLO, MAIL, RCPT, DATA, RSET, NOOP,
// QUIT) and writes each message as received to <folder>/<time>-<n>.eml; List reads them back decoded.
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;

namespace MessagingStandIn;

public class SmtpServer(int port, string folder)
{
    private int count;

    public async Task RunAsync()
    {
        var listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        while (true)
        {
            var client = await listener.AcceptTcpClientAsync();
            _ = Task.Run(async () =>
            {
                try { await SessionAsync(client); }
                catch (Exception e) { Console.Error.WriteLine($"SMTP session ended: {e.Message}"); }
                finally { client.Dispose(); }
            });
        }
    }

    private async Task SessionAsync(TcpClient client)
    {
        using var stream = client.GetStream();
        var reader = new StreamReader(stream, Encoding.UTF8);
        var writer = new StreamWriter(stream, new UTF8Encoding(false)) { NewLine = "\r\n", AutoFlush = true };
        await writer.WriteLineAsync("220 127.0.0.1 SMTP stand-in");
        string from = null;
        var to = new List<string>();
        string line;
        while ((line = await reader.ReadLineAsync()) != null)
        {
            var command = line.Length >= 4 ? line.Substring(0, 4).ToUpperInvariant() : line.ToUpperInvariant();
            switch (command)
            {
                case "HELO":
                case "EHLO":
                    // EHLO gets a single 250 line that lists no extensions, so a client that asks
                    // for STARTTLS, AUTH or SIZE has nothing to negotiate.
                    await writer.WriteLineAsync("250 127.0.0.1");
                    break;
                case "MAIL":
                    from = Address(line);
                    to.Clear();
                    await writer.WriteLineAsync("250 OK");
                    break;
                case "RCPT":
                    if (from == null) { await writer.WriteLineAsync("503 MAIL first"); break; }
                    to.Add(Address(line));
                    await writer.WriteLineAsync("250 OK");
                    break;
                case "DATA":
                    if (to.Count == 0) { await writer.WriteLineAsync("503 RCPT first"); break; }
                    await writer.WriteLineAsync("354 End data with <CR><LF>.<CR><LF>");
                    var data = new StringBuilder();
                    while ((line = await reader.ReadLineAsync()) != null && line != ".")
                    {
                        data.Append(line.StartsWith(".") ? line.Substring(1) : line).Append("\r\n");
                    }
                    var file = Path.Combine(folder, $"{DateTime.Now:yyyyMMddHHmmssfff}-{Interlocked.Increment(ref count)}.eml");
                    // The envelope sender and recipients are written as two X-Envelope headers
                    // ahead of the message's own headers, which is where List reads them back.
                    await File.WriteAllTextAsync(file, $"X-Envelope-From: {from}\r\nX-Envelope-To: {string.Join(", ", to)}\r\n{data}");
                    Console.WriteLine($"{DateTime.Now:s} mail from {from} to {string.Join(", ", to)}: {file}");
                    from = null;
                    await writer.WriteLineAsync("250 OK queued");
                    break;
                case "RSET":
                    from = null;
                    to.Clear();
                    await writer.WriteLineAsync("250 OK");
                    break;
                case "NOOP":
                    await writer.WriteLineAsync("250 OK");
                    break;
                case "QUIT":
                    await writer.WriteLineAsync("221 Bye");
                    return;
                default:
                    // AUTH, STARTTLS, VRFY and every other unlisted command get 502 here, so a
                    // session is never authenticated or encrypted.
                    await writer.WriteLineAsync("502 Command not implemented");
                    break;
            }
        }
    }

    private static string Address(string line) => Regex.Match(line, "<([^>]*)>").Groups[1].Value;

    /// <summary>The messages written, oldest first: envelope, subject and body decoded from their transfer encoding.</summary>
    public static List<object> List(string folder)
    {
        var mails = new List<object>();
        foreach (var file in Directory.GetFiles(folder, "*.eml").OrderBy(f => File.GetLastWriteTimeUtc(f)).ThenBy(f => f))
        {
            var text = File.ReadAllText(file);
            var split = text.IndexOf("\r\n\r\n", StringComparison.Ordinal);
            var head = split < 0 ? text : text.Substring(0, split);
            var body = split < 0 ? "" : text.Substring(split + 4);
            var headers = Regex.Matches(Regex.Replace(head, "\r\n[ \t]+", " "), "^([^:\r\n]+):[ ]?(.*)$", RegexOptions.Multiline)
                .GroupBy(m => m.Groups[1].Value.ToLowerInvariant()).ToDictionary(g => g.Key, g => g.First().Groups[2].Value.TrimEnd('\r'));
            string Header(string name) => headers.TryGetValue(name, out var value) ? value : null;
            var encoding = (Header("content-transfer-encoding") ?? "").ToLowerInvariant();
            if (encoding == "base64")
                body = Encoding.UTF8.GetString(Convert.FromBase64String(Regex.Replace(body, @"\s", "")));
            else if (encoding == "quoted-printable")
                body = QuotedPrintable(body);
            mails.Add(new
            {
                File = Path.GetFileName(file), From = Header("x-envelope-from"), To = Header("x-envelope-to"),
                Subject = EncodedWords(Header("subject")), Body = body.TrimEnd()
            });
        }
        return mails;
    }

    private static string QuotedPrintable(string text)
    {
        var bytes = new List<byte>();
        var raw = Encoding.UTF8.GetBytes(Regex.Replace(text, "=\r\n", ""));
        for (int i = 0; i < raw.Length; i++)
        {
            if (raw[i] == '=' && i + 2 < raw.Length && Uri.IsHexDigit((char)raw[i + 1]) && Uri.IsHexDigit((char)raw[i + 2]))
            {
                bytes.Add(Convert.ToByte(Encoding.ASCII.GetString(raw, i + 1, 2), 16));
                i += 2;
            }
            else
            {
                bytes.Add(raw[i]);
            }
        }
        return Encoding.UTF8.GetString(bytes.ToArray());
    }

    private static string EncodedWords(string text) => text == null ? null : Regex.Replace(text, @"=\?([^?]+)\?([BbQq])\?([^?]*)\?=\s*", m =>
        m.Groups[2].Value.ToUpperInvariant() == "B"
            ? Encoding.GetEncoding(m.Groups[1].Value).GetString(Convert.FromBase64String(m.Groups[3].Value))
            : QuotedPrintable(m.Groups[3].Value.Replace('_', ' ')));
}
