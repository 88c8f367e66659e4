/*
 * Bundles one application version with a terminal type's id and name, plus dropdown option lists
 * for template types and banks, so a view can render them together.
 */
namespace Portal.Areas.AppVersionManagement.ViewModels
{
	#region Usings

	using System.Collections.Generic;
using System.Web.Mvc;
	using Common.DbPropertyLayer;

	#endregion

	public class AppVersionViewModel
	{
		#region Public Properties

		public ApplicationVersion AppVersion { get; set; }

		public int TerminalTypeId { get; set; }

		public string TerminalTypeName { get; set; }

		public List<SelectListItem> TemplateTypes { get; set; }

		public SelectList BankList { get; set; } 

		#endregion
	}
}
