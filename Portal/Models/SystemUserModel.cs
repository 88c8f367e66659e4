/*
 * Builds the current user from the claims SignInCookie puts in the forms ticket. When the
 * principal carries no authenticated ClaimsIdentity, every property stays at its default (null,
 * false, or the default SystemUserType). Otherwise the JSON profile claim is deserialized first,
 * because the role and merchant fall back to it when their own claims are absent. MerchantBranchId
 * and IsSystemAdmin are read from the stored profile on each access.
 */
using System;
using System.Security.Claims;
using System.Security.Principal;
using Common.Constants;
using Common.DbPropertyLayer;
using CTMS.Constants;
using Newtonsoft.Json;

namespace Portal.Models
{
    /// <summary>
    /// The signed-in user as the sign-in put him in the claims of CTMSCliamTypes: his profile (JSON of UserProfile),
    /// his kind (the role claim), merchant, bank currency and flags.
    /// </summary>
    public class SystemUserModel
    {
        public SystemUserModel(IPrincipal principal)
        {
            // Takes the identity of a ClaimsPrincipal, or else any principal whose Identity is
            // itself a ClaimsIdentity.
            var identity = (principal as ClaimsPrincipal)?.Identity as ClaimsIdentity ?? principal?.Identity as ClaimsIdentity;
            if (identity == null || !identity.IsAuthenticated)
                return;

            var profile = identity.FindFirst(CTMSCliamTypes.Profile)?.Value;
            // A missing or empty profile claim leaves Profile null; MerchantBranchId and
            // IsSystemAdmin then give null and false.
            Profile = string.IsNullOrEmpty(profile) ? null : JsonConvert.DeserializeObject<UserProfile>(profile);

            var role = identity.FindFirst(identity.RoleClaimType)?.Value ?? Profile?.UserType;
            // An unparseable or missing role leaves UserType at the enum's default value.
            if (Enum.TryParse(role, out SystemUserType userType))
                UserType = userType;

            // A claim "12" gives 12; a missing or non-numeric claim falls back to the profile's
            // MerchantRefId, which is null when there is no profile.
            MerchantRefID = int.TryParse(identity.FindFirst(CTMSCliamTypes.MerchantRefID)?.Value, out var merchantRefId) ? merchantRefId : Profile?.MerchantRefId;
            MerchantName = identity.FindFirst(CTMSCliamTypes.MerchantName)?.Value;
            BankCurrency = identity.FindFirst(CTMSCliamTypes.BankCurrency)?.Value;
            SessionId = identity.FindFirst(CTMSCliamTypes.SessionId)?.Value;
            AuditId = identity.FindFirst(CTMSCliamTypes.AuditId)?.Value;
            IsAggregator = Flag(identity, CTMSCliamTypes.IsAggregator);
            IsParent = Flag(identity, CTMSCliamTypes.IsParent);
            IsBulkR2P = Flag(identity, CTMSCliamTypes.IsBulkR2P);
        }

        public UserProfile Profile { get; }

        public SystemUserType UserType { get; }

        public int? MerchantRefID { get; }

        public long? MerchantBranchId => Profile?.MerchantBranchId;

        public string MerchantName { get; }

        public string BankCurrency { get; }

        public string SessionId { get; }

        public string AuditId { get; }

        public bool IsAggregator { get; }

        public bool IsParent { get; }

        public bool IsBulkR2P { get; }

        /// <summary>The user's merchant may send request-to-pay in bulk (claim IsBulkR2P).</summary>
        public bool MerchantIsR2P => IsBulkR2P;

        /// <summary>The system's own administrators, who see the data of every bank.</summary>
        public bool IsSystemAdmin => Profile != null && !Profile.BankId.HasValue
            && (UserType == SystemUserType.Admin || UserType == SystemUserType.SuperAdmin || UserType == SystemUserType.AccountingAdmin);

        private static bool Flag(ClaimsIdentity identity, string type)
        {
            // Only a claim parsing as true gives true. A missing claim, "False" or any unparseable
            // text give false, so IsAggregator, written only when true, reads false otherwise.
            return bool.TryParse(identity.FindFirst(type)?.Value, out var value) && value;
        }
    }
}
