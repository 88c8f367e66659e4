namespace Portal.Areas.TerminalManagement
{
    /// <summary>
    /// How the content of a terminal file is entered: plain text or hex digits. (Declared in the area's namespace so
    /// that the area's controllers find it before System.Web.Mvc.InputType.)
    /// </summary>
    public enum InputType
    {
        /// <summary>
        /// Values start at 1, so a default zero matches neither member.
        /// </summary>
        Text = 1,
        HEX = 2
    }
}
