/*
 * Modal list where the user ticks Facebook friends to invite. It binds to the
 * NewUsersFriendFacebook view model it receives, so the caller can read the ticks after the dialog
 * closes. Add sends one invitation per ticked friend through WindowInviteFriendsService.OnAddEmail
 * and closes with true; Cancel closes with false.
 */
using System.Windows;
using System.Windows.Controls;
using PELRIMEX.Common.Interface.Classes;
using OblaDex.Interface.ViewModel;
using PELRIMEX.Common.Interface.Services;
using System.Windows.Input;

namespace OblaDex.Interface
{
	public partial class WindowSelectFriendsFacebookAdd : Window
	{
		private NewUsersFriendFacebook _vmUsers = null;
		
		public WindowSelectFriendsFacebookAdd(NewUsersFriendFacebook VmUsers)
			: base()
		{
			_vmUsers = VmUsers;
			
			InitializeComponent();
			// Binding to the shared view model makes checkbox changes write straight into the
			// caller's objects.
			this.DataContext = _vmUsers;
		}

		private void btnAdd_Click(object sender, RoutedEventArgs e)
		{
			foreach (NewUserFriendFacebook item in _vmUsers.LstNewUserFriendFacebook)
			{
				if (item.IsChecked == true)
				{
					// The send result is ignored, and the dialog closes with true whatever each
					// call returned.
					WindowInviteFriendsService.OnAddEmail(item.Email);
				}
			}

			this.DialogResult = true;
			this.Close();
		}

		private void btnCancel_Click(object sender, RoutedEventArgs e)
		{
			this.DialogResult = false;
			this.Close();
		}

		private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			this.DragMove();
		}

		private void cboxSelectAll_Unchecked(object sender, RoutedEventArgs e)
		{
			foreach (NewUserFriendFacebook item in _vmUsers.LstNewUserFriendFacebook)
			{
				// Setting each item flag is how select-all and clear-all reach the individual
				// checkboxes through the binding.
				item.IsChecked = false;
			}
		}

		private void cboxSelectAll_Checked(object sender, RoutedEventArgs e)
		{
			foreach (NewUserFriendFacebook item in _vmUsers.LstNewUserFriendFacebook)
			{
				item.IsChecked = true;
			}
		}

		private void cboxSelectItem_Checked(object sender, RoutedEventArgs e)
		{
			// Both item handlers recompute the count from the view model, so checking and
			// unchecking run the same refresh.
			this.txtQuantItensSelected.Text = _vmUsers.QtUserSelected;
		}

		private void cboxSelectItem_Unchecked(object sender, RoutedEventArgs e)
		{
			this.txtQuantItensSelected.Text = _vmUsers.QtUserSelected;
		}


	}
}
