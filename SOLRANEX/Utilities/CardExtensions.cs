namespace SOLRANEX.Utilities
{
    /// <summary>
    /// Card number helpers.
    /// </summary>
    public static class CardExtensions
    {
        /// <summary>The card number with all but its first six and last four digits replaced by 'X'.</summary>
        public static string MaskCard(this string cardNumber)
        {
            // Ten characters or fewer leave nothing between the kept six and four to mask, so the
            // number is returned as is. Null and blank are returned as is too.
            if (string.IsNullOrWhiteSpace(cardNumber) || cardNumber.Length <= 10)
            {
                return cardNumber;
            }
            return cardNumber.Substring(0, 6) + new string('X', cardNumber.Length - 10) + cardNumber.Substring(cardNumber.Length - 4);
        }

        /// <summary>Whether the card number is a Mastercard one (BIN 51-55 or 2221-2720).</summary>
        public static bool IsMasterCard(this string cardNumber)
        {
            if (string.IsNullOrWhiteSpace(cardNumber) || cardNumber.Length < 4)
            {
                return false;
            }
            int prefix2, prefix4;
            // A prefix that isn't digits fails TryParse, so it never matches either range.
            if (int.TryParse(cardNumber.Substring(0, 2), out prefix2) && prefix2 >= 51 && prefix2 <= 55)
            {
                return true;
            }
            // Example: "2221…" and "2720…" match, "2721…" does not.
            return int.TryParse(cardNumber.Substring(0, 4), out prefix4) && prefix4 >= 2221 && prefix4 <= 2720;
        }
    }
}
