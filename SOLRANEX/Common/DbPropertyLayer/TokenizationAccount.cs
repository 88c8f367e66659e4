/*
 * Holds an operator's id, secret key and API key for one tokenization type, with an optional token
 * id.
 */
namespace Common.DbPropertyLayer
{
    public class TokenizationAccount
    {
        public virtual long Id { get; set; }
        public virtual string OperatorId { get; set; }
        public virtual string SecretKey { get; set; }
        public virtual string ApiKey { get; set; }
        public virtual int TokenizationType { get; set; }
        /// <summary>
        /// TokenId is null when no token id is set.
        /// </summary>
        public virtual int? TokenId { get; set; }
    }
}
