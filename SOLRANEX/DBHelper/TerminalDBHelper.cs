/*
 * Reads and writes terminal records through stored procedures. Each public method packs its
 * arguments into a Dapper DynamicParameters bag and takes a procedure name from the Procedures
 * enum by its ToString text. It then makes one DataAccessDapper call for a single row, a list, an
 * existence check, a scalar or a non-query. Every read passes true as the first argument of that
 * call and every write passes false. SaveTerminal is the only method that flattens a whole
 * Terminal, through the private insert or update builder chosen by NodeId, and those builders are
 * the only place where the static name fields are read.
 */
using Common.Constants;
using Common.DbPropertyLayer;
using Common.Message;
using Dapper;
using SOLRANEX.Data;
using SOLRANEX.Utilities;
using System;
using System.Collections.Generic;

namespace SOLRANEX.DBHelper
{
    /// <summary>
    /// Stateless helper: every method builds a fresh parameter bag for each call, so no call
    /// depends on another having run first.
    /// </summary>
    public static class TerminalDBHelper
    {
        /// <summary>
        /// Parameter names for the stored procedures, each carrying its "@" prefix. They are read
        /// only by WrapeObjectUpdate, WrapeObjectInsert and WrapeObjectAssignToAppVersion. The
        /// query methods further down type their names as literals instead, so renaming a field
        /// here changes only what those builders send.
        /// </summary>
        static string NodeId = "@NodeId",
              TerminalID = "@TerminalID",
              ApplicationVersionId = "@ApplicationVersionId",
              ConfigurationProfile_Id = "@ConfigurationProfile_Id",
              TerminalTemplateId = "@TerminalTemplateId",
              IsUpdated = "@IsUpdated",
              LastUpdate = "@LastUpdate",
              IsUpdateNow = "@IsUpdateNow",
              UpdateStartDate = "@UpdateStartDate",
              UpdateTimeFrom = "@UpdateTimeFrom",
              UpdateTimeTo = "@UpdateTimeTo",
              Status = "@Status",
              WalletAccountId = "@WalletAccountId",
              DeployDate = "@DeployDate",
              BankId = "@BankId",
              TerminalTypeId = "@TerminalTypeId",
              WT_Domain = "@WT_Domain",
              WT_PublicKey = "@WT_PublicKey",
              Name = "@Name",
              IsDeleted = "@IsDeleted",
              WT_HostRefId = "@WT_HostRefId",
              DigQRNodeId = "@DigQRNodeId",
              IsCard = "@IsCard",
              IsTahweel = "@IsTahweel",
              IsMVisa = "@IsMVisa",
              IsPayOnDelivery = "@IsPayOnDelivery",
              mVisaAccountId = "@mVisaAccountId",
              SuspendmVisa = "@SuspendmVisa",
              SuspendTahweel = "@SuspendTahweel",
              TerminalEmail = "@TerminalEmail",
              AcquirerTerminalId = "@AcquirerTerminalId",
              Token = "@Token",
              SID = "@SID",
              AllowRefund = "@AllowRefund",
              Lang = "@Lang",
              Lat = "@Lat",
              IsDefaultTerminal = "@IsDefaultTerminal",
              BulkTerminalMasterId = "@BulkTerminalMasterId",
              YallaPay = "@YallaPay",
              TerminalGroup = "@TerminalGroup",
              EnableMoto = "@EnableMoto";
         

        /// <summary>
        /// Returns the highest terminal id that the solranex_GetMaxTerminalId procedure reports, as
        /// a decimal.
        /// </summary>
        public static Decimal GetMaxTerminalId()
        {
            // The scalar is turned into text and parsed again with TryParse under the current
            // culture, so text that does not parse as a decimal leaves identityValue at its
            // default of 0 instead of throwing.
            decimal.TryParse(DataAccessDapper.ExecuteScalar(true, Procedures.solranex_GetMaxTerminalId.ToString()).ToString(), out decimal identityValue);
            return identityValue;
        }

        public static Terminal GetWebTerminalByQRNode(int nodeId)
        {
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("@QRNodeId", nodeId);
            return DataAccessDapper.SelectSingleObject<Terminal>(true, Procedures.solranex_GetTerminalByQRNodeId.ToString(), parameters);
        }

        /// <summary>
        /// Fetches one terminal by NodeId through solranex_TerminalSelect, the same procedure that
        /// GetAllTerminals calls with a null node id.
        /// </summary>
        public static Terminal GetTerminal(int nodeId)
        {
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("@NodeId", nodeId);
            return DataAccessDapper.SelectSingleObject<Terminal>(true, Procedures.solranex_TerminalSelect.ToString(), parameters);
        }

        /// <summary>
        /// Fetches one terminal by its decimal TerminalId; GetAllTerminalsByTerminalId calls the
        /// same procedure but maps every returned row into a list.
        /// </summary>
        public static Terminal GetTerminalByTerminalId(Decimal terminalId)
        {
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("@TerminalId", terminalId);
            return DataAccessDapper.SelectSingleObject<Terminal>(true, Procedures.solranex_TerminalSelectByTerminalId.ToString(), parameters);
        }

        /// <summary>
        /// Same lookup key as GetTerminalByTerminalId, but it calls a separate procedure and maps
        /// the row into a TerminalR2P.
        /// </summary>
        public static TerminalR2P GetTerminalR2PByTerminalId(Decimal terminalId)
        {
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("@TerminalId", terminalId);
            return DataAccessDapper.SelectSingleObject<TerminalR2P>(true, Procedures.solranex_TerminalR2PSelectByTerminalId.ToString(), parameters);
        }

        /// <summary>
        /// Lists the terminals of one merchant, keyed by the decimal merchant reference id.
        /// </summary>
        public static List<Terminal> GetAllTerminalsByMerchantRefId(Decimal MerchantRefId)
        {
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("@MerchantRefId", MerchantRefId);
            return DataAccessDapper.SelectList<Terminal>(true, Procedures.solranex_TerminalSelectByMerchantRefId.ToString(), parameters);
        }

        /// <summary>
        /// Returns the procedure's existence answer for a TerminalId through CheckExists, without
        /// loading the row.
        /// </summary>
        public static bool IsExistTerminalByTerminalId(Decimal terminalId)
        {
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("@TerminalId", terminalId);
            return DataAccessDapper.CheckExists(true, Procedures.solranex_TerminalIsExistByTerminalId.ToString(), parameters);
        }

        /// <summary>
        /// Existence check by name, narrowed to one bank: the same name sent with a different
        /// bankId is checked separately.
        /// </summary>
        public static bool IsExistTerminalByTerminalName(string terminalName, long bankId)
        {
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("@TerminalName", terminalName);
            parameters.Add("@BankId", bankId);
            return DataAccessDapper.CheckExists(true, Procedures.solranex_TerminalIsExistByTerminalName.ToString(), parameters);
        }

        /// <summary>
        /// Shares solranex_TerminalSelectByTerminalId with GetTerminalByTerminalId, so both see the
        /// same rows; use this form when more than one row may match.
        /// </summary>
        public static List<Terminal> GetAllTerminalsByTerminalId(Decimal terminalId)
        {
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("@TerminalId", terminalId);
            return DataAccessDapper.SelectList<Terminal>(true, Procedures.solranex_TerminalSelectByTerminalId.ToString(), parameters);
        }

        public static Terminal GetMerchantDigitalQRTerminal(int merchantRefId)
        {
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("@MerchantRefID", merchantRefId);
            return DataAccessDapper.SelectSingleObject<Terminal>(true, Procedures.solranex_GetMerchantDigitalQRTerminal.ToString(), parameters);
        }

        /// <summary>
        /// Variant of the merchant digital QR lookup that also sends a decimal TerminalId, so the
        /// procedure receives both keys.
        /// </summary>
        public static Terminal GetMerchantDigitalQRTerminalByTerminalID(int merchantRefId, decimal terminalId)
        {
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("@MerchantRefID", merchantRefId);
            parameters.Add("@TerminalId", terminalId);
            return DataAccessDapper.SelectSingleObject<Terminal>(true, Procedures.solranex_GetMerchantDigitalQRTerminalByTerminalID.ToString(), parameters);
        }

        /// <summary>
        /// Another merchant digital QR lookup that takes only the merchant id; it differs from
        /// GetMerchantDigitalQRTerminal only in the procedure it names.
        /// </summary>
        public static Terminal GetMerchantDigitalQRTerminalWithNoChannel(int merchantRefId)
        {
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("@MerchantRefID", merchantRefId);
            return DataAccessDapper.SelectSingleObject<Terminal>(true, Procedures.solranex_GetMerchantDigitalQRTerminalWithNoChannel.ToString(), parameters);
        }

        public static Terminal GetTerminalBymVisaAccountId(string accountId)
        {
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("@AccountId", accountId);
            return DataAccessDapper.SelectSingleObject<Terminal>(true, Procedures.solranex_GetTerminalBymVisaAccountId.ToString(), parameters);
        }

        /// <summary>
        /// Reuses solranex_TerminalSelect, the procedure behind GetTerminal, but reads a list.
        /// </summary>
        public static List<Terminal> GetAllTerminals()
        {
            // A typed null int? is bound here, so @NodeId is sent as a database null rather than
            // left out; the call differs from GetTerminal only in this value and in reading a
            // list.
            int? nodeId = null;
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("@NodeId", nodeId);
            return DataAccessDapper.SelectList<Terminal>(true, Procedures.solranex_TerminalSelect.ToString(), parameters);
        }

        /// <summary>
        /// Returns only the terminal ids as decimals.
        /// </summary>
        public static List<decimal> GetAllTerminalsIds()
        {
            // The bag stays empty because the procedure takes no inputs, yet it is still passed to
            // SelectList.
            DynamicParameters parameters = new DynamicParameters();
            return DataAccessDapper.SelectList<decimal>(true, Procedures.solranex_TerminalSelectIds.ToString(), parameters);
        }

        /// <summary>
        /// Filters a merchant's terminals by type.
        /// </summary>
        public static List<Terminal> GetAllTerminalsByMerchantAndTerminalTypeName(int merchantRefId, TerminalTypes terminalType)
        {
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("@MerchantRefID", merchantRefId);
            // The TerminalTypes enum is cast to its int value before binding, so the procedure
            // receives the numeric type id and not the member name.
            parameters.Add("@terminalTypeId", (int)terminalType);
            return DataAccessDapper.SelectList<Terminal>(true, Procedures.solranex_GetAllTerminalByMerchantAndTerminalTypeName.ToString(), parameters);
        }

        /// <summary>
        /// Both dates are nullable and are bound as given, so a missing start or end date reaches
        /// the procedure as a database null together with the bank id.
        /// </summary>
        public static List<TerminalActvity> GetAllTerminalsWithActivities(long bankId, DateTime? startDate, DateTime? endDate)
        {
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("@BankId", bankId);
            parameters.Add("@startDate", startDate);
            parameters.Add("@endDate", endDate);
            return DataAccessDapper.SelectList<TerminalActvity>(true, Procedures.solranex_TerminalActivitySelect.ToString(), parameters);
        }

        public static List<Terminal> GetAllTerminalsByAppVersion(long version)
        {
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("@AppVersionId", version);
            return DataAccessDapper.SelectList<Terminal>(true, Procedures.solranex_TerminalSelectByAppVersion.ToString(), parameters);
        }

        /// <summary>
        /// Lists every terminal of one bank.
        /// </summary>
        public static List<Terminal> GetAllTerminalsByBank(long bankId)
        {
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("@bankId", bankId);
            return DataAccessDapper.SelectList<Terminal>(true, Procedures.SOLRANEX_TerminalSelectByBank.ToString(), parameters);
        }

        public static List<Terminal> GetAllTerminalsByBankAndInvetoryAllowed(long bankId, bool invetoryAllowed)
        {
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("@bankId", bankId);
            parameters.Add("@invetoryAllowed", invetoryAllowed);
            return DataAccessDapper.SelectList<Terminal>(true, Procedures.SOLRANEX_TerminalSelectByBankAndInvetoryAllowed.ToString(), parameters);
        }

        /// <summary>
        /// Sets both suspension flags for a merchant's digital QR terminal in one call; each flag
        /// is sent as given, so passing false for one of them sends false for that service too.
        /// </summary>
        public static void SuspendServiceDigitalQRTerminalByMerchantRefId(int merchantRefId, bool isSuspendmVisa, bool isSuspendTahweel)
        {
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("@MerchantRefID", merchantRefId);
            parameters.Add("@SuspendmVisa", isSuspendmVisa);
            parameters.Add("@SuspendTahweel", isSuspendTahweel);

            // The result of ExecuteNoneQuery is dropped here, so callers cannot learn whether any
            // row changed, unlike the delete methods that return it.
            DataAccessDapper.ExecuteNoneQuery(false, Procedures.solranex_SuspendServiceDigitalQRTerminalByMerchantRefId.ToString(), parameters);
        }

        /// <summary>
        /// Builds the filtered, paged and sorted terminal search from a request object and maps the
        /// rows into SearchTerminal.
        /// </summary>
        public static List<SearchTerminal> SearchTerminal(Common.Message.TerminalMessages.SearchTerminalReq request)
        {
            DynamicParameters parameters = new DynamicParameters();
            // The first four values carry paging and sort settings from the request unchanged; the
            // code does no range check or default here.
            parameters.Add("@DisplayLength", request.DisplayLength);
            parameters.Add("@DisplayStart", request.DisplayStart);
            parameters.Add("@SortCol", request.SortCol);
            parameters.Add("@SortDir", request.SortDir);

            // Every filter field is bound even when it is empty, so the procedure gets the full
            // set of 16 filters on each call.
            parameters.Add("@BankId", request.BankId);
            parameters.Add("@IsUpdated", request.IsUpdated);
            parameters.Add("@MerchantRefID", request.MerchantRefId);
            parameters.Add("@AppVersionId", request.AppVersionId);
            parameters.Add("@TerminalSerial", request.TerminalSerial);
            parameters.Add("@NodeId", request.NodeId);
            parameters.Add("@TerminalID", request.TerminalId);
            parameters.Add("@LastUpdate", request.LastUpdate);
            parameters.Add("@AcquirerId", request.AcquirerId);
            parameters.Add("@MerchantBranchId", request.MerchantBranchId);
            parameters.Add("@TerminalTypeId", request.TerminalTypeId);
            parameters.Add("@AggregatorId", request.AggregatorId);
            parameters.Add("@TerminalName", request.TerminalName);
            parameters.Add("@BulkTerminalMasterId", request.BulkTerminalMasterId);
            parameters.Add("@CreationDateFrom", request.CreationDateFrom);
            parameters.Add("@CreationDateTo", request.CreationDateTo);

            // The same 20 parameters feed SearchTerminalGrid, so a filter added to one search
            // usually has to be added to the other as well.
            return DataAccessDapper.SelectList<SearchTerminal>(true, Procedures.solranex_TerminalSearch.ToString(), parameters);
        }


        /// <summary>
        /// Twin of SearchTerminal with the same request and the same 20 bindings; only the
        /// procedure and the row type SearchTerminalGrid differ.
        /// </summary>
        public static List<SearchTerminalGrid> SearchTerminalGrid(Common.Message.TerminalMessages.SearchTerminalReq request)
        {
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("@DisplayLength", request.DisplayLength);
            parameters.Add("@DisplayStart", request.DisplayStart);
            parameters.Add("@SortCol", request.SortCol);
            parameters.Add("@SortDir", request.SortDir);

            parameters.Add("@BankId", request.BankId);
            parameters.Add("@IsUpdated", request.IsUpdated);
            parameters.Add("@MerchantRefID", request.MerchantRefId);
            parameters.Add("@AppVersionId", request.AppVersionId);
            parameters.Add("@TerminalSerial", request.TerminalSerial);
            parameters.Add("@NodeId", request.NodeId);
            parameters.Add("@TerminalID", request.TerminalId);
            parameters.Add("@LastUpdate", request.LastUpdate);
            parameters.Add("@AcquirerId", request.AcquirerId);
            parameters.Add("@MerchantBranchId", request.MerchantBranchId);
            parameters.Add("@TerminalTypeId", request.TerminalTypeId);
            parameters.Add("@AggregatorId", request.AggregatorId);
            parameters.Add("@TerminalName", request.TerminalName);
            parameters.Add("@BulkTerminalMasterId", request.BulkTerminalMasterId);
            parameters.Add("@CreationDateFrom", request.CreationDateFrom);
            parameters.Add("@CreationDateTo", request.CreationDateTo);

            return DataAccessDapper.SelectList<SearchTerminalGrid>(true, Procedures.solranex_TerminalSearch_Grid.ToString(), parameters);
        }

        /// <summary>
        /// Deletes by the entity's NodeId alone; no other field of the Terminal is read, and the
        /// bool from ExecuteNoneQuery is returned unchanged.
        /// </summary>
        public static bool DeleteTerminal(Terminal entity)
        {
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("@NodeId", entity.NodeId);
            return DataAccessDapper.ExecuteNoneQuery(false, Procedures.solranex_TerminalDelete.ToString(), parameters);
        }

        /// <summary>
        /// Removes the terminals linked to a digital QR node id, returning the bool from
        /// ExecuteNoneQuery.
        /// </summary>
        public static bool DeleteDigitalQRRelativeTerminals(int digQrNodeId)
        {
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("@digQRNodeId", digQrNodeId);
            return DataAccessDapper.ExecuteNoneQuery(false, Procedures.solranex_TerminalDigitalQRDeleteRelativeTerminals.ToString(), parameters);
        }

        /// <summary>
        /// Same input as DeleteDigitalQRRelativeTerminals, but it calls the separate "FormVisa"
        /// procedure.
        /// </summary>
        public static bool DeleteDigitalQRRelativeTerminalsFormVisa(int digQrNodeId)
        {
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("@digQRNodeId", digQrNodeId);
            return DataAccessDapper.ExecuteNoneQuery(false, Procedures.solranex_TerminalDigitalQRDeleteRelativeTerminalsFormVisa.ToString(), parameters);
        }


        /// <summary>
        /// Deletes a digital QR terminal and needs both the merchant reference id and the node id.
        /// </summary>
        public static bool DeleteDigitalQRTerminal(int merchantRefId, int nodeId)
        {
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("@merchantRefId", merchantRefId);
            parameters.Add("@nodeId", nodeId);
            return DataAccessDapper.ExecuteNoneQuery(false, Procedures.solranex_TerminalDigitalQRDelete.ToString(), parameters);
        }

        /// <summary>
        /// Looks up a terminal by the acquirer's string id within one bank, so the same acquirer id
        /// can resolve differently for another bankId.
        /// </summary>
        public static Terminal GetTerminalByAcquirerTerminalId(string AcquirerTerminalId, long bankId)
        {
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("@AcquirerTerminalId", AcquirerTerminalId);
            parameters.Add("@BankId", bankId);
            return DataAccessDapper.SelectSingleObject<Terminal>(true, Procedures.solranex_GetTerminalByAcquirerTerminalId.ToString(), parameters);
        }

        /// <summary>
        /// Returns one default terminal for a merchant; which row is chosen when several qualify is
        /// up to the procedure.
        /// </summary>
        public static Terminal GetOneDefaultTerminalByMerchantRefId(decimal MerchantRefId)
        {
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("@MerchantRefId", MerchantRefId);
            return DataAccessDapper.SelectSingleObject<Terminal>(true, Procedures.solranex_SelectOneDefaultTerminalByMerchantRefId.ToString(), parameters);
        }

        /// <summary>
        /// Single write path for a terminal: NodeId decides whether the row is updated or inserted,
        /// and the procedure's scalar reply becomes the int result.
        /// </summary>
        public static int SaveTerminal(Terminal entity)
        {
            // Stays -1 when entity is null, so -1 tells the caller that nothing was sent to the
            // database.
            int id = -1;
            if (entity != null)
            {
                // A positive NodeId marks an existing row. For example, NodeId 57 runs
                // solranex_TerminalUpdate, while 0 or any negative value runs
                // solranex_TerminalInsert.
                if (entity.NodeId > 0)
                {
                    DynamicParameters tspUpdateParameters = WrapeObjectUpdate(entity);
                    // Convert.ToInt32 narrows whatever scalar the procedure returns; a decimal
                    // reply is rounded to the nearest int, with ties going to the even number.
                    id = Convert.ToInt32(DataAccessDapper.ExecuteScalar(false, Procedures.solranex_TerminalUpdate.ToString(), tspUpdateParameters));
                }
                else
                {
                    DynamicParameters tspInsertParameters = WrapeObjectInsert(entity);
                    // The insert bag carries no NodeId, so whatever the insert procedure returns
                    // as its scalar becomes the int result.
                    id = Convert.ToInt32(DataAccessDapper.ExecuteScalar(false, Procedures.solranex_TerminalInsert.ToString(), tspInsertParameters));
                }
            }

            return id;
        }

        /// <summary>
        /// Flattens a Terminal into 40 named parameters for the update procedure: every name field
        /// except IsDefaultTerminal, so an update never sends that flag.
        /// </summary>
        private static DynamicParameters WrapeObjectUpdate(Terminal objectModel)
        {
            var tspUpdateParameters = new DynamicParameters();

            tspUpdateParameters.Add(NodeId, objectModel.NodeId);
            tspUpdateParameters.Add(TerminalID, objectModel.TerminalId);
            tspUpdateParameters.Add(ApplicationVersionId, objectModel.ApplicationVersionId);
            tspUpdateParameters.Add(ConfigurationProfile_Id, objectModel.ConfigurationProfile_Id);
            tspUpdateParameters.Add(TerminalTemplateId, objectModel.TerminalTemplateId);
            tspUpdateParameters.Add(IsUpdated, objectModel.IsUpdated);
            tspUpdateParameters.Add(LastUpdate, objectModel.LastUpdate);
            tspUpdateParameters.Add(IsUpdateNow, objectModel.IsUpdateNow);
            tspUpdateParameters.Add(UpdateStartDate, objectModel.UpdateStartDate);
            tspUpdateParameters.Add(UpdateTimeFrom, objectModel.UpdateTimeFrom);
            tspUpdateParameters.Add(UpdateTimeTo, objectModel.UpdateTimeTo);
            tspUpdateParameters.Add(Status, objectModel.Status);
            tspUpdateParameters.Add(TerminalEmail, objectModel.TerminalEmail);
            tspUpdateParameters.Add(WalletAccountId, objectModel.WalletAccountId);
            tspUpdateParameters.Add(DeployDate, objectModel.DeployDate);
            tspUpdateParameters.Add(BankId, objectModel.BankId);
            tspUpdateParameters.Add(TerminalTypeId, objectModel.TerminalTypeId);
            tspUpdateParameters.Add(WT_Domain, objectModel.WT_Domain);
            tspUpdateParameters.Add(WT_PublicKey, objectModel.WT_PublicKey);
            tspUpdateParameters.Add(Name, objectModel.Name);
            tspUpdateParameters.Add(IsDeleted, objectModel.IsDeleted);
            tspUpdateParameters.Add(WT_HostRefId, objectModel.WT_HostRefId);
            tspUpdateParameters.Add(DigQRNodeId, objectModel.DigQRNodeId);
            tspUpdateParameters.Add(IsCard, objectModel.IsCard);
            tspUpdateParameters.Add(IsTahweel, objectModel.IsTahweel);
            tspUpdateParameters.Add(IsMVisa, objectModel.IsMVisa);
            tspUpdateParameters.Add(IsPayOnDelivery, objectModel.IsPayOnDelivery);
            tspUpdateParameters.Add(mVisaAccountId, objectModel.mVisaAccountId);
            tspUpdateParameters.Add(SuspendmVisa, objectModel.SuspendmVisa);
            tspUpdateParameters.Add(SuspendTahweel, objectModel.SuspendTahweel);
            tspUpdateParameters.Add(AcquirerTerminalId, objectModel.AcquirerTerminalId);
            tspUpdateParameters.Add(Token, objectModel.Token);
            tspUpdateParameters.Add(SID, objectModel.SID);
            tspUpdateParameters.Add(AllowRefund, objectModel.AllowRefund);
            tspUpdateParameters.Add(Lang, objectModel.Lang);
            tspUpdateParameters.Add(Lat, objectModel.Lat);
            tspUpdateParameters.Add(BulkTerminalMasterId, objectModel.BulkTerminalMasterId);
            tspUpdateParameters.Add(YallaPay, objectModel.YallaPay);
            tspUpdateParameters.Add(TerminalGroup, objectModel.TerminalGroup);
            tspUpdateParameters.Add(EnableMoto, objectModel.EnableMoto);

            return tspUpdateParameters;
        }

        /// <summary>
        /// Builds the 40 insert parameters: every name field except NodeId, which is the reverse of
        /// the update set. IsDefaultTerminal is sent only here.
        /// </summary>
        private static DynamicParameters WrapeObjectInsert(Terminal objectModel)
        {
            var tspInsertParameters = new DynamicParameters();

            tspInsertParameters.Add(TerminalID, objectModel.TerminalId);
            tspInsertParameters.Add(ApplicationVersionId, objectModel.ApplicationVersionId);
            tspInsertParameters.Add(ConfigurationProfile_Id, objectModel.ConfigurationProfile_Id);
            tspInsertParameters.Add(TerminalTemplateId, objectModel.TerminalTemplateId);
            tspInsertParameters.Add(IsUpdated, objectModel.IsUpdated);
            tspInsertParameters.Add(LastUpdate, objectModel.LastUpdate);
            tspInsertParameters.Add(IsUpdateNow, objectModel.IsUpdateNow);
            tspInsertParameters.Add(UpdateStartDate, objectModel.UpdateStartDate);
            tspInsertParameters.Add(UpdateTimeFrom, objectModel.UpdateTimeFrom);
            tspInsertParameters.Add(UpdateTimeTo, objectModel.UpdateTimeTo);
            tspInsertParameters.Add(Status, objectModel.Status);
            tspInsertParameters.Add(TerminalEmail, objectModel.TerminalEmail);
            tspInsertParameters.Add(WalletAccountId, objectModel.WalletAccountId);
            tspInsertParameters.Add(DeployDate, objectModel.DeployDate);
            tspInsertParameters.Add(BankId, objectModel.BankId);
            tspInsertParameters.Add(TerminalTypeId, objectModel.TerminalTypeId);
            tspInsertParameters.Add(WT_Domain, objectModel.WT_Domain);
            tspInsertParameters.Add(WT_PublicKey, objectModel.WT_PublicKey);
            tspInsertParameters.Add(Name, objectModel.Name);
            tspInsertParameters.Add(IsDeleted, objectModel.IsDeleted);
            tspInsertParameters.Add(WT_HostRefId, objectModel.WT_HostRefId);
            tspInsertParameters.Add(DigQRNodeId, objectModel.DigQRNodeId);
            tspInsertParameters.Add(IsCard, objectModel.IsCard);
            tspInsertParameters.Add(IsTahweel, objectModel.IsTahweel);
            // IsPayOnDelivery and IsMVisa are added in a different order than in the update
            // builder; Dapper binds by name, so the order has no effect.
            tspInsertParameters.Add(IsPayOnDelivery, objectModel.IsPayOnDelivery);
            tspInsertParameters.Add(IsMVisa, objectModel.IsMVisa);
            tspInsertParameters.Add(mVisaAccountId, objectModel.mVisaAccountId);
            tspInsertParameters.Add(SuspendmVisa, objectModel.SuspendmVisa);
            tspInsertParameters.Add(SuspendTahweel, objectModel.SuspendTahweel);
            tspInsertParameters.Add(AcquirerTerminalId, objectModel.AcquirerTerminalId);
            tspInsertParameters.Add(Token, objectModel.Token);
            tspInsertParameters.Add(SID, objectModel.SID);
            tspInsertParameters.Add(AllowRefund, objectModel.AllowRefund);
            tspInsertParameters.Add(Lang, objectModel.Lang);
            tspInsertParameters.Add(Lat, objectModel.Lat);
            tspInsertParameters.Add(IsDefaultTerminal, objectModel.IsDefaultTerminal);
            tspInsertParameters.Add(BulkTerminalMasterId, objectModel.BulkTerminalMasterId);
            tspInsertParameters.Add(YallaPay, objectModel.YallaPay);
            tspInsertParameters.Add(TerminalGroup, objectModel.TerminalGroup);
            tspInsertParameters.Add(EnableMoto, objectModel.EnableMoto);

            return tspInsertParameters;
        }

        /// <summary>
        /// Builds a six-field bag: the node id, the version and the four scheduling values. It is
        /// internal, so callers in the same assembly can send it to a procedure of their choice.
        /// </summary>
        internal static DynamicParameters WrapeObjectAssignToAppVersion(Terminal objectModel)
        {
            var tspUpdateParameters = new DynamicParameters();
            tspUpdateParameters.Add(NodeId, objectModel.NodeId);
            tspUpdateParameters.Add(ApplicationVersionId, objectModel.ApplicationVersionId);
            tspUpdateParameters.Add(IsUpdateNow, objectModel.IsUpdateNow);
            tspUpdateParameters.Add(UpdateStartDate, objectModel.UpdateStartDate);
            tspUpdateParameters.Add(UpdateTimeFrom, objectModel.UpdateTimeFrom);
            tspUpdateParameters.Add(UpdateTimeTo, objectModel.UpdateTimeTo);
            return tspUpdateParameters;
        }

    }

}
