/*
 * Holds a virtual POS terminal's screen options: tabs, languages and feature switches. Apart from
 * IsPresent, every option is a string rather than a bool, so each reader parses the text itself.
 * What a null or unexpected value means is left to that reader.
 */
namespace Common.DbPropertyLayer
{
    public class VposTerminalConfig
    {
        public virtual string AvailableTabs { get; set; }
        public virtual string DefaultLanguage { get; set; }
        public virtual string DefaultTab { get; set; }
        public virtual string Force3DS { get; set; }
        /// <summary>
        /// IsPresent is the only typed flag here. As a nullable bool it can be true, false or
        /// unset.
        /// </summary>
        public virtual bool? IsPresent { get; set; }
        public virtual string LangaugeOption { get; set; }
        public virtual string LinkedAppName { get; set; }
        public virtual string ManualEntry { get; set; }
        public virtual string NFCEnabled { get; set; }
        public virtual string PaylinkEnabled { get; set; }
        public virtual string QREnable { get; set; }
        public virtual string RefundEnabled { get; set; }
        public virtual string VASEnabled { get; set; }
        public virtual string VoidEnabled { get; set; }
        public virtual string YallaServicesEnabled { get; set; }
    }
}
