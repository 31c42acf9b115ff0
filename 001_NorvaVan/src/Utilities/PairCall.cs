namespace NorvaVan.Utilities
{
    /// <summary>
    /// The kind of pair call sent to the service: Put registers this PC (or opens pair mode), Post
    /// finishes a registration.
    /// </summary>
    public enum PairCall
    {
        Put,
        Post
    }

    /// <summary>
    /// A pair call's request and the service's answer to it.
    /// </summary>
    public class PairCallResult
    {
        public PairInfo requestObj { get; set; }
        public string resultObj { get; set; }
    }
}
