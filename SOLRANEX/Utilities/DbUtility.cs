namespace SOLRANEX.Utilities
{
    /// <summary>
    /// Database helpers of the utilities (the DB helpers refer to it by alias).
    /// </summary>
    public static class DbUtility
    {
    }
}
