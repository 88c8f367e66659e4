/*
 * Carries a list of application versions from a controller to a view for display.
 */
namespace Portal.Areas.AppVersionManagement.ViewModels
{
    #region Using

    using Common.DbPropertyLayer;
    using System.Collections.Generic;

    #endregion

    public class AppVersionListViewModel
    {
        #region Public Properties

        public List<ApplicationVersion> AppVesions { get; set; } 

        #endregion
    }
}
