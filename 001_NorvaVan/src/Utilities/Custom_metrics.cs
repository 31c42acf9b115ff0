namespace NorvaVan.Utilities
{
    //This enum below are for the custom metrics that needs to be set up on GA
    public enum custom_metrics
    {
        /// <summary>
        /// Explicit values pin each metric to its index, so reordering members leaves the numbers
        /// unchanged.
        /// </summary>
        NoOfSuccessfullPairings = 1,
        NoOfSuccessfullPairingsApple = 2,
        NoOfSuccessfullPairingsAndroid = 3
    };
}
