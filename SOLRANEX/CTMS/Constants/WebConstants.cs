namespace CTMS.Constants
{
    /// <summary>
    /// Values the portal's forms pass between their pages.
    /// </summary>
    public static class WebConstants
    {
        /// <summary>The edit id (and record id) of a form opened for a new record; an existing record's id is greater.</summary>
        public const int NEWRECORD_FLAG = -1;
    }
}
