/*
 * Extends ConfParameter with the bank's name and a total count.
 */
namespace Common.DbPropertyLayer
{
    public class SearchConfParameter : ConfParameter
    {
        public virtual string BankName { get; set; }
        public virtual int TotalCount { get; set; }
    }
}
