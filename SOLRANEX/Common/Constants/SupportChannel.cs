/*
 * Names of supported channels, alongside the values All, NA and NONE.
 */
namespace Common.Constants
{
    public enum SupportChannel
    {
        All,
        ECOMM,
        MVISA,
        NA,
        NONE,
        Tahweel
    }
}
