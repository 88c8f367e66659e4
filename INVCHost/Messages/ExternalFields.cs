/*
 * External field names. The adapter compares stored mappings with these member names as strings,
 * so renaming one stops existing mappings from matching.
 */
namespace INVCHost.Messages
{
    public enum ExternalFieldsEnum
    {
        PS_InvoiceNo,
        PS_AccountNo
    }
}
