namespace Common.Constants
{
    /// <summary>
    /// Conf parameter keys and HTTP header names of the URL shortener service.
    /// </summary>
    public static class UrlShortenerConstants
    {
        /// <summary>
        /// These are the keys of the conf parameters, not the URL or the token themselves.
        /// </summary>
        public const string UrlShortenerServiceURL = "UrlShortenerServiceURL";
        public const string UrlShortenerAuthToken = "UrlShortenerAuthToken";
        /// <summary>
        /// These are the header names and the media type used for a JSON body.
        /// </summary>
        public const string ContentType = "Content-Type";
        public const string ApplicationJson = "application/json";
        public const string Authorization = "Authorization";
    }
}
