// Stand-in for DataAnnotationsExtensions (not served on NuGet): [Email] validates an e-mail address (empty passes, as in the original).
using System;
using System.ComponentModel.DataAnnotations;
using System.Text.RegularExpressions;

namespace DataAnnotationsExtensions
{
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Parameter, AllowMultiple = false)]
    public class EmailAttribute : DataTypeAttribute
    {
        private static readonly Regex Pattern = new Regex(
            @"^[A-Za-z0-9!#$%&'*+/=?^_`{|}~-]+(\.[A-Za-z0-9!#$%&'*+/=?^_`{|}~-]+)*@([A-Za-z0-9]([A-Za-z0-9-]*[A-Za-z0-9])?\.)+[A-Za-z]{2,}$",
            RegexOptions.Compiled);

        public EmailAttribute()
            : base(DataType.EmailAddress)
        {
            ErrorMessage = "The {0} field is not a valid e-mail address.";
        }

        public override bool IsValid(object value)
        {
            var text = value as string;
            return string.IsNullOrEmpty(text) || Pattern.IsMatch(text.Trim());
        }
    }
}
