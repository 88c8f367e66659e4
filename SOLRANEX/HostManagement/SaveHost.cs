using System;
using System.Linq;
using Common.Constants;
using Common.DbPropertyLayer;
using Common.Exceptions;
using Common.Message.HostMessages;
using Framework.Core;
using Framework.Definitions;
using SOLRANEX.DBHelper;

namespace SOLRANEX.HostManagement
{
    /// <summary>
    /// Host/Save: adds a host (no HostRefId) or updates the host of its HostRefId; a host of a bank becomes one of the
    /// bank's hosts (BankHost), which the bank's page then enables or disables.
    /// </summary>
    public class SaveHost : SaveHost<SaveHostReq, SaveHostRes>
    {
    }

    public class SaveHost<T, R> : TransformOperationBase<T, R>
        where T : SaveHostReq, new()
        where R : SaveHostRes, new()
    {
        /// <summary>
        /// A missing Host is a system error; a blank name is a business error with text shown to
        /// the user.
        /// </summary>
        protected override void ValidateRequest(T requestParameter)
        {
            if (requestParameter.Host == null)
                throw new SOLRANEXSystemException(MwServerConstants.InvalidRequest);
            if (string.IsNullOrWhiteSpace(requestParameter.Host.HostName))
                throw new SOLRANEXBusinessException("Please enter the host name");
        }

        protected override void Execute(T requestParameter, R responseParameter)
        {
            // The returned HostRefId is the new one on insert or the existing one on update; both
            // cases use it below.
            var hostRefId = HostsDBHelper.SaveHost(requestParameter.Host);
            var bankId = requestParameter.Host.BankId.GetValueOrDefault();
            // The bank link is added once per bank and host. With BankId null or 0, no link is
            // made.
            if (bankId > 0 && !BankHostsDBHelper.GetBankHostByBankId(bankId).Any(h => h.HostRefId == hostRefId))
                BankHostsDBHelper.SaveBankHost(new BankHost { BankId = (int)bankId, HostRefId = hostRefId, CreateDate = DateTime.Now });
            responseParameter.Success = SuccessEnum.Success;
        }
    }
}
