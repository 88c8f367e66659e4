/*
 * Extends Survey with a total count carried on each row.
 */
namespace Common.DbPropertyLayer
{
    public class SearchSurvey : Survey
    {
        public virtual int TotalCount { get; set; }
    }
}
