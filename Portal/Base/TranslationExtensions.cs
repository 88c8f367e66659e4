namespace Portal.Base
{
    public static class TranslationExtensions
    {
        /// <summary>The portal's text under this resource key (Resources.PortalResource); the key itself when there is none.</summary>
        public static string Translate(this string key)
        {
            if (string.IsNullOrEmpty(key))
                return key;
            return global::Resources.PortalResource.GetString(key) ?? key;
        }
    }
}
