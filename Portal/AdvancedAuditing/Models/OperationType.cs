namespace AdvancedAuditing.Models
{
    /// <summary>The audited operation types an Audit attribute is given (kept as numbers in the audit log); the spellings the controllers use are aliases.</summary>
    public enum OperationType
    {
        None = -1,
        DTL = 1,
        Read = 1,
        View = 1,
        Search = 2,
        Create = 3,
        ISS = 3,
        Save = 3,
        Update = 4,
        Delete = 5
    }
}
