namespace OblaDex.Core.Controller
{
    using System;

    using OblaDex.Core.Model;
    using OblaDex.Core.Requirements;

    /// <summary>
    /// Every method takes sServiceKey first and sSessionKey second. Both are strings, so swapping
    /// them still compiles and only fails at the service, and new methods should keep the same
    /// order. SendClient, SaveUserPreferences, ResponseInvitedGroup and InviteFriendsByEmail report
    /// their outcome as a bool. MarkGroupRequestAsViewed returns void, so its caller gets no
    /// result. GetNewNotifications returns only notifications after dtLastCheck, and it passes
    /// iImageWidth and iImageHeight as the size for each item image. GetMinimalRankingItems uses
    /// the same positional layout as in IGlobalController: element 0 is configuration and elements
    /// 1 to 9 are ranking, which is nine entries from a list of ten. The interface also inherits
    /// Requirement_2013_005, so an implementation must provide that interface's members as well.
    /// All group calls identify a group by an int id, including the one passed to
    /// SaveUserPreferences.
    /// </summary>
    public interface IWebServiceController : Requirement_2013_005
    {
        #region Methods

        /// <summary>
        /// Send the client to OblaDex WebService.
        /// </summary>
        bool SendClient(string sServiceKey, string sSessionKey, string sClientJson);

        /// <summary>
        /// Load all groups.
        /// </summary>
        /// <param name="sServiceKey">Keep the API protected.</param>
        /// <param name="sSessionKey">Keep the user authentication..</param>
        IGroup[] LoadAllGroups(string sServiceKey, string sSessionKey);

        /// <summary>
        /// Load the user preferences.
        /// </summary>
        /// <param name="sServiceKey">Keep the API protected.</param>
        /// <param name="sSessionKey">Keep the user authentication.</param>
        IUserPreferences LoadUserPreferences(string sServiceKey, string sSessionKey);

        /// <summary>
        /// Save the user preferences.
        /// </summary>
        /// <param name="sServiceKey">Keep the API protected.</param>
        /// <param name="sSessionKey">Keep the user authentication.</param>
        /// <param name="iGroupID">The new group index.</param>
        bool SaveUserPreferences(string sServiceKey, string sSessionKey, int iGroupID);

        /// <summary>
        /// Load the group request.
        /// </summary>
        /// <param name="sServiceKey">Keep the API protected.</param>
        /// <param name="sSessionKey">Keep the user authentication.</param>
        IGroupRequest LoadGroupRequest(string sServiceKey, string sSessionKey);

        /// <summary>
        /// Update the request group as viewed by the user.
        /// </summary>
        /// <param name="sServiceKey">Keey the API protected.</param>
        /// <param name="sSessionKey">Keep the user authentication.</param>
        void MarkGroupRequestAsViewed(string sServiceKey, string sSessionKey, int iGroupID);

        /// <summary>
        /// Response the group request accepting or not to be part of the group.
        /// </summary>
        /// <param name="sServiceKey">Keep the API protected.</param>
        /// <param name="sSessionKey">Keep the user authentication.</param>
        /// <param name="iGroupID">The group id request.</param>
        /// <param name="bAccept">True, user accepts the group request.  False, otherwise. </param>
        bool ResponseInvitedGroup(string sServiceKey, string sSessionKey, int iGroupID, bool bAccept);

        /// <summary>
        /// Load user ticks.
        /// </summary>
        /// <param name="sServiceKey">Keep the API protected.</param>
        /// <param name="sSessionKey">Keep the user authentication.</param>
        ITick LoadUserTicks(string sServiceKey, string sSessionKey);

        /// <summary>
        /// Load user stats.
        /// </summary>
        /// <param name="sServiceKey">Keep the API protected.</param>
        /// <param name="sSessionKey">Keep the user authentication.</param>
        IStats LoadUserStats(string sServiceKey, string sSessionKey);

        /// <summary>
        /// Load user activity reports.
        /// </summary>
        /// <param name="sServiceKey">Keep the API protected.</param>
        /// <param name="sSessionKey">Keep the user authentication.</param>
        IActivityReport[] LoadActivityReports(string sServiceKey, string sSessionKey);
        
        /// <summary>
        /// Send a email to friend inviting they to join OblaDex.
        /// </summary>
        bool InviteFriendsByEmail(string sServiceKey, string sSessionKey, string sEmail);

        /// <summary>
        /// Get all user facebook friends without OblaDex friendship.
        /// </summary>
        ISocialUser[] GetFacebookFriendsWithoutOblaDexFriendship(string sServiceKey, string sSessionKey);

        /// <summary>
        /// Return all user notifications requested after the last check.
        /// </summary>
        /// <param name="sServiceKey">Helps to protected the API.</param>
        /// <param name="sSessionKey">Keep the user authentication.</param>
        /// <param name="dtLastCheck">Check notification after this data and time.</param>
        /// <param name="iImageWidth">The width of each notification item image.</param>
        /// <param name="iImageHeight">The heigth of each notification item image.</param>
        INotification[] GetNewNotifications(
            string sServiceKey,
            string sSessionKey,
            DateTime dtLastCheck,
            int iImageWidth,
            int iImageHeight);

        /// <summary>
        /// Return the first 10 rank items from ranking.
        /// </summary>
        /// <param name="sServiceKey">Helps to protected the API.</param>
        /// <param name="sSessionKey">Keep the user authentication.</param>
        /// <returns>
        /// A list of IRankingItem with the following elements:
        /// Element 0: Configurations.
        /// Element 1 to 9: Ranking.
        /// </returns>
        IRankingItem[] GetMinimalRankingItems(string sServiceKey, string sSessionKey);
        
        #endregion
    }

}
