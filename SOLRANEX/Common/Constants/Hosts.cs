namespace Common.Constants
{
    /// <summary>
    /// The e-commerce gateway hosts, by their message format.
    /// </summary>
    public enum Hosts
    {
        /// <summary>
        /// Each host shares its MessageFormat number, so the two convert by cast.
        /// </summary>
        EpgMigs = (int)MessageFormat.MiGS,
        EpgMpgs = (int)MessageFormat.MPGS,
        CyberSource = (int)MessageFormat.CyberSource
    }
}
