using System.Linq;
using Common.Constants;
using Common.Message.HostMessages;
using Framework.Core;
using Framework.Definitions;
using SOLRANEX.DBHelper;

namespace SOLRANEX.HostManagement
{
    /// <summary>
    /// Host/FetchAll: the hosts of a bank (BankId), or the gateways (IsGetway: the hosts of no bank), or all; with
    /// IsMIGSMPGS also the MiGS and MPGS hosts a bank may enable (HostsMigsMpgs).
    /// </summary>
    public class FetchAllHost : FetchAllHost<FetchAllHostReq, FetchAllHostRes>
    {
    }

    public class FetchAllHost<T, R> : TransformOperationBase<T, R>
        where T : FetchAllHostReq, new()
        where R : FetchAllHostRes, new()
    {
        protected override void Execute(T requestParameter, R responseParameter)
        {
            var hosts = HostsDBHelper.GetAllHosts();
            // A BankId of 0 or less means no bank filter. IsGetway keeps only hosts with no bank,
            // so together with a BankId above 0 nothing matches.
            responseParameter.Hosts = hosts.Where(h => (requestParameter.BankId <= 0 || h.BankId == requestParameter.BankId)
                                                       && (!requestParameter.IsGetway || h.BankId == null)).ToList();
            // Empty unless IsMIGSMPGS is set, and never filtered by bank.
            responseParameter.HostsMigsMpgs = hosts.Where(h => requestParameter.IsMIGSMPGS
                && (h.CommunicationMessageFormatId == (int)MessageFormat.MiGS || h.CommunicationMessageFormatId == (int)MessageFormat.MIGSV2
                    || h.CommunicationMessageFormatId == (int)MessageFormat.MPGS)).ToList();
            responseParameter.Success = SuccessEnum.Success;
        }
    }
}
