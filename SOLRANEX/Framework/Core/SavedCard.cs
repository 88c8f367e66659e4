using System;
using SOLRANEX.Security;

namespace Framework.Core
{
    /// <summary>
    /// A card saved as a customer's token (TransactionsToken.Token): the customer, card, expiry (YYMM), tokenization account
    /// and the card's name, joined by '|' and RC4-encrypted.
    /// </summary>
    public class SavedCard
    {
        /// <summary>
        /// Fields must not contain '|': Read splits on it and keeps only the first five parts.
        /// </summary>
        public string CustomerId { get; set; }
        public string PAN { get; set; }
        public string DateExpiration { get; set; }
        public long AccountId { get; set; }
        public string AliasName { get; set; }

        public string DisplayName
        {
            get
            {
                // The PAN is masked to its first six and last four characters, and the YYMM expiry
                // is shown as MM/YY, so "2507" becomes "07/25". Read's length checks keep these
                // substrings in range.
                string card = PAN.Substring(0, 6) + "******" + PAN.Substring(PAN.Length - 4) + " " + DateExpiration.Substring(2, 2) + "/" + DateExpiration.Substring(0, 2);
                return string.IsNullOrWhiteSpace(AliasName) ? card : AliasName + " " + card;
            }
        }

        public string Write()
        {
            return RC4DataEncryption.EncryptData(string.Join("|", CustomerId, PAN, DateExpiration, AccountId, AliasName));
        }

        /// <summary>The saved card of a token, or null when the token is not one.</summary>
        public static SavedCard Read(string token)
        {
            // A blank token, or one that fails to decrypt, yields no parts and so reads as null.
            string[] parts = string.IsNullOrWhiteSpace(token) ? new string[0] : (RC4DataEncryption.DecryptData(token) ?? string.Empty).Split('|');
            long accountId;
            if (parts.Length < 4 || parts[1].Length < 10 || parts[2].Length != 4 || !long.TryParse(parts[3], out accountId))
            {
                return null;
            }
            // Write always emits five fields, so a card saved without a name reads back with an
            // empty AliasName, which DisplayName treats as no name.
            return new SavedCard { CustomerId = parts[0], PAN = parts[1], DateExpiration = parts[2], AccountId = accountId, AliasName = parts.Length > 4 ? parts[4] : null };
        }
    }
}
