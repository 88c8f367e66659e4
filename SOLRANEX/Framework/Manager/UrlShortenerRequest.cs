namespace Framework.Manager
{
    /// <summary>
    /// Request to the URL shortener: the long URL and the domain the short link is served from.
    /// </summary>
    public class UrlShortenerRequest
    {
        /// <summary>
        /// Its lower-case name is the key a serializer writes by default; renaming it changes that
        /// key.
        /// </summary>
        public string longUrl { get; set; }

        public string Domain { get; set; }
    }
}
