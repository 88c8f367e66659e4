/*
 * Builds the inventory terminal tree for one bank. It fetches the bank's merchants from merchant
 * management and adds a root node, then one node per merchant, then one leaf per inventory
 * terminal fetched for that merchant. Each node's value carries a kind prefix and its ids. The
 * finished list is wrapped in a TreeControlModel with the control id TerminalTree.
 */
using Common.Message.MerchantMessages;
using Common.Message.TerminalMessages;
using CommunicationHelper;
using Portal.Models;
using System.Collections.Generic;
using System;
using System.Linq;
using System.Web.Mvc;
using Telerik.Web.Mvc.UI;
using Common.DbPropertyLayer;
using System.Web;

namespace Portal.Areas.TerminalManagement.ViewModels
{
    public class InventoryTerminalsTreeViewModel
    {
        public int terminalTemplateId { get; set; }
        public int AppID { get; set; }
        public List<TreeViewItem> TreeView_checkedNodes { get; set; }
        public long? BankId { get; set; }
        public List<SelectListItem> BanksList { get; set; }
        public List<SelectListItem> TemplateList { get; set; }
        public List<SelectListItem> Applist { get; set; }
        public TreeControlModel TreeModel { get; set; }
        /// <summary>
        /// The parameterless constructor lets the MVC model binder create the type, and it leaves
        /// every property unset.
        /// </summary>
        public InventoryTerminalsTreeViewModel() { }
        /// <summary>
        /// Must run inside an HTTP request, because it reads HttpContext.Current. bankId must have
        /// a value, or .Value throws. It makes one terminal fetch per merchant.
        /// </summary>
        public InventoryTerminalsTreeViewModel(List<int> editNodes, long? bankId)
        {
            UrlHelper urlHelper = new UrlHelper(HttpContext.Current.Request.RequestContext);
            List<TreeViewItemModel> model = new List<TreeViewItemModel>();

            List<Common.DbPropertyLayer.Merchant> merchants = new List<Common.DbPropertyLayer.Merchant>();
            var fetchAllMerchantReq = new FetchAllMerchantReq() { BankId = bankId.Value, IsForDeploy = true };
            var fetchAllMerchantRes = MerchantManagementHelper.Instance.GetAllMerchants(fetchAllMerchantReq);
            // A null reply or a null merchant list keeps the empty list, and the result is a tree
            // with no nodes.
            if (fetchAllMerchantRes != null && fetchAllMerchantRes.Merchants != null)
            {
                merchants = fetchAllMerchantRes.Merchants;
            }


            TreeViewItemModel rootNode = null;
            // The root is added only when there is at least one merchant. The loop below is
            // guarded by the same test, so rootNode is never null inside it.
            if (merchants.Count() > 0)
            {
                rootNode = new TreeViewItemModel { Value = "*", Text = "All Terminals", Expanded = true };
                model.Add(rootNode);
            }
            if (merchants.Count() > 0)
            {
                foreach (var merchant in merchants)
                {
                    // A merchant node's value is "m-" plus its reference id, so id 42 gives
                    // "m-42". MerchantName must not be null, or ToString throws.
                    TreeViewItemModel item = new TreeViewItemModel
                    {
                        Value = ("m-" + merchant.MerchantRefId.ToString()),
                        Text = merchant.MerchantName.ToString(),
                        Expanded = true,
                        ImageUrl = urlHelper.Content("~/Images/t-mer.png")
                    };
                    var fetchTerminalsReq = new FetchAllInventoryTerminalReq() { IsForDeploy = true, MerchantRefId = merchant.MerchantRefId };
                    var response = TerminalManagementHelper.Instance.FetchAllInventoryTerminal(fetchTerminalsReq);
                    // A merchant with no terminals still gets its node, but the node has no
                    // children.
                    if (response != null && response.InventoryTerminals != null && response.InventoryTerminals.Any())
                    {
                        foreach (var inventoryTerminal in response.InventoryTerminals)
                        {
                            // A leaf's value is "t-{terminal id}-{merchant ref id}", so terminal 7
                            // under merchant 42 gives "t-7-42". Leaves get no text.
                            item.Items.Add(new TreeViewItemModel
                            {
                                Value = string.Format("t-{0}-{1}", inventoryTerminal.Id, merchant.MerchantRefId),
                                ImageUrl = urlHelper.Content("~/Images/t-ter.png")
                            });
                        }
                    }
                    rootNode.Items.Add(item);
                }
            }

          
            TreeModel = new TreeControlModel
            {
                ControlId = "TerminalTree",
                Items = model
            };
        }
    }
}
