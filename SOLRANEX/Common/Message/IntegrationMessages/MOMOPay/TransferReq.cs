/*
 * Transfer body with a string amount, an external id and a currency; the payee is a Payer holding
 * a party id and its type.
 */
namespace Common.Message.IntegrationMessages.MOMOPay
{
    public class TransferReq : SharedReq
    {
        public string amount { get; set; }
        public string externalId { get; set; }
        public string currency { get; set; }
        public Payer payee { get; set; }
        public string payerMessage { get; set; }
        public string payeeNote { get; set; }
    }
}
