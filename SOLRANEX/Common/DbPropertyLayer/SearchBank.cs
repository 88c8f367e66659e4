/*
 * Extends Bank with a total count carried on each row.
 */
namespace Common.DbPropertyLayer
{
    public class SearchBank : Bank
    {
        public virtual int TotalCount { get; set; }
    }
}
