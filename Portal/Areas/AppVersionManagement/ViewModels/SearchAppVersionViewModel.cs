/*
 * Extends the shared search view model base with a result list of application version search rows.
 */
namespace Portal.Areas.AppVersionManagement.ViewModels
{
	#region Usings

	using Common.DbPropertyLayer;
	using Portal.Areas.ViewModels;
	using System.Collections.Generic;

	#endregion

	public class AppVersionSearchViewModel : SearchViewModelBase
	{
		#region Public Properties

		public List<SearchAppVersion> AppVesions { get; set; }

		#endregion
	}
}
