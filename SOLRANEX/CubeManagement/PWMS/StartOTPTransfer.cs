/*
 * Binds the generic StartOTPTransfer operation to the PWMS StartOTPTransferReq and
 * StartOTPTransferRes message types without adding behaviour.
 */
using Common.Message.CubeMessages.PWMS;

using Common.Message.IntegrationMessages.PWMS;

using SOLRANEX.HostsCommunicatorEngine;

using Common.Constants;

using Common.Exceptions;



namespace SOLRANEX.CubeManagement.PWMS

{

	public class StartOTPTransfer : StartOTPTransfer<Common.Message.CubeMessages.PWMS.StartOTPTransferReq, Common.Message.CubeMessages.PWMS.StartOTPTransferRes>

    {

    }

}
