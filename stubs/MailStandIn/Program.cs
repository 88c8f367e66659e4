// Stand-in for an SMTP server (not the product): takes the messages that the Cube's SendEmail sends and writes each one
// to a file <time>-<n>.eml of its mail folder, its envelope (sender, recipients) on top; a recipient that is not an
// e-mail address is refused (550).
// Usage: MailStandIn <port> <mail folder>
using System.Net;
using System.Net.Mail;
using System.Net.Sockets;
using System.Text;

var port = args.Length > 0 ? int.Parse(args[0]) : 8602;
var folder = args.Length > 1 ? args[1] : "mail";
Directory.CreateDirectory(folder);
var count = 0;
var listener = new TcpListener(IPAddress.Loopback, port);
listener.Start();
Console.WriteLine($"SMTP stand-in listening on 127.0.0.1:{port}, writing to {Path.GetFullPath(folder)}");
while (true)
{
    var client = await listener.AcceptTcpClientAsync();
    _ = Task.Run(async () =>
    {
        try { await Serve(client); }
        catch (Exception e) { Console.Error.WriteLine($"session ended: {e.Message}"); }
        finally { client.Dispose(); }
    });
}

async Task Serve(TcpClient client)
{
    using var stream = client.GetStream();
    var reader = new StreamReader(stream, Encoding.UTF8);
    var writer = new StreamWriter(stream, new UTF8Encoding(false)) { NewLine = "\r\n", AutoFlush = true };
    await writer.WriteLineAsync("220 127.0.0.1 SMTP stand-in");
    string from = null;
    var to = new List<string>();
    while (await reader.ReadLineAsync() is { } line)
    {
        var verb = line.Split(' ', 2)[0].ToUpperInvariant();
        var argument = line.Contains(':') ? line[(line.IndexOf(':') + 1)..].Trim().Trim('<', '>') : "";
        switch (verb)
        {
            case "HELO": await writer.WriteLineAsync("250 127.0.0.1"); break;
            case "EHLO": await writer.WriteLineAsync("250-127.0.0.1\r\n250 8BITMIME"); break;
            case "MAIL": from = argument; to.Clear(); await writer.WriteLineAsync("250 OK"); break;
            case "RCPT":
                if (MailAddress.TryCreate(argument, out _)) { to.Add(argument); await writer.WriteLineAsync("250 OK"); }
                else await writer.WriteLineAsync($"550 {argument} is not an e-mail address");
                break;
            case "DATA":
                if (from == null || to.Count == 0) { await writer.WriteLineAsync("503 Sender and recipients first"); break; }
                await writer.WriteLineAsync("354 End with <CRLF>.<CRLF>");
                var message = new StringBuilder($"X-Envelope-From: {from}\r\nX-Envelope-To: {string.Join(", ", to)}\r\n");
                while (await reader.ReadLineAsync() is { } data && data != ".")
                    message.Append(data.StartsWith("..") ? data[1..] : data).Append("\r\n");
                var file = Path.Combine(folder, $"{DateTime.Now:yyyyMMdd-HHmmss}-{Interlocked.Increment(ref count)}.eml");
                await File.WriteAllTextAsync(file, message.ToString());
                Console.WriteLine($"{from} -> {string.Join(", ", to)}: {file}");
                from = null;
                await writer.WriteLineAsync("250 OK stored");
                break;
            case "RSET": from = null; to.Clear(); await writer.WriteLineAsync("250 OK"); break;
            case "NOOP": await writer.WriteLineAsync("250 OK"); break;
            case "QUIT": await writer.WriteLineAsync("221 Bye"); return;
            default: await writer.WriteLineAsync("502 Command not implemented"); break;
        }
    }
}
