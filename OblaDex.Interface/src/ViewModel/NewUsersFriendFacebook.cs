/*
 * Holds the friend rows for the Facebook invite window and counts the ticked ones. Each
 * NewUserFriendFacebook fixes its name, avatar and e-mail at construction, and only IsChecked
 * changes afterwards, raising PropertyChanged so bound check boxes stay in step. QtUserSelected
 * recounts the whole list on every read.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

namespace OblaDex.Interface.ViewModel
{
    /// <summary>
    /// The friends offered in WindowSelectFriendsFacebookAdd.
    /// </summary>
    public class NewUsersFriendFacebook
    {
        public NewUsersFriendFacebook()
        {
            LstNewUserFriendFacebook = new ObservableCollection<NewUserFriendFacebook>();
        }

        public ObservableCollection<NewUserFriendFacebook> LstNewUserFriendFacebook { get; private set; }

        /// <summary>
        /// Count text of the ticked rows.
        /// </summary>
        public string QtUserSelected
        {
            // Only rows whose IsChecked is exactly true count; false and null (an indeterminate
            // box) do not, so two ticked rows out of five give "2".
            get { return LstNewUserFriendFacebook.Count(u => u.IsChecked == true).ToString(); }
        }
    }

    public class NewUserFriendFacebook : INotifyPropertyChanged
    {
        private bool? _bIsChecked = false;

        public NewUserFriendFacebook(string sName, string sAvatarUrl, string sEmail)
        {
            Name = sName;
            AvatarUrl = sAvatarUrl;
            Email = sEmail;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public string Name { get; private set; }
        public string AvatarUrl { get; private set; }
        public string Email { get; private set; }

        public bool? IsChecked
        {
            get { return _bIsChecked; }
            set
            {
                // Assigning the value it already holds raises nothing.
                if (_bIsChecked != value)
                {
                    _bIsChecked = value;
                    if (PropertyChanged != null)
                        PropertyChanged(this, new PropertyChangedEventArgs("IsChecked"));
                }
            }
        }
    }
}
