namespace Common.Constants
{
    /// <summary>
    /// Constants of the NPS (national payment switch) host.
    /// </summary>
    public static class NPSConstants
    {
        /// <summary>Host id of the NPS host in the host records.</summary>
        public const int NPSHostId = 7;

        /// <summary>Field 57 sub-field carrying the 3-D Secure token (UCAF) of a web transaction; {0} is the token.</summary>
        public const string UcafMessage = "UCA{0}";
    }
}
