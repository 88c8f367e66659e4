/*
 * Eight internal field kinds. InvoiceNumber is 0 and so is the default value.
 */
namespace INVCHost.Messages
{
    public enum FieldsEnum
    {
        InvoiceNumber,
        Amount,
        MobileNumber,
        ReferenceNumber1,
        Month,
        PolicyNumber,
        BusinessCaseNo,
        AccountName
    }
}
