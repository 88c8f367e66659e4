namespace AdvancedAuditing.Models
{
    /// <summary>The auditing constants as the controllers name them.</summary>
    public static class GlobalConstants
    {
        /// <summary>The auditing levels (the same numbers as AdvancedAuditing.Models.AuditingLevel).</summary>
        public enum AuditingLevel
        {
            Info = 1,
            ViewLevel = 1,
            Basic = 1,
            L1 = 1,
            Advanced = 2,
            L2 = 2,
            ReadWrite = 2,
            Transaction = 2,
            High = 3,
            HighRisk = 3,
            L3 = 3
        }
    }
}
