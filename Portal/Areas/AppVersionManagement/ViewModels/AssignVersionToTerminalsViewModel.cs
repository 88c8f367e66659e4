/*
 * Pairs an application version with a terminal tree model so one view can show both together.
 */
namespace Portal.Areas.AppVersionManagement.ViewModels {
	#region Usings

	using Common.DbPropertyLayer;

	#endregion

	public class AssignVersionToTerminalsViewModel {
		#region Public Properties

		public ApplicationVersion AppVersion { get; set; }
		public TerminalsTreeViewModel TermianlTree { get; set; } 

		#endregion
	}
}
