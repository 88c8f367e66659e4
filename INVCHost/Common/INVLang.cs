namespace INVCHost
{
    /// <summary>Language of a request (from its Accept-Language header: "Arabic" or else English).</summary>
    public enum INVLang
    {
        English = 0,
        En = English,
        Arabic = 1,
        Ar = Arabic
    }
}
