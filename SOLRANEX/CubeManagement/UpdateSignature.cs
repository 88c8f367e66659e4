/*
 * Binds UpdateSignature to the concrete signature request and response messages.
 */
namespace SOLRANEX.CubeManagement
{
    public class UpdateSignature : UpdateSignature<Common.Message.CubeMessages.TransactionSignature, Common.Message.CubeMessages.SignatureResponseModel>
    {
    }
}
