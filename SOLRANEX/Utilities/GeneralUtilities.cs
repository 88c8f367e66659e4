using System;

namespace SOLRANEX.Utilities
{
    /// <summary>
    /// Helpers shared by the log writers.
    /// </summary>
    public static class GeneralUtilities
    {
        /// <summary>Prefix of log file names on development machines, so that machines sharing a log folder keep apart.</summary>
        public static string GetLogsFilePrefix()
        {
            // Each machine's name becomes part of its log file names, which keeps their logs
            // apart.
            return Environment.MachineName;
        }
    }
}
