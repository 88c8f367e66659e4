/*
 * Extends ApplicationVersion with a bank name and a TotalCount for search results.
 */
namespace Common.DbPropertyLayer
{
    public class SearchAppVersion : ApplicationVersion
    {
        public virtual string BankName { get; set; }
        public virtual int TotalCount { get; set; }
    }
}
