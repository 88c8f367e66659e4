namespace Common.Constants
{
    /// <summary>
    /// Constants of the EBS ISO 8583 host.
    /// </summary>
    public static class EbsConstants
    {
        /// <summary>Sub-fields of the additional data (field 57) and private use (field 63) of an EBS message; the value is the sub-field id.</summary>
        public enum EbsSubFields
        {
            /// <summary>
            /// Members are named F plus their id, so a new sub-field's name and value must agree.
            /// </summary>
            F10 = 10,
            F11 = 11,
            F12 = 12,
            F29 = 29,
            F62 = 62,
            F70 = 70,
            F90 = 90
        }
    }
}
