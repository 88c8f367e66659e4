/*
 * Turns the drop-down parameters of the portal's screens into a FetchLookupReq and sends it
 * through the request-taking GetLookup (Lookup/Fetch) or GetLookupWithSerach
 * (Lookup/FetchWithSearch). Every list-returning overload passes the reply to WithFirstElement.
 * WithFirstElement copes with a missing reply and can put a placeholder choice first.
 */
using System.Collections.Generic;
using System.Linq;
using Common.Constants;
using Common.DbPropertyLayer;
using Common.Message.LookupMessages;
using CTMS.Constants;
using Framework.Definitions;

namespace CommunicationHelper
{
    /// <summary>The lookup lists as the portal's drop-downs take them (Lookup/Fetch and Lookup/FetchWithSearch of the Cube).</summary>
    public partial class LookupManagementHelper
    {
        /// <summary>The list of the entity; a leading "Select..." choice stands for none with 0 unless told otherwise.</summary>
        public List<Lookup> GetLookup(LookupEntities entity, long? bankId = null, bool isFirstElementSelectString = false,
            bool isforsearchexpression = false, string firstElementSelectString = null, string firstElementValue = "0",
            int? merchantRefId = null, bool? enabled = null, int? terminaltypeId = null, bool? includeInConfig = null,
            long? parent1Id = null, long? parent2Id = null, bool? isPayOnDelivery = null, bool prependSelectOption = false,
            bool isAddSelect = false)
        {
            // BankId falls back to parent1Id, and TerminalTypeId falls back to parent2Id narrowed
            // to int. Both parents are also sent as themselves. Example: parent1Id 7, parent2Id 3
            // and no bankId give BankId 7 and TerminalTypeId 3.
            var request = new FetchLookupReq
            {
                Entity = entity,
                BankId = bankId ?? parent1Id, // the lists of a bank's items name the bank their first parent
                MerchantRefId = merchantRefId,
                Enabled = enabled,
                TerminalTypeId = terminaltypeId ?? (int?)parent2Id,
                IncludeInConfig = includeInConfig,
                Parent1Id = parent1Id,
                Parent2Id = parent2Id,
                IsPayOnDelivery = isPayOnDelivery
            };
            var response = GetLookup(request);
            // Any one of the three flags asks for the leading choice. Its value defaults to "0"
            // here, but if a caller passes null it becomes empty in WithFirstElement.
            return WithFirstElement(response?.Lookup, isFirstElementSelectString || prependSelectOption || isAddSelect,
                firstElementSelectString, firstElementValue);
        }

        /// <summary>The list in the form the search lists take (a support channel and merchant after the first-element choices).</summary>
        public List<Lookup> GetLookup(LookupEntities entity, long? bankId, bool withEmpyLine, bool isforsearchexpression,
            string emptyLineText, string defaultFirstValue, string defaultValue, bool? defaultBooleanValue1, SupportChannel supportChannel,
            int? merchantRefId = null, bool? defaultBooleanValue2 = null, bool? defaultBooleanValue3 = null)
        {
            // Only entity, bank, merchant and support channel reach this request. A negative
            // SupportChannel value is sent as null.
            var request = new FetchLookupReq
            {
                Entity = entity,
                BankId = bankId,
                MerchantRefId = merchantRefId,
                SupportChannel = (int)supportChannel < 0 ? (int?)null : (int)supportChannel
            };
            var response = GetLookup(request);
            // The leading choice takes defaultValue, or defaultFirstValue when defaultValue is
            // null. With both null its value is empty.
            return WithFirstElement(response?.Lookup, withEmpyLine, emptyLineText, defaultValue ?? defaultFirstValue);
        }

        /// <summary>A lookup list filtered by the request's search text (Lookup/FetchWithSearch of the Cube).</summary>
        public FetchLookupRes GetLookupWithSerach(FetchLookupReq request)
        {
            // This posts to FetchWithSearch instead of Fetch. The reply has the same
            // FetchLookupRes shape, so both paths end in WithFirstElement.
            return Post<FetchLookupRes>(Services.Lookup, LookupServiceActions.FetchWithSearch, request);
        }

        /// <summary>
        /// supportChannel defaults to (SupportChannel)(-1), which the request below sends as null.
        /// </summary>
        public List<Lookup> GetLookupWithSerach(LookupEntitiesWithSearch entity, long? bankId = null, bool withEmpyLine = false,
            bool isforsearchexpression = false, string emptyLineText = null, int? defaultIntValue = null, string defaultValue = null,
            bool? defaultBooleanValue1 = null, SupportChannel supportChannel = (SupportChannel)(-1), int? merchantRefId = null,
            bool? defaultBooleanValue2 = null, bool? defaultBooleanValue3 = null, string searchText = null,
            long? merchantBranchId = null, string searchTxt = null, string searchString = null, string serachExpression = null,
            string searchTextboxVal = null, string searchKey = null, bool? isAggregator = null, int? searchIdValue = null,
            long? parentId = null)
        {
            // MerchantRefId falls back to searchIdValue. SearchTxt takes the first non-null of the
            // six text parameters in the order written. Example: searchText null, searchTxt "ab"
            // and searchKey "cd" give "ab". An empty string counts as given and stops the
            // fallback.
            var request = new FetchLookupReq
            {
                EntityWithSearch = entity,
                BankId = bankId,
                Parent1Id = parentId,
                MerchantRefId = merchantRefId ?? searchIdValue,
                MerchantBranchId = merchantBranchId,
                SupportChannel = (int)supportChannel < 0 ? (int?)null : (int)supportChannel,
                IsAggregator = isAggregator,
                SearchTxt = searchText ?? searchTxt ?? searchString ?? serachExpression ?? searchTextboxVal ?? searchKey
            };
            var response = GetLookupWithSerach(request);
            // The leading choice's value is defaultValue, else defaultIntValue as text (5 gives
            // "5"), else empty.
            return WithFirstElement(response?.Lookup, withEmpyLine, emptyLineText, defaultValue ?? defaultIntValue?.ToString());
        }

        /// <summary>The list, led by an empty choice ("Select...") when the drop-down wants one.</summary>
        private static List<Lookup> WithFirstElement(IEnumerable<Lookup> items, bool withFirst, string text, string value)
        {
            // A null reply, or a reply with no Lookup, becomes an empty list, so callers never get
            // null. ToList builds a new list, so inserting the placeholder leaves the reply's own
            // collection untouched.
            var list = items?.ToList() ?? new List<Lookup>();
            // The placeholder goes in even when the list is empty, which gives a one-item list.
            // Its text defaults to "Select...".
            if (withFirst)
                list.Insert(0, new Lookup { DisplayName = text ?? "Select...", Value = value ?? string.Empty });
            return list;
        }
    }
}
