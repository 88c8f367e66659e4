namespace AdvancedAuditing.Enums
{
    /// <summary>The auditing levels an Audit attribute is given (kept as numbers in the audit log); the spellings the controllers use are aliases.</summary>
    public enum AuditingLevel
    {
        Basic = 1,
        Info = 1,
        L1 = 1,
        ViewLevel = 1,
        Advanced = 2,
        L2 = 2,
        ReadWrite = 2,
        Transaction = 2,
        High = 3,
        HighRisk = 3,
        L3 = 3
    }
}
