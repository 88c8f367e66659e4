namespace Portal.Utility
{
    /// <summary>
    /// Hexadecimal text of bytes for the portal's pages (secure hashes); the conversion of SOLRANEX.Utilities.HexConverter.
    /// </summary>
    public static class HexConverter
    {
        public static string ByteArrayToString(byte[] bytes)
        {
            return SOLRANEX.Utilities.HexConverter.ByteArrayToString(bytes);
        }
    }
}
