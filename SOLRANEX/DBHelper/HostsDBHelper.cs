/*
 * Reads, lists, pages and saves host connection records. It also answers two host questions: the
 * next free host id, and whether merchant accounts still use a host. Each method wraps one stored
 * procedure, and hosts can be found by HostRefId, by HostId or by communication message format.
 * SaveHost sends every host setting to both insert and update and chooses between them by
 * HostRefId.
 */
using Dapper;
using SOLRANEX.Data;
using Common.DbPropertyLayer;
using Common.Constants;
using System;
using System.Collections.Generic;
using Common.Message.HostMessages;

namespace SOLRANEX.DBHelper
{
    public class HostsDBHelper
    {
        #region Parameter Constants
        static string CommunicationMessageFormatId = "@CommunicationMessageFormatId";
        static string HostRefId = "@HostRefId";
        #endregion

        /// <summary>
        /// Looks up a HostMaster rather than a Host, keyed by communication message format id.
        /// </summary>
        public static HostMaster GetHostMasterByMessageFormat(int communicationMessageFormatId)
        {
            var parameters = new DynamicParameters();
            parameters.Add(CommunicationMessageFormatId, communicationMessageFormatId);
            return DataAccessDapper.SelectSingleObject<HostMaster>(true, Procedures.solranex_HostMasterSelectByMessageFormat.ToString(), parameters);
        }

        /// <summary>A host record by its reference id.</summary>
        public static Host GetHost(long hostRefId)
        {
            var parameters = new DynamicParameters();
            parameters.Add(HostRefId, hostRefId);
            return DataAccessDapper.SelectSingleObject<Host>(false, Procedures.solranex_HostSelect.ToString(), parameters);
        }

        /// <summary>All host records (the middleware builds one communicator per enabled host).</summary>
        public static List<Host> GetAllHosts()
        {
            // Takes no parameters; every row the procedure returns becomes a Host.
            return DataAccessDapper.SelectList<Host>(false, Procedures.solranex_HostSelectAll.ToString());
        }

        /// <summary>A host record by its host id (the id the host orders of the banks name).</summary>
        public static Host GetHostByHostId(int hostId)
        {
            var parameters = new DynamicParameters();
            parameters.Add("@HostId", hostId);
            return DataAccessDapper.SelectSingleObject<Host>(false, Procedures.solranex_HostSelectByHostId.ToString(), parameters);
        }

        /// <summary>A page of the hosts of a bank (0: of any), gateways only (IsGetway true) or bank hosts only (false).</summary>
        public static List<SearchHost> SearchHosts(SearchHostReq request)
        {
            var parameters = new DynamicParameters();
            parameters.Add("@DisplayLength", request.DisplayLength);
            parameters.Add("@DisplayStart", request.DisplayStart);
            parameters.Add("@SortCol", request.SortCol);
            parameters.Add("@SortDir", request.SortDir);
            parameters.Add("@BankId", request.BankId);
            parameters.Add("@IsGetway", request.IsGetway);
            return DataAccessDapper.SelectList<SearchHost>(false, Procedures.solranex_HostSearch.ToString(), parameters);
        }

        /// <summary>Adds the host (no HostRefId yet) or updates the host of its HostRefId; answers its HostRefId.</summary>
        public static int SaveHost(Host host)
        {
            // The same 27 parameters go to both procedures, including the SSL certificate, the
            // timeouts and the API credentials. An update therefore sends every field as the
            // object holds it, so a caller should start from the full stored host rather than a
            // partly filled one.
            var parameters = new DynamicParameters();
            parameters.Add("@HostId", host.HostId);
            parameters.Add("@HostName", host.HostName);
            parameters.Add("@BankId", host.BankId);
            parameters.Add("@CommunicationMessageFormatId", host.CommunicationMessageFormatId);
            parameters.Add("@CommuncationMessageTypeId", host.CommuncationMessageTypeId);
            parameters.Add("@ServerIP", host.ServerIP);
            parameters.Add("@ServerPort", host.ServerPort);
            parameters.Add("@IsSSLEnabled", host.IsSSLEnabled);
            parameters.Add("@SslCertContent", host.SslCertContent);
            parameters.Add("@SslCertFile", host.SslCertFile);
            parameters.Add("@IsMaster", host.IsMaster);
            parameters.Add("@IsEnabled", host.IsEnabled);
            parameters.Add("@IsMiGSEnabled", host.IsMiGSEnabled);
            parameters.Add("@ManualCheckStatus", host.ManualCheckStatus);
            parameters.Add("@MomoPaySMSVersion", host.MomoPaySMSVersion);
            parameters.Add("@MoMoPayTargetEnvironment", host.MoMoPayTargetEnvironment);
            parameters.Add("@CorrelationId", host.CorrelationId);
            parameters.Add("@MessageLengthHeaderSize", host.MessageLengthHeaderSize);
            parameters.Add("@ConnectionTimeout", host.ConnectionTimeout);
            parameters.Add("@ReadTimeout", host.ReadTimeout);
            parameters.Add("@WriteTimeout", host.WriteTimeout);
            parameters.Add("@APIUserId", host.APIUserId);
            parameters.Add("@APIUserPassword", host.APIUserPassword);
            parameters.Add("@ClientId", host.ClientId);
            parameters.Add("@ClientSecret", host.ClientSecret);
            parameters.Add("@CountryCode", host.CountryCode);
            parameters.Add("@SubscriptionKey", host.SubscriptionKey);
            // A Host with HostRefId 0 goes to the insert procedure. One with HostRefId 12 also
            // sends @HostRefId 12 and goes to the update. Either result is converted with
            // Convert.ToInt32.
            if (host.HostRefId > 0)
            {
                parameters.Add(HostRefId, host.HostRefId);
                return Convert.ToInt32(DataAccessDapper.ExecuteScalar(false, Procedures.solranex_HostUpdate.ToString(), parameters));
            }
            return Convert.ToInt32(DataAccessDapper.ExecuteScalar(false, Procedures.solranex_HostInsert.ToString(), parameters));
        }

        /// <summary>The next host id no host has.</summary>
        public static int GetAvailableHostId()
        {
            // Takes no parameters; the procedure's scalar is converted with Convert.ToInt32.
            return Convert.ToInt32(DataAccessDapper.ExecuteScalar(false, Procedures.solranex_HostGetAvailableHostId.ToString()));
        }

        /// <summary>Whether merchants of the bank have (not deleted) accounts on the host.</summary>
        public static bool IsHostAttachedToMerchant(long bankId, int hostRefId)
        {
            // The check is narrowed by both bank and host, and the procedure's scalar is read as a
            // bool through Convert.ToBoolean.
            var parameters = new DynamicParameters();
            parameters.Add("@BankId", bankId);
            parameters.Add(HostRefId, hostRefId);
            return Convert.ToBoolean(DataAccessDapper.ExecuteScalar(false, Procedures.solranex_HostValidateWithMerchant.ToString(), parameters));
        }
    }
}
