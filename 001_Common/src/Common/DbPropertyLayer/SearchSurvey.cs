namespace Common.DbPropertyLayer
{
    public class SearchSurvey
    {
    }
}
