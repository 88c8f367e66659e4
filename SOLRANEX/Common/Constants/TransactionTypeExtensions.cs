using System.ComponentModel;
using System.Reflection;

namespace Common.Constants
{
    /// <summary>
    /// Display of transaction types.
    /// </summary>
    public static class TransactionTypeExtensions
    {
        /// <summary>The name a report shows for the type: its Description, else the member's name.</summary>
        public static string GetName(this TransactionType type)
        {
            // The field is found by ToString, so an alias picks whichever name ToString returns.
            // An undefined value such as 42 gives "42", so the field is null.
            FieldInfo field = typeof(TransactionType).GetField(type.ToString());
            var description = field == null ? null : field.GetCustomAttribute<DescriptionAttribute>();
            // With no Description the member name is returned; for example VOID_SALE gives
            // "VOID_SALE".
            return description != null ? description.Description : type.ToString();
        }
    }
}
