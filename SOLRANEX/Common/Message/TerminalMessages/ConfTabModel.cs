using System.Collections.Generic;
using Common.DbPropertyLayer;

namespace Common.Message.TerminalMessages
{
    /// <summary>
    /// One tab of a configuration profile's screen: its parameters with the profile's values of them (a list parameter
    /// has a value per row) and, on the files tab, the profile's files.
    /// </summary>
    public class ConfTabModel
    {
        public string TabName { get; set; }
        public List<Parameter> Parameters { get; set; }
        /// <summary>
        /// A list parameter has one value per row, so Values can hold more entries than Parameters.
        /// Do not match them by position.
        /// </summary>
        public List<ConfigurationProfileParamter> Values { get; set; }
        public List<TerminalFile> Files { get; set; }
    }
}
