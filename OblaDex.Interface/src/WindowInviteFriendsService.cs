using OblaDex.Core.Model;

namespace OblaDex.Interface
{
    /// <summary>
    /// The controller hands its web calls to the invite windows through these fields while
    /// WindowTick is open.
    /// </summary>
    public static class WindowInviteFriendsService
    {
        public delegate ISocialUser[] GetFacebookFriendsWithoutOblaDexFriendship();
        public delegate bool AddEmail(string sEmail);
        public delegate string[] GetFacebookExtraPermissions();
        public delegate string GetSessionKey();

        public static GetFacebookFriendsWithoutOblaDexFriendship OnGetFacebookFriendsWithoutOblaDexFriendship;
        public static AddEmail OnAddEmail;
        public static GetFacebookExtraPermissions OnGetFacebookExtraPermissions;
        public static GetSessionKey OnGetSessionKey;
    }
}
