namespace INVCHost.Adaptors
{
    /// <summary>Annuity-term lookups of the insurer's proposals (RetrievePremiumResponse.annuityTerm).</summary>
    public enum GarvirelAnnuityTermEnum
    {
        LookupLumpsum = 0,
        LookupMonthlyAnnuity10 = 10,
        LookupMonthlyAnnuity15 = 15
    }
}
