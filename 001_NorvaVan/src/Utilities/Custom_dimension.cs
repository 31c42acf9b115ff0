namespace NorvaVan.Utilities
{
    //This enum below are for the custom dimensions that needs to be set up on GA
    public enum custom_dimension
    {
        /// <summary>
        /// Values are fixed slot indexes and are not contiguous; missing numbers such as 10, 11 and
        /// 25 are simply not declared here.
        /// </summary>
        Country = 1,
        Language = 2,
        Release = 3,
        ProductName = 4,
        Status = 5,
        Segment = 6,
        AtLeastOneAndroidDevicePaired = 7,
        AtLeastOneAppleDevicePaired = 8,
        HardwareType = 9,
        AllowNotifications = 12,
        Gesture = 24,
        MobileToMobile = 26,
        SourceDeviceCatagory = 27,
        UpdateFlag = 28
    };
}
