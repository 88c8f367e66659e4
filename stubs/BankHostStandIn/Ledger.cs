// Stand-in for the banks' hosts (not the product): the card accounts and the transactions the hosts approved, in
// memory. Amounts are in minor units (cents). Every answer is computed from the request and this state.
using System.Security.Cryptography;

namespace BankHostStandIn;

public enum Outcome { Approved, InvalidCard, WrongPin, InsufficientFunds, NotFound, InvalidTransaction, ReconcileError, ExpiredCard, WrongCvv, NotAuthenticated }

/// <summary>A card; one paid on the web also has its expiry (YYMM), CVV and whether it takes part in 3-D Secure (its
/// PIN is then the card holder's 3-D Secure password).</summary>
public sealed class Card
{
    public string Pan, Pin, Expiry, Cvv;
    public bool Enrolled;
    public long Balance;
}

/// <summary>An approved debit of a card (a sale), what of it is not yet refunded, voided or reversed.</summary>
public sealed class Debit
{
    public string Pan, Terminal, Stan, Rrn, AuthCode;
    public long Amount, Outstanding;
}

/// <summary>Approved debits and credits of a terminal since its last settlement.</summary>
public sealed class Totals
{
    public long DebitCount, DebitAmount, CreditCount, CreditAmount;
}

public sealed class Result
{
    public Outcome Outcome;
    public string Rrn, AuthCode;
    public long Balance;
    public bool Approved => Outcome == Outcome.Approved;
}

public sealed class Ledger
{
    readonly Dictionary<string, Card> cards = new();
    readonly List<Debit> debits = new();
    readonly Dictionary<string, Totals> totals = new();
    readonly object sync = new();
    int sequence;

    /// <summary>Cards from lines "PAN PIN BALANCE [EXPIRY CVV 3DS]" (balance in minor units, expiry YYMM, 3DS Y when
    /// the card takes part in 3-D Secure); # starts a comment.</summary>
    public Ledger(string cardsFile)
    {
        foreach (var line in File.ReadAllLines(cardsFile))
        {
            var parts = line.Split('#')[0].Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 3 || parts.Length == 6)
                cards[parts[0]] = new Card
                {
                    Pan = parts[0], Pin = parts[1], Balance = long.Parse(parts[2]),
                    Expiry = parts.Length == 6 ? parts[3] : null, Cvv = parts.Length == 6 ? parts[4] : null, Enrolled = parts.Length == 6 && parts[5] == "Y",
                };
        }
    }

    public Card Find(string pan)
    {
        lock (sync) return pan != null && cards.TryGetValue(pan, out var card) ? card : null;
    }

    /// <summary>A card paid without being present: its expiry (YYMM) and CVV must be the card's when the card has them.</summary>
    public Outcome CheckNotPresent(string pan, string expiry, string cvv)
    {
        var card = Find(pan);
        if (card == null) return Outcome.InvalidCard;
        if (card.Expiry != null && expiry != card.Expiry) return Outcome.ExpiredCard;
        if (card.Cvv != null && cvv != card.Cvv) return Outcome.WrongCvv;
        return Outcome.Approved;
    }

    public Result Purchase(string pan, string pinBlock, long amount, string terminal, string stan)
    {
        lock (sync)
        {
            var r = Check(pan, pinBlock, out var card);
            if (!r.Approved) return r;
            if (amount <= 0) return Answer(Outcome.InvalidTransaction, card);
            if (amount > card.Balance) return Answer(Outcome.InsufficientFunds, card);
            card.Balance -= amount;
            r = Approve(card);
            debits.Add(new Debit { Pan = pan, Terminal = terminal, Stan = stan, Rrn = r.Rrn, AuthCode = r.AuthCode, Amount = amount, Outstanding = amount });
            var t = TotalsOf(terminal);
            t.DebitCount++;
            t.DebitAmount += amount;
            return r;
        }
    }

    /// <summary>Credits the card; the refund is set against the sale of that reference, else the card's last sale that
    /// still has that much.</summary>
    public Result Refund(string pan, string pinBlock, long amount, string terminal, string rrn = null)
    {
        lock (sync)
        {
            var r = Check(pan, pinBlock, out var card);
            if (!r.Approved) return r;
            var sale = debits.LastOrDefault(d => d.Pan == pan && d.Outstanding >= amount && (rrn == null || d.Rrn == rrn));
            if (amount <= 0 || sale == null) return Answer(Outcome.InvalidTransaction, card);
            sale.Outstanding -= amount;
            return Credit(card, amount, terminal);
        }
    }

    /// <summary>Gives back to the card what is left of the sale of that reference (at most amount when given).</summary>
    public string PanOf(string rrn)
    {
        lock (sync) return debits.LastOrDefault(d => d.Rrn == rrn)?.Pan;
    }

    public Result Void(string rrn, long amount, string terminal)
    {
        lock (sync)
        {
            var sale = debits.LastOrDefault(d => d.Rrn == rrn?.Trim());
            if (sale == null) return new Result { Outcome = Outcome.NotFound };
            if (sale.Outstanding == 0) return Answer(Outcome.InvalidTransaction, cards[sale.Pan]);
            long back = amount > 0 ? Math.Min(amount, sale.Outstanding) : sale.Outstanding;
            sale.Outstanding -= back;
            return Credit(cards[sale.Pan], back, terminal ?? sale.Terminal);
        }
    }

    /// <summary>Undoes the terminal's sale of that trace number on the card (nothing to undo is also approved).</summary>
    public Result Reverse(string pan, string terminal, string stan)
    {
        lock (sync)
        {
            var sale = debits.LastOrDefault(d => d.Pan == pan && d.Terminal == terminal && d.Stan == stan);
            if (sale == null) return new Result { Outcome = Outcome.Approved, Rrn = NextRrn() };
            var card = cards[sale.Pan];
            card.Balance += sale.Outstanding;
            var t = TotalsOf(terminal);
            t.DebitCount--;
            t.DebitAmount -= sale.Amount;
            sale.Outstanding = 0;
            debits.Remove(sale);
            return Approve(card);
        }
    }

    public Result Balance(string pan, string pinBlock)
    {
        lock (sync)
        {
            var r = Check(pan, pinBlock, out var card);
            return r.Approved ? Approve(card) : r;
        }
    }

    /// <summary>Approved when the terminal's totals are the host's (which then start again), else a reconcile error.</summary>
    public Result Settle(string terminal, Totals claimed, bool afterUpload)
    {
        lock (sync)
        {
            var t = TotalsOf(terminal);
            bool same = t.DebitCount == claimed.DebitCount && t.DebitAmount == claimed.DebitAmount
                        && t.CreditCount == claimed.CreditCount && t.CreditAmount == claimed.CreditAmount;
            if (!same && !afterUpload) return new Result { Outcome = Outcome.ReconcileError };
            totals.Remove(terminal);
            return new Result { Outcome = Outcome.Approved, Rrn = NextRrn(), AuthCode = NewAuthCode() };
        }
    }

    Result Check(string pan, string pinBlock, out Card card)
    {
        if (pan == null || !cards.TryGetValue(pan, out card))
        {
            card = null;
            return new Result { Outcome = Outcome.InvalidCard };
        }
        if (!string.IsNullOrEmpty(pinBlock) && PinOf(pinBlock, pan) != card.Pin) return Answer(Outcome.WrongPin, card);
        return new Result { Outcome = Outcome.Approved };
    }

    Result Credit(Card card, long amount, string terminal)
    {
        card.Balance += amount;
        var t = TotalsOf(terminal);
        t.CreditCount++;
        t.CreditAmount += amount;
        return Approve(card);
    }

    Result Approve(Card card) => new() { Outcome = Outcome.Approved, Rrn = NextRrn(), AuthCode = NewAuthCode(), Balance = card.Balance };

    static Result Answer(Outcome outcome, Card card) => new() { Outcome = outcome, Balance = card.Balance };

    Totals TotalsOf(string terminal)
    {
        terminal = terminal?.Trim() ?? "";
        if (!totals.TryGetValue(terminal, out var t)) totals[terminal] = t = new Totals();
        return t;
    }

    string NextRrn() => DateTime.UtcNow.ToString("yyMMdd") + (++sequence % 1000000).ToString("D6");

    static string NewAuthCode() => RandomNumberGenerator.GetInt32(0, 1000000).ToString("D6");

    /// <summary>The PIN of a clear ISO 9564 format 0 PIN block: the PIN field XOR the 12 PAN digits before the check digit.</summary>
    public static string PinOf(string pinBlock, string pan)
    {
        if (pinBlock.Length != 16 || pan.Length < 13) return null;
        var panField = "0000" + pan.Substring(pan.Length - 13, 12);
        var pinField = new char[16];
        for (int i = 0; i < 16; i++)
            pinField[i] = (Convert.ToInt32(pinBlock[i].ToString(), 16) ^ Convert.ToInt32(panField[i].ToString(), 16)).ToString("X")[0];
        int length = pinField[1] - '0';
        return pinField[0] == '0' && length >= 4 && length <= 12 ? new string(pinField, 2, length) : null;
    }
}
