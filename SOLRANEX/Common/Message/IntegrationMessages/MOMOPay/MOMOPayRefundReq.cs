/*
 * Declares Payer, a party id with its type, which TransferReq uses as its payee.
 */
namespace Common.Message.IntegrationMessages.MOMOPay
{
    public class Payer
    {
        public string partyIdType { get; set; }
        public string partyId { get; set; }
    }
}
