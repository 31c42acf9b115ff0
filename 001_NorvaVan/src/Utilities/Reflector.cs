namespace NorvaVan.Utilities
{
    public static class Reflector
    {
        /// <summary>
        /// The full name of a class of this program, for naming its logger.
        /// </summary>
        public static string BuildClassString(string className)
        {
            return typeof(App).Namespace + "." + className;
        }
    }
}
