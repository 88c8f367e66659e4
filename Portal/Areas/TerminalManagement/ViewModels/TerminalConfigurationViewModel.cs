/*
 * Pairs a terminal configuration profile with the terminal's decimal id and its int node id.
 */
namespace Portal.Areas.TerminalManagement.ViewModels
{
    public class TerminalConfigurationViewModel
    {
        public TerminalConfigurationProfileViewModel TerminalConfigurationProfile { get; set; }
        public decimal TerminalId { get; set; }
        public int NodeId { get; set; }
    }
}
