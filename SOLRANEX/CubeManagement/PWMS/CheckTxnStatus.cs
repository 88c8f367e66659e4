/*
 * Asks the PayLink CheckTxnStatusService whether a PWMS transaction has been paid, by sending its
 * TxnId, and copies the answer into the PWMS response. The generic form runs inside
 * PWMSOperationBase, so requestMerchant and requestTerminal are already set by that class's
 * validation before CallPWMSHost runs.
 */
using Common.Constants;

using Common.DbPropertyLayer;

using SOLRANEX.DBHelper;

using Common.Message.CubeMessages.PWMS;


using Framework.Core;

using SOLRANEX.HostsCommunicatorEngine;

using Common.Message.IntegrationMessages.PWMS;

using Framework.Manager;

using System;

using Common.Message.CubeMessages.PayLink;

using Common.Exceptions;

using Newtonsoft.Json;

using SOLRANEX.Security;



namespace SOLRANEX.CubeManagement.PWMS

{

    public class CheckTxnStatus : CheckTxnStatus<Common.Message.CubeMessages.PWMS.CheckTxnStatusReq, Common.Message.CubeMessages.PWMS.CheckTxnStatusRes>

    {

    }



    public class CheckTxnStatus<T, R> : PWMSOperationBase<T, R>

        where T : Common.Message.CubeMessages.PWMS.CheckTxnStatusReq, new()

        where R : Common.Message.CubeMessages.PWMS.CheckTxnStatusRes, new()

    {

        protected override void CallPWMSHost(T requestParameter, R responseParameter)

        {

            var cubeOperation = new CheckTxnStatusService();

            cubeOperation.AllowAnonymous = true;

            Common.Message.CubeMessages.PayLink.CheckTxnStatusReq request = new Common.Message.CubeMessages.PayLink.CheckTxnStatusReq();

            // The yyyyMMddHHmmssffffff format gives a 20-digit local timestamp down to millionths
            // of a second.
            request.DateTimeLocalTrxn = DateTime.Now.ToString("yyyyMMddHHmmssffffff");

            // The "0" format writes the numeric ids with no decimals and no group separators.
            request.MerchantId = requestMerchant.MerchantId.ToString("0");

            request.TerminalId = requestTerminal.TerminalId.ToString("0");

            request.TxnId = requestParameter.TxnId;

            var cubeResponse = cubeOperation.ExecuteOperation(request);

            // The bool results are returned as their string forms, "True" or "False".
            responseParameter.Success = cubeResponse.Success.ToString();

            responseParameter.Message = cubeResponse.Message;

            responseParameter.IsPaid = cubeResponse.IsPaid.ToString();

        }

    }

}
