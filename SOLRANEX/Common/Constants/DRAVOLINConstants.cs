namespace Common.Constants
{
    /// <summary>
    /// Constants of the DRAVOLIN ISO 8583 host.
    /// </summary>
    public static class DRAVOLINConstants
    {
        /// <summary>Host id of the DRAVOLIN host in the host records.</summary>
        public const int DRAVOLINHostId = 11;
    }
}
