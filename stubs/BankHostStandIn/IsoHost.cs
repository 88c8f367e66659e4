// Stand-in for a bank's ISO 8583 host (not the product): reads each request frame in the layout of its message format
// (the product's ISO engine), runs it on the ledger and answers the response message (MTI + 0x10) in the same layout.
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Common.Constants;
using SOLRANEX.ISOEngine;
using SOLRANEX.TLVParser;

namespace BankHostStandIn;

public sealed class IsoHost(MessageFormat format, int port, Ledger ledger)
{
    static readonly Encoding Latin1 = Encoding.Latin1;

    /// <summary>Formats whose frames start with the length as 4 hex characters and a backslash.</summary>
    bool HexFrames => format is MessageFormat.SYRINEX or MessageFormat.NPS or MessageFormat.MADA or MessageFormat.SelreliaBankNew;

    /// <summary>EBS sends text fields (terminal, merchant, currency, references, codes) as the hex of their characters.</summary>
    bool HexText => format == MessageFormat.EBS;

    public async Task RunAsync()
    {
        var listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        while (true)
        {
            var client = await listener.AcceptTcpClientAsync();
            _ = Task.Run(() => Serve(client));
        }
    }

    void Serve(TcpClient client)
    {
        using (client)
        using (var stream = client.GetStream())
        {
            try
            {
                while (true)
                {
                    var frame = ReadFrame(stream, out var framing);
                    if (frame == null) return;
                    var answer = Answer(frame);
                    WriteFrame(stream, answer, framing);
                }
            }
            catch (Exception e) when (e is IOException or SocketException) { }
            catch (Exception e) { Console.Error.WriteLine($"{format}: {e}"); }
        }
    }

    /// <summary>One frame: after a hex length and backslash, a 4-digit or a 2-byte length (framing says which).</summary>
    byte[] ReadFrame(Stream s, out char framing)
    {
        framing = 'b';
        var head = ReadExactly(s, 2);
        if (head == null) return null;
        int length;
        if (HexFrames)
        {
            framing = 'h';
            var rest = ReadExactly(s, 3);
            length = int.Parse(Latin1.GetString(head) + Latin1.GetString(rest, 0, 2), NumberStyles.HexNumber);
        }
        else if (char.IsAsciiDigit((char)head[0]) && char.IsAsciiDigit((char)head[1]))
        {
            framing = 'd';
            length = int.Parse(Latin1.GetString(head) + Latin1.GetString(ReadExactly(s, 2)));
        }
        else
            length = head[0] << 8 | head[1];
        return ReadExactly(s, length);
    }

    static void WriteFrame(Stream s, byte[] payload, char framing)
    {
        byte[] prefix = framing switch
        {
            'h' => Latin1.GetBytes(payload.Length.ToString("X4") + "\\"),
            'd' => Latin1.GetBytes(payload.Length.ToString("D4")),
            _ => [(byte)(payload.Length >> 8), (byte)payload.Length],
        };
        s.Write(prefix);
        s.Write(payload);
        s.Flush();
    }

    static byte[] ReadExactly(Stream s, int count)
    {
        var buf = new byte[count];
        for (int read = 0, n; read < count; read += n)
            if ((n = s.Read(buf, read, count - read)) <= 0) return read == 0 ? null : throw new IOException("frame cut short");
        return buf;
    }

    public byte[] Answer(byte[] frame)
    {
        var request = MessageFactory.Instance.ParseMessage(frame, format);
        var response = MessageFactory.Instance.NewMessage(format, request.Type + 0x10);
        foreach (int f in new[] { 2, 3, 4, 7, 11, 12, 13, 22, 24, 25, 37, 41, 42, 49 })
            if (request.HasField(f)) response.SetField(f, request.GetField(f));

        string pc = Text(request, 3) ?? "000000", terminal = Text(request, 41), stan = Text(request, 11);
        long amount = long.TryParse(Text(request, 4), out var a) ? a : 0;
        string pan = Pan(request), pin = Hex(request, 52);
        Result result;
        bool balanceInquiry = false;
        switch (request.Type >> 8 & 0xF)
        {
            case 1 or 2 when pc.StartsWith("31") || (request.Type >> 8 & 0xF) == 1 && (amount == 0 || format == MessageFormat.EBS):
                balanceInquiry = true;
                result = ledger.Balance(pan, pin);
                break;
            case 1 or 2 when pc.StartsWith("20"):
                result = ledger.Refund(pan, pin, amount, terminal);
                break;
            case 1 or 2 when pc.StartsWith("02") || pc.StartsWith("22"):
                result = ledger.Void(Text(request, 37), amount, terminal);
                break;
            case 1 or 2:
                result = ledger.Purchase(pan, pin, amount, terminal, stan);
                break;
            case 4:
                result = request.HasField(37) && ledger.Void(Text(request, 37), amount, terminal) is { Approved: true } voided
                    ? voided : ledger.Reverse(pan, terminal, OriginalStan(request) ?? stan);
                break;
            case 5:
                result = ledger.Settle(terminal, Totals(request), pc.StartsWith("96"));
                break;
            default: // network management, batch upload, advices
                result = new Result { Outcome = Outcome.Approved };
                break;
        }

        var layout = MessageFactory.Instance.GetLayout(format).For(response.Type);
        if (!request.HasField(12) && layout.GetTemplate(12).Length == 6) // ISO 8583:1987: the host's local time and date
        {
            MessageFactory.Instance.SetMessageFieldValue(response, 12, DateTime.Now.ToString("HHmmss"));
            MessageFactory.Instance.SetMessageFieldValue(response, 13, DateTime.Now.ToString("MMdd"));
        }
        if (result.Rrn != null && !request.HasField(37)) Set(response, 37, result.Rrn);
        if (result.Approved && result.AuthCode != null) Set(response, 38, result.AuthCode);
        Set(response, 39, Code(response, result.Outcome));
        if (result.Approved && balanceInquiry) SetBalance(response, result.Balance, Text(request, 49));
        return Bytes(response);
    }

    /// <summary>The card number: field 2, else track 2 (field 35) or the chip data (field 55: tag 5A, or 57).</summary>
    string Pan(IsoMessage m)
    {
        var pan = Text(m, 2);
        if (format == MessageFormat.DRAVOLIN && pan?.Length > 2) pan = pan.Substring(2); // sent behind "10"
        if (string.IsNullOrEmpty(pan)) pan = Text(m, 35)?.Split('=', 'D', 'd')[0];
        if (string.IsNullOrEmpty(pan) && Hex(m, 55) is { } chip)
        {
            var tags = TLVReader.Parse(chip);
            pan = tags.FirstOrDefault(t => t.TagStr == "5A")?.Value ?? tags.FirstOrDefault(t => t.TagStr == "57")?.Value.Split('D')[0];
        }
        return pan?.TrimStart(';').TrimEnd('F', 'f', '?');
    }

    /// <summary>The STAN of the original transaction of a reversal (1993: field 56 holds its MTI, STAN and date).</summary>
    static string OriginalStan(IsoMessage m)
    {
        var original = m.GetObjectValue(56) as string;
        return original?.Length >= 10 ? original.Substring(4, 6) : null;
    }

    /// <summary>Settlement totals (field 63): (count, amount) pairs of digits, debits and credits in turn.</summary>
    Totals Totals(IsoMessage m)
    {
        var digits = new string((Text(m, 63) ?? "").Where(char.IsAsciiDigit).ToArray());
        var t = new Totals();
        int pairs = Enumerable.Range(1, 8).LastOrDefault(p => digits.Length % p == 0 && digits.Length / p is >= 14 and <= 16);
        if (pairs == 0) return t;
        int width = digits.Length / pairs, countWidth = width - 12;
        for (int i = 0; i < pairs; i++)
        {
            long count = long.Parse(digits.Substring(i * width, countWidth)), sum = long.Parse(digits.Substring(i * width + countWidth, 12));
            if (i % 2 == 0) { t.DebitCount += count; t.DebitAmount += sum; }
            else { t.CreditCount += count; t.CreditAmount += sum; }
        }
        return t;
    }

    /// <summary>The response code: 2 characters (ISO 8583:1987), or the 3-digit action code of ISO 8583:1993.</summary>
    string Code(IsoMessage response, Outcome outcome)
    {
        bool iso93 = MessageFactory.Instance.GetLayout(format).For(response.Type).GetTemplate(39).Length == 3 && format != MessageFormat.DRAVOLIN;
        var code = outcome switch
        {
            Outcome.Approved => iso93 ? "000" : "00",
            Outcome.InvalidCard => iso93 ? "111" : "14",
            Outcome.WrongPin => iso93 ? "117" : "55",
            Outcome.InsufficientFunds => iso93 ? "116" : "51",
            Outcome.NotFound => iso93 ? "302" : "25",
            Outcome.ReconcileError => iso93 ? "915" : "95",
            _ => iso93 ? "902" : "12",
        };
        return format == MessageFormat.DRAVOLIN ? int.Parse(code).ToString() : code; // DRAVOLIN: the code as a number
    }

    /// <summary>The card's balance: EBS as text in field 63, else field 54 (account, amount type 02, currency, C, amount).</summary>
    void SetBalance(IsoMessage response, long balance, string currency)
    {
        if (format == MessageFormat.EBS)
            MessageFactory.Instance.SetMessageFieldValue(response, 63, Convert.ToHexString(Latin1.GetBytes(
                "Available balance " + (balance / 100m).ToString("0.00", CultureInfo.InvariantCulture))));
        else if (format == MessageFormat.DRAVOLIN)
            MessageFactory.Instance.SetMessageFieldValue(response, 102, balance.ToString());
        else
            MessageFactory.Instance.SetMessageFieldValue(response, 54, "0002" + (currency ?? "000").PadLeft(3, '0') + "C" + balance.ToString("D12"));
    }

    void Set(IsoMessage m, int field, string value) =>
        MessageFactory.Instance.SetMessageFieldValue(m, field, HexText ? Convert.ToHexString(Latin1.GetBytes(value)) : value);

    /// <summary>A field as text (EBS text fields decoded from their hex).</summary>
    string Text(IsoMessage m, int field)
    {
        var value = m.GetObjectValue(field);
        var text = value is byte[] b ? Latin1.GetString(b) : value as string;
        if (text != null && HexText && field is 37 or 38 or 39 or 41 or 42 or 49 or 60 or 63 && IsoMessageLayout.IsHex(text))
            text = Latin1.GetString(Convert.FromHexString(text));
        return text?.Trim();
    }

    /// <summary>A binary field (PIN block, chip data) as hex digits.</summary>
    static string Hex(IsoMessage m, int field) => m.GetObjectValue(field) switch
    {
        byte[] b => Convert.ToHexString(b),
        string s when s.Length > 0 => IsoMessageLayout.IsHex(s) ? s.ToUpperInvariant() : Convert.ToHexString(Latin1.GetBytes(s)),
        _ => null,
    };

    /// <summary>The response on the wire; EBS counts the bytes, not the digits, of its variable field 63.</summary>
    byte[] Bytes(IsoMessage response)
    {
        var bytes = response.GetBytes();
        if (format == MessageFormat.EBS && response.GetObjectValue(63) is string f63)
        {
            int data = f63.Length / 2, at = bytes.Length - data - 2;
            bytes[at] = (byte)(data / 1000 % 10 << 4 | data / 100 % 10);
            bytes[at + 1] = (byte)(data / 10 % 10 << 4 | data % 10);
        }
        return bytes;
    }
}
