// Stand-in for Facebook's sign-in (the OAuth login dialog and the token check the user service makes).
// The user who "signs in" is the one named in SignedInUser; it gets a fresh token each time.
using System;
using System.Collections.Generic;

namespace Facebook
{
    public static class FacebookSignIn
    {
        private static readonly Dictionary<string, string> _mapUserByToken = new Dictionary<string, string>();

        /// <summary>The e-mail of the Facebook user who signs in next; null means the user cancels.</summary>
        public static string SignedInUser { get; set; }

        /// <summary>The permissions asked for at the last sign-in.</summary>
        public static string[] LastPermissions { get; private set; }

        /// <summary>Returns { token, expiration, user ID }, or null when the sign-in is cancelled.</summary>
        public static string[] SignIn(string[] arrPermissions)
        {
            LastPermissions = arrPermissions;
            if (SignedInUser == null) return null;

            string sToken = Guid.NewGuid().ToString("N");
            lock (_mapUserByToken) _mapUserByToken[sToken] = SignedInUser;
            return new[] { sToken, DateTime.UtcNow.AddHours(2).ToString("o"), SignedInUser };
        }

        /// <summary>The user ID (e-mail) a token was given to, or null for an unknown token.</summary>
        public static string GetUserID(string sToken)
        {
            string sUser;
            lock (_mapUserByToken) return sToken != null && _mapUserByToken.TryGetValue(sToken, out sUser) ? sUser : null;
        }
    }
}
