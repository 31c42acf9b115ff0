namespace NorvaVan.Utilities
{
    /// <summary>
    /// Addresses of the product's web pages, which all go through one redirector. They come back
    /// without the scheme: callers put "https://" in front.
    /// </summary>
    public static class RedirectorHelper
    {
        public enum glide_endpoints
        {
            help
        };

        /// <summary>
        /// The redirector's host and path; the endpoint's name is appended to it.
        /// </summary>
        public static string REDIRECTOR_URL = "web.example/redirect/";

        public static string getRedirectUrl(glide_endpoints endpoint)
        {
            return REDIRECTOR_URL + endpoint.ToString();
        }
    }
}
