using System;

namespace SOLRANEX.Utilities
{
    /// <summary>
    /// Reading enum values from their names.
    /// </summary>
    public static class EnumExtensions
    {
        /// <summary>
        /// The member of <typeparamref name="T"/> named by the text (ignoring case, or its number); the enum's default when the text names none.
        /// </summary>
        public static T ToEnum<T>(this string value) where T : struct
        {
            T result;
            // Trim lets padded text parse. Numeric text parses even when no member has that
            // number, and empty text gives default(T).
            if (!string.IsNullOrWhiteSpace(value) && Enum.TryParse(value.Trim(), true, out result))
            {
                return result;
            }
            return default(T);
        }
    }
}
