/*
 * Runs the configuration-parameter operations in process and checks what they answer. Each test
 * builds a FetchConfParam or SaveConfParam with the shared admin profile, calls ExecuteOperation
 * and checks Success, Errors and the returned data. Two tests send requests that lack their
 * required fields. One test tries to save each of two system-mode keys. The last test saves an
 * encrypted parameter to the configured database, reads it back by id and by key, and leaves the
 * row in place.
 */
using System;
using Common.Constants;
using Common.DbPropertyLayer;
using Common.Message.ConfParamaterMessages;
using Framework.Definitions;
using Framework.Manager;
using SOLRANEX.ConfParamaterManagement;
using SOLRANEX.DBHelper;
using Xunit;

namespace SOLRANEX.Tests
{
    /// <summary>The configuration-parameter operations run as the Cube runs them, for a signed-in user.</summary>
    public class ConfParamTests
    {
        /// <summary>
        /// Shared by all tests and set as CurrentUserProfile on every operation; only UserId and
        /// UserName are filled, so every other profile field keeps its default.
        /// </summary>
        private static readonly UserProfile Admin = new UserProfile { UserId = 1, UserName = "admin" };

        [Fact]
        public void FetchConfParam_refuses_a_request_with_neither_id_nor_key()
        {
            // The request has neither Id nor ParamKey set, so the operation must fail before it
            // looks anything up, which is why ConfParam is expected to stay null.
            var response = new FetchConfParam { CurrentUserProfile = Admin }.ExecuteOperation(new FetchConfParamReq());

            Assert.Equal(SuccessEnum.Failure, response.Success);
            // Errors is compared as a whole sequence, so exactly one error must come back and an
            // extra one fails the test. The save test below expects
            // MwServerConstants.InvalidRequest instead, because the two operations report from
            // different constant sets.
            Assert.Equal(new[] { BusinessExceptionConstants.InvalidRequest }, response.Errors);
            Assert.Null(response.ConfParam);
        }

        [Fact]
        public void SaveConfParam_refuses_a_request_without_a_parameter()
        {
            var response = new SaveConfParam { CurrentUserProfile = Admin }.ExecuteOperation(new SaveConfParamReq());

            Assert.Equal(SuccessEnum.Failure, response.Success);
            Assert.Equal(new[] { MwServerConstants.InvalidRequest }, response.Errors);
        }

        [Theory]
        [InlineData(ConfParameterConstants.MaintenanceMode)]
        [InlineData(ConfParameterConstants.IsSettlementMode)]
        public void SaveConfParam_does_not_let_a_portal_user_switch_the_system_mode(string key)
        {
            // "false" keeps the system running even if the guard were gone and the save went through
            var request = new SaveConfParamReq { ConfParameter = new ConfParameter { ParamKey = key, ParamValue = "false", IsSystem = true } };

            // IsSystem is true and the value is harmless, so the only reason left for a refusal is
            // the key itself.
            var response = new SaveConfParam { CurrentUserProfile = Admin }.ExecuteOperation(request);

            Assert.Equal(SuccessEnum.Failure, response.Success);
            Assert.Equal(0, response.Id);
            var error = Assert.Single(response.Errors);
            // Formatting the template with an empty argument and trimming leaves its fixed leading
            // text, so this check holds for any key; the next assertion checks that the key was
            // written into the message.
            Assert.StartsWith(string.Format(MwServerConstants.InvalidUpdateSystemMode, string.Empty).Trim(), error);
            Assert.Contains(key, error);
        }

        [Fact]
        public void A_parameter_saved_encrypted_is_read_back_masked_and_the_system_still_reads_its_value()
        {
            // A GUID in "N" format is 32 hex digits with no dashes, which keeps the key unique
            // across runs even though the row is never removed.
            var key = "TestSecret_" + Guid.NewGuid().ToString("N");
            var save = new SaveConfParam { CurrentUserProfile = Admin }.ExecuteOperation(new SaveConfParamReq
            {
                ConfParameter = new ConfParameter { ParamKey = key, ParamValue = "sftp-P@ss 1", IsEncrypted = true, Description = "test" }
            });
            // The failure message joins Errors so that a failed save shows why it failed; the ??
            // covers a null error list.
            Assert.True(save.Success == SuccessEnum.Success, string.Join("; ", save.Errors ?? new System.Collections.Generic.List<string>()));
            Assert.True(save.Id > 0);

            var fetch = new FetchConfParam { CurrentUserProfile = Admin }.ExecuteOperation(new FetchConfParamReq { Id = save.Id });

            Assert.Equal(SuccessEnum.Success, fetch.Success);
            Assert.Equal(key, fetch.ConfParam.ParamKey);
            Assert.True(fetch.ConfParam.IsEncrypted);
            // For an encrypted parameter, the fetch returns MaskData.DefaultMask in place of the
            // value, and the lookup by key below does the same.
            Assert.Equal(MaskData.DefaultMask, fetch.ConfParam.ParamValue);
            var byKey = new FetchConfParam { CurrentUserProfile = Admin }.ExecuteOperation(new FetchConfParamReq { ParamKey = key });
            Assert.Equal(save.Id, byKey.ConfParam.Id);
            Assert.Equal(MaskData.DefaultMask, byKey.ConfParam.ParamValue);
            // Reading the row directly shows that the stored value differs from the plaintext,
            // while SysConfigurationManager still returns the plaintext to the system.
            Assert.NotEqual("sftp-P@ss 1", ConfParamDBHelper.GetConfParameter(save.Id).ParamValue);
            Assert.Equal("sftp-P@ss 1", SysConfigurationManager.GetConfParameterValue(key));
        }
    }
}
