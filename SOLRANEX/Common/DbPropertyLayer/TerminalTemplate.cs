/*
 * Maps a terminal template with a deleted flag, an optional bank and type, and a name checked by a
 * pattern.
 */
using System.ComponentModel.DataAnnotations;

namespace Common.DbPropertyLayer
{
    public class TerminalTemplate
    {
        public TerminalTemplate()
        {

        }

        public virtual int Id { get; set; }

        /// <summary>
        /// Letters, digits, space, dot, colon, apostrophe, hyphen, at sign, backslash and
        /// underscore pass: "Main-Store 2" matches, "Store#1" fails. Null or empty passes, since
        /// RegularExpressionAttribute skips empty values.
        /// </summary>
        [RegularExpression("^([a-zA-Z0-9 \\.\\:\\'\\-\\@\\\\_\\\\]+)$", ErrorMessage = "Special characters are not allowed.")]
        public virtual string TemplateName { get; set; }

        public virtual int ConfigurationProfile_Id { get; set; }

        public virtual bool IsDeleted { get; set; }

        public virtual long? BankId { get; set; }

        public virtual int? TerminalType_Id { get; set; }
    }
}
