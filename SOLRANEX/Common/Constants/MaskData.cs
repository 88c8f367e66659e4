namespace Common.Constants
{
    /// <summary>
    /// What the portal is shown in place of secret values (encrypted configuration parameters).
    /// </summary>
    public static class MaskData
    {
        /// <summary>
        /// Always eight asterisks whatever the real value's length, so the length is hidden too.
        /// </summary>
        public const string DefaultMask = "********";
    }
}
