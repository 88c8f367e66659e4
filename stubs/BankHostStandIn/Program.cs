// Stand-in for the banks' hosts (not the product): the ISO 8583 hosts and the HTTP gateway that the Cube's host records
// point at, answering from one card ledger (cards.txt: PAN, PIN, balance in minor units).
// Usage: BankHostStandIn <port> [cards file]. HTTP hosts on <port>; the ISO host of message format N on <port> + N.
using BankHostStandIn;
using Common.Constants;

var port = args.Length > 0 ? int.Parse(args[0]) : 8500;
var ledger = new Ledger(args.Length > 1 ? args[1] : Path.Combine(AppContext.BaseDirectory, "cards.txt"));
var hosts = new List<Task> { new HttpHost(port, ledger).RunAsync() };
foreach (var format in new[] { MessageFormat.Ascii, MessageFormat.Ascii93, MessageFormat.IsoCBAxis, MessageFormat.SelreliaBankNew,
             MessageFormat.Iso8583v2, MessageFormat.MVISA, MessageFormat.NPS, MessageFormat.MADA, MessageFormat.EBS,
             MessageFormat.EFinance, MessageFormat.DRAVOLIN, MessageFormat.SYRINEX })
    hosts.Add(new IsoHost(format, port + (int)format, ledger).RunAsync());
Console.WriteLine($"Bank-host stand-in: HTTP on 127.0.0.1:{port}, ISO 8583 on 127.0.0.1:{port}+format");
await Task.WhenAny(hosts);
foreach (var failed in hosts.Where(h => h.IsFaulted)) Console.Error.WriteLine(failed.Exception);
