/*
 * Runs an invite dialog with two routes to new friends. An address typed into the box goes to the
 * OnAddEmail callback of WindowInviteFriendsService, and the result appears in the e-mail status
 * text. The Facebook button logs in or links the account with extra permissions and asks the same
 * service for Facebook friends who have no friendship here yet. It then opens
 * WindowSelectFriendsFacebookAdd so the user can pick among them. The session key read in the
 * constructor goes into each friend's avatar URL, and each button hides both status texts first,
 * so only the latest outcome is visible.
 */
using System;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Controls;
using System.Windows.Input;
using OblaDex.Core.Model;
using OblaDex.Interface.Properties;
using OblaDex.Interface.ViewModel;
using PELRIMEX.Common.Interface.Classes;
using PELRIMEX.Common.Interface.Services;
using JaldeFen.NET.Client;

namespace OblaDex.Interface
{
	public partial class WindowInviteFriends : Window
	{
		/// <summary>
		/// Composite format with four slots, filled in RunWindowSelectFriends with the user's ID,
		/// the session key, the width and the height.
		/// </summary>
		private const string CONST_S_FRIEND_AVATAR_URL_FORMAT_WITH_SESSION = "https://www.northwind.example/Access/UserAvatar.ashx?&ID={0}&service=obladex&sk={1}&width={2}&height={3}";
		/// <summary>
		/// Message box text whose slot {0} receives the exception message.
		/// </summary>
		private const string CONST_S_UNEXPECTED_ERROR = "WARNING: an unexpected error has occurred. The system was able to detect it but you may need to repeat your last action. If the problem continues, please contact the Northwind support team at support@northwind.example.\n\nMessage: {0}";

		/// <summary>
		/// Fetched once in the constructor and reused in every friend avatar URL this window
		/// builds.
		/// </summary>
		private string _sSessionKey = string.Empty;

		public WindowInviteFriends()
		{
			this.InitializeComponent();
			this.TxtBoxEmail.Text = "";
			this.txtStatusInviteEmail.Text = "";
			this.txtStatusInviteFacebook.Text = "";
			// Both status texts start hidden, and only the button handlers show them once there is
			// an outcome to report.
			this.txtStatusInviteEmail.Visibility = Visibility.Collapsed;
			this.txtStatusInviteFacebook.Visibility = Visibility.Collapsed;
			_sSessionKey = WindowInviteFriendsService.OnGetSessionKey();
		}

		private void btnClose_Click(object sender, RoutedEventArgs e)
		{
			// Closing always reports true, so the caller can't tell from the result alone whether
			// any invitation was sent.
			this.DialogResult = true;
			this.Close();
		}

		private void btnInvite_Click(object sender, RoutedEventArgs e)
		{
			txtStatusInviteEmail.Visibility = Visibility.Collapsed;
			txtStatusInviteFacebook.Visibility = Visibility.Collapsed;

			// The callback is optional; when it isn't set, the click only clears the box and no
			// status appears.
			if (WindowInviteFriendsService.OnAddEmail != null)
			{
				txtStatusInviteEmail.Visibility = Visibility.Visible;
				// The callback returns whether the mail went out; the box text is passed as typed,
				// so judging an empty or malformed address is left to the callback.
				bool bVerificaSeEMailFoiEnviado = WindowInviteFriendsService.OnAddEmail(TxtBoxEmail.Text);
				if (bVerificaSeEMailFoiEnviado == true)
				{
					// Slot {0} of the resource receives the address, which is read here before the
					// box is cleared below.
					txtStatusInviteEmail.Text = String.Format(OblaDex.Interface.Properties.Resources.invite_email_sent_successfully, TxtBoxEmail.Text);
				}
				else
				{
					txtStatusInviteEmail.Text = OblaDex.Interface.Properties.Resources.invite_email_sent_failed;
				}
			}
			
			// The box is cleared after either outcome, and also when no callback is set.
			TxtBoxEmail.Text = "";
		}

		private void btnAddFacebook_Click(object sender, RoutedEventArgs e)
		{
			txtStatusInviteEmail.Visibility = Visibility.Collapsed;
			txtStatusInviteFacebook.Visibility = Visibility.Collapsed;

			// Without the permissions callback the click does nothing beyond hiding the status
			// texts; not even the login runs.
			if (WindowInviteFriendsService.OnGetFacebookExtraPermissions != null)
			{
				string[] arrPermissions = WindowInviteFriendsService.OnGetFacebookExtraPermissions();
				// Wraps this WPF window's native handle as a Windows Forms owner so the login
				// dialog can be parented to this window.
				IWin32Window mainWindowWrapper = new PELRIMEX.Common.Interface.WindowOwner(new System.Windows.Interop.WindowInteropHelper(this).Handle);
				System.Windows.Forms.DialogResult dlg = NETInterfaceController.LoginWithOrLinkToFacebook(mainWindowWrapper, true, arrPermissions);
				// Any result other than OK, such as a cancelled login, leaves both status texts
				// hidden.
				if (dlg == System.Windows.Forms.DialogResult.OK)
				{
					if (WindowInviteFriendsService.OnGetFacebookFriendsWithoutOblaDexFriendship != null)
					{
						ISocialUser[] arrPossibleNewFriends = WindowInviteFriendsService.OnGetFacebookFriendsWithoutOblaDexFriendship();
						// An empty result, or null when the web call failed, shows the "no user
						// found" text.
						if (arrPossibleNewFriends != null && arrPossibleNewFriends.Length > 0)
						{
							RunWindowSelectFriends(arrPossibleNewFriends);
						}
						else
						{
							txtStatusInviteFacebook.Visibility = Visibility.Visible;
							txtStatusInviteFacebook.Text = OblaDex.Interface.Properties.Resources.no_user_found;
						}
					}
				}
			}
		}

		private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			this.DragMove();
		}

		/// <summary>
		/// Method responsable for displaying an error message when there is an unexpected error.
		/// </summary>
		/// <param name="sMethodCaller">The name of the method that called HandleUnexpectedError (ClassName.MethodName)</param>
		private static void HandleUnexpectedError(string sMethodCaller, Exception excUnexpected)
		{
			// The caller name is logged before the exception and before the blocking message box,
			// so the log holds the details while the box is still open.
			ServiceLogger.LogMessage(string.Format("*** UNEXPECTED ERROR while calling the method {0}. See details below", sMethodCaller));
			ServiceLogger.LogError(excUnexpected);
			TopMostMessageBox.Show(string.Format(CONST_S_UNEXPECTED_ERROR, excUnexpected.Message), "Unexpected Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
		}

		private void RunWindowSelectFriends(ISocialUser[] arrPossibleNewFriends)
		{
			NewUsersFriendFacebook vmUsers = new NewUsersFriendFacebook();
			foreach (ISocialUser item in arrPossibleNewFriends)
			{
				// Each friend gets a 40 by 40 avatar; for example, user ID 123 fills slot {0} with
				// "123", slot {1} with the session key, and both size slots with 40.
				string url = String.Format(CONST_S_FRIEND_AVATAR_URL_FORMAT_WITH_SESSION, item.UserID.ToString(), _sSessionKey, 40, 40);
				vmUsers.LstNewUserFriendFacebook.Add(new NewUserFriendFacebook(item.Name, url, item.Email));
			}


			// Only the dialog and the status steps are guarded; an exception while building the
			// list above propagates to the click handler.
			try
			{
				WindowSelectFriendsFacebookAdd wdSelectFriends = new WindowSelectFriendsFacebookAdd(vmUsers);
				System.Windows.Interop.WindowInteropHelper wih = new System.Windows.Interop.WindowInteropHelper(wdSelectFriends);
				// The owner is set through the native handle, so the selection dialog is tied to
				// this invite window.
				wih.Owner = (new System.Windows.Interop.WindowInteropHelper(this)).Handle;
				bool? bRetornoOk = wdSelectFriends.ShowDialog();

				// The Facebook status is shown whatever the dialog returns.
				this.txtStatusInviteFacebook.Visibility = Visibility.Visible;

				if (bRetornoOk == true)
				{
					// Counts the items still ticked after the dialog closed; these are the same
					// view model objects the dialog bound to.
					int iCont = 0;
					foreach (NewUserFriendFacebook item in vmUsers.LstNewUserFriendFacebook)
					{
						if (item.IsChecked == true)
							iCont++;
					}

					// Exactly one selection gets an empty suffix and the "was" resource, and every
					// other count, zero included, gets "s" and "were"; for example, 2 ticked fills
					// the format with "2", "s" and the "were" text.
					if (iCont == 1)
					{
						txtStatusInviteFacebook.Text = String.Format(OblaDex.Interface.Properties.Resources.friends_face_invitation, iCont.ToString(), "", OblaDex.Interface.Properties.Resources.was);
					}
					else
					{
						txtStatusInviteFacebook.Text = String.Format(OblaDex.Interface.Properties.Resources.friends_face_invitation, iCont.ToString(), "s", OblaDex.Interface.Properties.Resources.were);
					}
				}
				else
				{
					// Cancel, or closing the dialog in any way that leaves its result other than
					// true, shows the no-invitation text.
					txtStatusInviteFacebook.Text = OblaDex.Interface.Properties.Resources.no_friends_face_invitation;
				}
			}
			catch (Exception exc)
			{
				HandleUnexpectedError("WindowInviteFriends.btnAddFacebook_Click()", exc);
			}
		}
	}
}
