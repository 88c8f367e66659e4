/*
 * A string key and value setting with an optional bank, flags for system and encrypted values, and
 * a description.
 */
namespace Common.DbPropertyLayer
{
    public class ConfParameter
    {
        public virtual long Id { get; set; }

        public virtual long? BankId { get; set; }

        public virtual string ParamKey { get; set; }

        public virtual string ParamValue { get; set; }

        public virtual bool IsSystem { get; set; }

        public virtual bool IsEncrypted { get; set; }

        public virtual string Description { get; set; }
    }
}
