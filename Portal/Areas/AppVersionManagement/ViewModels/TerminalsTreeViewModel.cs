/*
 * Builds a checkable tree of one bank's hardware terminals for a tree control. The constructor
 * fetches the terminals through the terminal management helper, hangs each under one expanded root
 * node, and checks those whose node id appears in editNodes.
 */
namespace Portal.Areas.AppVersionManagement.ViewModels {
	using System;
	using System.Collections.Generic;

	using System.Linq;
	using System.Web;
	using System.Web.Mvc;
	using Portal.Models;
	using Common.DbPropertyLayer;
	using Common.Message.TerminalMessages;
	using Telerik.Web.Mvc.UI;
	using CommunicationHelper;

	public class TerminalsTreeViewModel {
		public TreeControlModel TreeModel { get; set; }

		/// <param name="editNodes"> In Case of Edit Here will be Nodes to mark as checked</param>
		public TerminalsTreeViewModel(List<int> editNodes, long? bankId) {
			UrlHelper url = new UrlHelper(System.Web.HttpContext.Current.Request.RequestContext);
			List<TreeViewItemModel> treeNodes = new List<TreeViewItemModel>();

			// Convert.ToInt64 turns a null bankId into 0, so the request then asks for bank 0.
			long Id= Convert.ToInt64(bankId);

			FetchAllTerminalReq fetchTerminalsReq = new FetchAllTerminalReq() { BankId = Id, IsHardware = true };

			FetchAllTerminalRes terminalsResponse = TerminalManagementHelper.Instance.FetchAllTerminals(fetchTerminalsReq);
			var allTerminals = terminalsResponse.Terminals ?? new List<Terminal>();


			TreeViewItemModel terminalNode = null;

			// With no terminals no root node is created, and the tree control gets an empty item
			// list.
			if (allTerminals.Count() > 0) {
				terminalNode = new TreeViewItemModel { Value = "*", Text = "All Terminals", Expanded = true };
				treeNodes.Add(terminalNode);
			}

			if (allTerminals.Count() > 0) {
				foreach (var item in allTerminals) {
					// editNodes must not be null, because Any is called on it for every terminal;
					// each node value is the node id with a "t-" prefix, while the shown text is
					// the terminal id.
					terminalNode.Items.Add(new TreeViewItemModel { Value = "t-" + item.NodeId.ToString(), Text = item.TerminalId.ToString(), Checked = editNodes.Any(t => t == item.NodeId), ImageUrl = url.Content("~/Images/t-ter.png") });
				}
			}


			TreeModel = new TreeControlModel { ControlId = "TerminalTree", Items = treeNodes };
		}
	}
}
