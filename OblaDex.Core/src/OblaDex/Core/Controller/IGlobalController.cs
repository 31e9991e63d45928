namespace OblaDex.Core.Controller
{
    using System;
    using System.Windows.Forms;

    using OblaDex.Core.Model;
    using OblaDex.Core.Requirements;

    /// <summary>
    /// Inherits Requirement_2013_001, 002, 006, 007 and 008, so an implementation must also provide
    /// their members, and removing one from this list changes what callers can reach through this
    /// type. Only Initialize receives a service key. The other members take neither a service nor a
    /// session key, unlike IWebServiceController, so an implementation that passes calls on to the
    /// web service has to supply those keys from its own state rather than from the arguments.
    /// Initialize takes the owner window as IWin32Window, while Preferences and ShowTicks take a
    /// raw IntPtr handle, so callers need the matching form for each. GetMinimalRankingItems
    /// returns results by position. Element 0 holds configuration and elements 1 to 9 hold ranking,
    /// so ten elements carry nine ranked entries, and code reading the ranking has to start at
    /// index 1. Client is the only property and is read-only here.
    /// </summary>
    public interface IGlobalController :
        Requirement_2013_001,
        Requirement_2013_002,
        Requirement_2013_006,
        Requirement_2013_007,
        Requirement_2013_008
    {
        #region Methods

        /// <summary>
        /// Initialize the OblaDex stuff.
        /// Downloads data from web service and load the configuration.
        /// </summary>
        void Initialize(string sSourcePath, string sServiceKey, IWin32Window iMainWindowHandle);

        /// <summary>
        /// Execute the software opened stuff.
        /// Increment the number of times it has been opened.
        /// </summary>
        void SoftwareOpened(string sClientVersionName);

        /// <summary>
        /// Close the software closed stuff.
        /// </summary>
        void SoftwareClosed(string sClientVersionName);
        
        /// <summary>
        /// Execute when the activity is created.
        /// </summary>
        void ActivityCreated(string sFileName, IActivityParameter objActivityParameter);

        /// <summary>
        /// Execute when the activity is opened.
        /// </summary>
        void ActivityOpened(string sFileName, IActivityParameter objActivityParameter);
        
        /// <summary>
        /// Execute when activity is closed.  
        /// </summary>
        void ActivityClosed(string sFileName);

        /// <summary>
        /// Execute when the activity is beeing saved.
        /// </summary>
        void ActivitySaving(string sFileName);
        
        /// <summary>
        /// Execute when the activity is beeing saved as a new activity.
        /// Just before the save activity.
        /// </summary>
        void ActivitySavingAs(string sFileName, string sNewFileName, IActivityParameter objActivityParameter);
        
        /// <summary>
        /// Execute the pause period stuff.
        /// </summary>
        void PausePeriod();

        /// <summary>
        /// Execute the resume period stuff.
        /// </summary>
        void ResumePeriod();

        /// <summary>
        /// Verify if the user is in AFK (Away From Keyboard, or
        /// Absent From Keyboard) mode.
        /// </summary>
        /// <returns>
        /// True, if the user is AFK.
        /// False, otherwise.
        /// </returns>
        bool UserIsAFK();

        /// <summary>
        /// Show the report form.
        /// </summary>
        void ShowReport();

        /// <summary>
        /// Show the friends form.
        /// </summary>
        void ShowFriends();

        /// <summary>
        /// Show the preferences form.
        /// </summary>
        void Preferences(IntPtr Handle);

        /// <summary>
        /// Show the ticks form.
        /// </summary>
        void ShowTicks(IntPtr Handle);

        /// <summary>
        /// Show the user notifications.
        /// </summary>
        void ShowNotification(string sTitle, string sMessage, string sImageUrl, string sNavigateUrl);
        
        /// <summary>
        /// Show a preview from all new notifications.
        /// </summary>
        void ShowPreNotification();

        /// <summary>
        /// Create a informational notification.
        /// </summary>
        /// <param name="sTitle">The notification title.</param>
        /// <param name="sMessage">The notification message.</param>
        /// <param name="sImageUrl">An image that represents the notification.</param>
        /// <param name="sNavigateUrl">A url to access a site with more information about the notification.</param>
        void CreateInfoNotification(string sTitle, string sMessage, string sImageUrl, string sNavigateUrl);

        /// <summary>
        /// Get the user ticks.
        /// </summary>
        int GetUserTicks();

        /// <summary>
        /// Invite friends to join OblaDex by email.
        /// </summary>
        bool InviteFriendsByEmail(string sEmail);

        /// <summary>
        /// Get a list of facebook friends with it isn't friend to the current logged user.
        /// </summary>
        ISocialUser[] GetFacebookFriendsWithoutOblaDexFriendship();

        /// <summary>
        /// Get new notifications for the current logged user.
        /// </summary>
        /// <param name="dtLastCheck">Check notification after this data and time.</param>
        /// <param name="iImageWidth">The width of each notification item image.</param>
        /// <param name="iImageHeight">The heigth of each notification item image.</param>
        INotification[] GetNewNotifications(DateTime dtLastCheck, int iImageWidth, int iImageHeight);

        /// <summary>
        /// Get the first 10 rank items from ranking.
        /// </summary>
        /// <returns>
        /// A list of IRankingItem with the following elements:
        /// Element 0: Configurations.
        /// Element 1 to 9: Ranking.
        /// </returns>
        IRankingItem[] GetMinimalRankingItems();

        #endregion

        #region Properties

        /// <summary>
        /// Get the current software.
        /// </summary>
        ISoftware Client { get; }

        #endregion
    }
}
