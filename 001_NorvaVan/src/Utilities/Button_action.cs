/*
 * Defines named values for user actions, downloads, settings, legal pages, clipboard operations
 * and gestures, screens, notifications, entry points and features. No member sets an explicit
 * value, so each number is its position counted from zero. Inserting or reordering members changes
 * the numbers of every member after that point.
 */
namespace NorvaVan.Utilities
{
    public enum button_action
    {
        MinimizeClicked, 
        MaximizeClicked,
        CloseClicked,
        AddDeviceClicked,
        BackClicked,
        SkipClicked,
        NeedHelpClicked,
        ExitClicked,
        SettingClicked,
        GetStartedClicked,
        NextClicked,
        PreviousClicked,
        UpdateNowClicked ,
        RetryClicked ,
        DiscoveryEnabled,//Public Network Discovery
        MoreInfoRead,
    };

    public enum downloadClick
    {
        AndroidClicked,
        iOSClicked
    };

    public enum settings_action
    {
        PairDevice,
        DisconnectDevice,
        Opened,
        Help,
        EULA,
        Privacy,
        ClearClipboard,
        Setting
    };

    public enum firstuse_action
    {
        viewVideo,
    };

    public enum legal_action
    {
        EULARead,
        PrivacyRead,
        AcknowledgementsRead
    };

    public enum clip_action
    {
        DragAndDrop,
        SendTo,
        CTRLV,
        TYPE
    };

    public enum clip_operate{
        open,
        save,
        copy,
        delete,
        print
    };

    public enum clip_gesture
    {
        LeftClick,
        RightClick,
        Tap,
        DragFromPC,
        DragIntoPC,
        ScrollUp,
        ScrollDown
    };

    /// <summary>
    /// These TopBar and Systray members are separate from the same-named members of screens and
    /// touch_point, and a cast is needed to convert between those enum types. Their numbers also
    /// differ: settings_access.TopBar is 0, while screens.TopBar is 14.
    /// </summary>
    public enum settings_access
    {
        TopBar,
        Systray
    }; 

    public enum clip_type
    { 
        Url,
        Text,
        File,
        Phone,
        Email
    };

    /// <summary>
    /// The names mix casing styles. ToString returns a name exactly as written, so renaming a
    /// member changes that text.
    /// </summary>
    public enum screens
    {
        ErrorDownloadFailed,
        DownloadingUpdate,
        onboarding1,
        onboarding2,
        onboarding3,
        onboarding4,
        onboarding5,
        choosePlatform,
        successCanvasPC,
        pinPC,
        canvasPC,
        settings,
        welcome,
        IAlreadyHaveTheApp,
        TopBar,
        Systray,
        ErrorNoInternet,
        InstallMobileApps,
        ErrorHPSAUninstalled,
        ErrorEmbargoedCountry,
        UpdateRequiredBlocking,
        PublicNetworkDiscovery,
        OrbitUpdateScreen
    };

    public enum notification
    {
        NotificationPopup,
        NotificationClosed,
        NotificationClicked
    }

    public enum user_exception_actions
    {
        ClearMessages,
        ClearCanvas,
        CancelClearCanvas,
        ConfirmClearCanvas
    };

   

    public enum touch_point
    {
        TaskBar,
        Systray,
        AutoStart,
        Other
    }

    public enum features
    {
        cast,
        mirror,
        transfer
    }

}
