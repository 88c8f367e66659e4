/*
 * Checks that UpdateServiceList refuses a terminal's request when its secure hash does not match
 * or when it repeats a local date-time already logged for that terminal. The constructor turns on
 * the global SecureHashEnabled parameter, inserting it if it is absent, reloads the parameters and
 * inserts a terminal with a random id. Dispose removes the terminal's log rows and the terminal,
 * then restores or deletes the parameter and reloads again. xUnit creates a new instance for each
 * test, so every test gets its own terminal and has the setting switched on and restored around
 * it. SignedRequest builds a request and signs three of its fields.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data.SqlClient;
using Common.Constants;
using Common.DbPropertyLayer;
using Common.Message.BEEMessages;
using Framework.Manager;
using SOLRANEX.CubeManagement;
using SOLRANEX.DBHelper;
using SOLRANEX.Security;
using Xunit;

namespace SOLRANEX.Tests
{
    /// <summary>
    /// A terminal's request to the Cube (UpdateServiceList) is refused when its secure hash does not match or when it
    /// repeats the local date-time of a request the terminal already sent. Runs on the SQL Server stand-in.
    /// </summary>
    public class CubeRequestSecurityTests : IDisposable
    {
        /// <summary>
        /// Next(9999999) returns 0 to 9999998, so the id falls between 70000000 and 79999998. It is
        /// a decimal and is written with format "0", so the terminal id string has no decimal
        /// point.
        /// </summary>
        private readonly decimal terminalId = 70000000 + new Random().Next(9999999);
        private readonly int nodeId;
        /// <summary>
        /// Holds the global SecureHashEnabled value from before the test, or null if there was no
        /// such row or its value was null; when it is null, Dispose deletes the row instead of
        /// restoring it.
        /// </summary>
        private readonly string previousSecureHashEnabled;

        public CubeRequestSecurityTests()
        {
            // BankId IS NULL selects the system-wide row rather than a bank's own one.
            previousSecureHashEnabled = (string)Scalar("SELECT ParamValue FROM ConfParameter WHERE BankId IS NULL AND ParamKey = 'SecureHashEnabled'");
            Execute(previousSecureHashEnabled == null
                ? "INSERT INTO ConfParameter (ParamKey, ParamValue, IsSystem) VALUES ('SecureHashEnabled', 'true', true)"
                : "UPDATE ConfParameter SET ParamValue = 'true' WHERE BankId IS NULL AND ParamKey = 'SecureHashEnabled'");
            // Refreshes the parameters that SysConfigurationManager holds, so the changed row
            // takes effect for operations in this process.
            SysConfigurationManager.ReloadAllConfParameters();
            // The insert returns the generated NodeId, which the seeded log row and the clean-up
            // both use.
            nodeId = Convert.ToInt32(Scalar("INSERT INTO Terminal (TerminalId, Name, Status) VALUES (" + terminalId + ", 'Replay test', 1) RETURNING NodeId"));
        }

        public void Dispose()
        {
            // Removes every communication-log row for this terminal, both the seeded one and any
            // the operation wrote, before the terminal itself is deleted.
            Execute("DELETE FROM CommunicationLog WHERE TerminalNodeId = " + nodeId);
            Execute("DELETE FROM Terminal WHERE NodeId = " + nodeId);
            Execute(previousSecureHashEnabled == null
                ? "DELETE FROM ConfParameter WHERE BankId IS NULL AND ParamKey = 'SecureHashEnabled'"
                : "UPDATE ConfParameter SET ParamValue = '" + previousSecureHashEnabled + "' WHERE BankId IS NULL AND ParamKey = 'SecureHashEnabled'");
            SysConfigurationManager.ReloadAllConfParameters();
        }

        private static object Scalar(string sql)
        {
            using (var connection = new SqlConnection(ConfigurationManager.ConnectionStrings["Cube2"].ConnectionString))
            using (var command = new SqlCommand(sql, connection))
            {
                connection.Open();
                var value = command.ExecuteScalar();
                // ExecuteScalar gives null when there are no rows and DBNull.Value for a null
                // column, and both come back from here as null.
                return value == DBNull.Value ? null : value;
            }
        }

        private static void Execute(string sql)
        {
            // Runs the statement through Scalar and discards any returned value.
            Scalar(sql);
        }

        private BEEServicesListReq SignedRequest(string dateTimeLocalTrxn)
        {
            var request = new BEEServicesListReq
            {
                CardAcceptorIDcode = "1000001",
                CardAcceptorTerminalID = terminalId.ToString("0"),
                DateTimeLocalTrxn = dateTimeLocalTrxn,
                MessageTypeID = "0800",
                ProcessingCode = "990000"
            };
            // The hash covers only the terminal id, the local date-time and the message type,
            // joined by ComposeData and keyed with the terminal secret. Changing any of these
            // three after signing makes the hash mismatch, as the first test does.
            request.SecureHash = SecureHash.GenerateSecureHash(new Dictionary<string, string>
            {
                { MwServerConstants.CardAcceptorTerminalID, request.CardAcceptorTerminalID },
                { MwServerConstants.DateTimeLocalTrxn, request.DateTimeLocalTrxn },
                { MwServerConstants.MessageTypeID, request.MessageTypeID }
            }.ComposeData(), MwServerConstants.TerminalSecretKey);
            return request;
        }

        private static void AssertRefusedAsInvalid(BEEServicesListRes response)
        {
            // A refusal appears as the numeric value of BusinessError, written as a string, in
            // ActionCode, together with a status that is not blank.
            Assert.Equal(((int)ActionCodeEnum.BusinessError).ToString(), response.ActionCode);
            Assert.False(string.IsNullOrWhiteSpace(response.status));
        }

        [Fact]
        public void UpdateServiceList_refuses_a_request_whose_secure_hash_does_not_match()
        {
            // The two calls use different date-times so that the second is not refused as a repeat
            // of the first.
            var forged = SignedRequest("0305150409");
            // The message type is changed after signing, so the hash no longer matches the fields
            // it covers.
            forged.MessageTypeID = "0200";
            AssertRefusedAsInvalid(new UpdateServiceList().ExecuteOperation(forged));

            // the same request correctly signed passes validation and goes on to the merchant's check
            var signed = new UpdateServiceList().ExecuteOperation(SignedRequest("0305150410"));
            // A null ActionCode and status show that validation recorded no refusal.
            Assert.Null(signed.ActionCode);
            Assert.Null(signed.status);
        }

        [Fact]
        public void UpdateServiceList_refuses_a_replayed_request()
        {
            // Seeds a log entry with the same terminal, date-time and service name as the request
            // below, so that request counts as one the terminal has already sent.
            CommunicationLogDBHelper.SaveCommunicationLog(new CommunicationLog
            {
                TerminalNodeId = nodeId,
                RequestDateTime = "0305150409",
                ServiceName = "UpdateServiceList"
            });

            // The request is signed correctly, so it passes the hash check and the refusal comes
            // from the logged date-time.
            AssertRefusedAsInvalid(new UpdateServiceList().ExecuteOperation(SignedRequest("0305150409")));
        }
    }
}
