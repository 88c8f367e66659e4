namespace Framework.Manager
{
    /// <summary>
    /// Answer of the URL shortener: the token of the short link.
    /// </summary>
    public class UrlShortenerResponse
    {
        /// <summary>
        /// Holds only the token, not a full link.
        /// </summary>
        public string ShortToken { get; set; }
    }
}
