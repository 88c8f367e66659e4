/*
 * Flags for the invoice error page: not found or already paid.
 */
namespace PayInterface.Models
{
    public class InvoiceErrorViewModel
    {
        public bool IsNotFound { get; set; }
        public bool IsPaid { get; set; }
    }
}
