namespace Common.DbPropertyLayer
{
    public class SearchAuditDetailsLog
    {
    }
}
