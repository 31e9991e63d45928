/*
 * Static entry points that open the client's dialogs: sign-in, Facebook sign-in or linking,
 * viewing and editing profiles, searching contacts and checking the connection. The sign-in
 * methods first try remembered credentials silently and show LoginForm only when none are
 * remembered or the silent sign-in throws. LoginOptions values are passed unchanged to LoginForm,
 * and connection checks are handed to BRAVAFENConnectionUIManager.
 */
using System;
using System.Windows.Forms;
using JaldeFen.NET.Client;
using JaldeFen.NET.Client.Interface;
using JaldeFen.NET.Client.Controllers;
using JaldeFen.NET.Client.NetWS;
using JaldeFen.Utilities.Logger;
using JaldeFen.Windows.Proxy;

namespace JaldeFen.NET.Client
{
    /// <summary>
    /// The nonzero values are distinct powers of two, so an OR such as ForceLogin | DisableRegister
    /// = 10 keeps each flag recoverable; AllOptionsEnable (0) sets none.
    /// </summary>
    public class LoginOptions
    {
        public const int AllOptionsEnable = 0;
        public const int ForceLogin = 2;
        public const int DisableRememberMe = 4;
        public const int DisableRegister = 8;
        public const int DisableRecover = 16;
    }
    public class NETInterfaceController
    {
        /// <summary>
        /// The shorter overloads fill in a null logger and AllOptionsEnable and end in the
        /// four-argument version.
        /// </summary>
        public static DialogResult DoLogin(IWin32Window objOwner)
        {
            return DoLogin(objOwner, null, LoginOptions.AllOptionsEnable);
        }
        public static DialogResult DoLogin(IWin32Window objOwner, int iLoginOption)
        {
            return DoLogin(objOwner, null, iLoginOption);
        }
        public static DialogResult DoLogin(IWin32Window objOwner, OFCILogger objLogger)
        {
            return DoLogin(objOwner, objLogger, LoginOptions.AllOptionsEnable);
        }
        public static DialogResult DoLogin(IWin32Window objOwner, OFCILogger objLogger, int iLoginOption)
        {
            // When remembered info is to be used, a successful silent sign-in returns OK without
            // showing any form.
            if (NETClientController.ShouldUseRememberMeInfo())
            {
                try
                {
                    NETClientController.LoginUsingRememberedInfo();
                    return DialogResult.OK;
                }
                catch (NETClientController.NETClientLoginException)
                {
                    // Both catch blocks do the same thing: any failure of the silent sign-in falls
                    // back to the form, using the caller's logger and options.
                    LoginForm objLoginForm = new LoginForm(objLogger, iLoginOption);
                    return objLoginForm.ShowDialog(objOwner);
                }
                catch (Exception)
                {
                    LoginForm objLoginForm = new LoginForm(objLogger, iLoginOption);
                    return objLoginForm.ShowDialog(objOwner);
                }
            }
            else
            {
                LoginForm objLoginForm = new LoginForm(objLogger, iLoginOption);
                return objLoginForm.ShowDialog(objOwner);
            }
        }
        /// <summary>
        /// As DoLogin, but a remembered Facebook sign-in is tried first and the form also offers the
        /// Facebook sign-in, asking for the given permissions.
        /// </summary>
        public static DialogResult DoLogin(IWin32Window objOwner, string[] arrFacebookPermissions)
        {
            if (NETClientController.GetDefaultFacebookToken() != null)
            {
                try
                {
                    NETClientController.LoginUsingRememberedFacebook();
                    return DialogResult.OK;
                }
                catch (Exception)
                {
                    // An expired or refused token falls back to the other ways of signing in.
                }
            }
            // Tried only if there is no Facebook token or its sign-in failed; a failure here also
            // falls through to the form.
            if (NETClientController.ShouldUseRememberMeInfo())
            {
                try
                {
                    NETClientController.LoginUsingRememberedInfo();
                    return DialogResult.OK;
                }
                catch (Exception)
                {
                }
            }
            // This path always uses no logger and all options enabled.
            LoginForm objLoginForm = new LoginForm(null, LoginOptions.AllOptionsEnable, arrFacebookPermissions);
            return objLoginForm.ShowDialog(objOwner);
        }
        /// <summary>
        /// Signs in to Facebook with the given permissions; the Facebook account is then linked to
        /// the signed-in user (when bLinkToCurrentUser and someone is signed in) or used to sign in.
        /// Cancel when the Facebook sign-in is cancelled.
        /// </summary>
        public static DialogResult LoginWithOrLinkToFacebook(IWin32Window objOwner, bool bLinkToCurrentUser, string[] arrPermissions)
        {
            // The result is read as token, expiration and Facebook ID, in that order; null means
            // the sign-in was cancelled.
            string[] arrSignIn = Facebook.FacebookSignIn.SignIn(arrPermissions);
            if (arrSignIn == null)
            {
                return DialogResult.Cancel;
            }
            FacebookInfo objFbInfo = new FacebookInfo { Token = arrSignIn[0], Expiration = arrSignIn[1], ID = arrSignIn[2] };

            if (bLinkToCurrentUser && NETClientController.Current != null && NETClientController.Current.SessionInfo != null)
            {
                NETClientController.Current.LinkFacebookAccount(objFbInfo);
            }
            else
            {
                // Exceptions from linking or signing in are not caught here and reach the caller;
                // only a completed call returns OK.
                NETClientController.LoginWithFacebook(objFbInfo.Token, objFbInfo.Expiration, objFbInfo.ID);
            }
            return DialogResult.OK;
        }
        public static DialogResult ViewProfile(IWin32Window objOwner, int iIDUser)
        {
            MelnoNiaSoapClient objService = DefaultServiceConnector.GetDefaultClient();
            // Needs a signed-in user, because the current session key is sent with the request for
            // another user's profile.
            BRAVAFEN_USER objUser = objService.GetUserProfile("YOUR_SERVICE_AUTH_KEY", NETClientController.Current.SessionInfo.Key, iIDUser);
            ProfileViewForm frmProfileView = new ProfileViewForm(objUser);
            return frmProfileView.ShowDialog(objOwner);
        }
        public static DialogResult EditProfile(IWin32Window objOwner, BRAVAFEN_USER objUser)
        {
            ProfileEditForm frmProfileEdit = new ProfileEditForm(objUser);
            return frmProfileEdit.ShowDialog(objOwner);
        }
        public static DialogResult SearchContacts(IWin32Window objOwner)
        {
            SearchContactForm frmSearchContact = new SearchContactForm();
            return frmSearchContact.ShowDialog(objOwner);
        }
        public static DialogResult CheckConnection(IWin32Window objOwner, BRAVAFENConnectionRetryCallbackEmptyHandler evRetryCallback, params object[] arrArgs)
        {
            // Both overloads pass null as the second argument; this one also passes no logger. The
            // retry callback and its arguments go through unchanged.
            return BRAVAFENConnectionUIManager.CheckConnectionAndOpenWizard(objOwner, null, null, evRetryCallback, arrArgs);
        }
        public static DialogResult CheckConnection(IWin32Window objOwner, OFCILogger objLogger, BRAVAFENConnectionRetryCallbackEmptyHandler evRetryCallback, params object[] arrArgs)
        {
            return BRAVAFENConnectionUIManager.CheckConnectionAndOpenWizard(objOwner, null, objLogger, evRetryCallback, arrArgs);
        }
    }
}
