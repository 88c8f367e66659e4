namespace Portal.Areas.TerminalManagement.Utilities
{
    /// <summary>The terminal screens' view of the portal constants (CTMS.Constants), with the control names under it.</summary>
    public class PortalConstants : CTMS.Constants.PortalConstants
    {
        public class ControlPropertyConstants : CTMS.Constants.ControlPropertyConstants
        {
        }
    }
}
