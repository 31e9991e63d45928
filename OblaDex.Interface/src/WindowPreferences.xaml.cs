/*
 * Backs the preferences window, which offers a group choice, a reminder interval and a minimum
 * idle time. Both intervals are read from ServiceRegistry as minutes when the window is built and
 * converted to enum values. A bound property is written back as minutes as soon as it changes, so
 * the change is saved even if the close button is never pressed. The chosen group is kept only in
 * _iGroupID and returned through Preferences. FirePropertyChanged raises PropertyChanged for
 * HasGroup and the two interval properties.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.ComponentModel;
using OblaDex.Core.Model;
using System.Windows.Controls;
using PELRIMEX.Common.Interface.Classes;
using PELRIMEX.Common.Interface.Services;
using OblaDex.Interface.Services;
using System.Windows.Interop;
using OblaDex.Interface.Converters;
using PELRIMEX.Common.Interface.General.FriendlyEnumValues;

namespace OblaDex.Interface
{
    /// <summary>
    /// Reminder intervals shown in the preferences combo. NEVER has no minute value: the
    /// conversions below map it to 0 minutes when saving, and a stored 0 converts back to it.
    /// </summary>
    public enum NotificationTimeEnum
    {
        [LocalizableDescription("every_30_minutes", typeof(Properties.Resources))]
        EVERY_30_MINUTES,
        [LocalizableDescription("every_1_hour", typeof(Properties.Resources))]
        EVERY_1_HOUR,
        [LocalizableDescription("every_2_hours", typeof(Properties.Resources))]
        EVERY_2_HOURS,
        [LocalizableDescription("every_4_hours", typeof(Properties.Resources))]
        EVERY_4_HOURS,
        [LocalizableDescription("never", typeof(Properties.Resources))]
        NEVER
    }

    /// <summary>
    /// Idle intervals: ConvertIdleTimeinEnumTime and MinimumIdleTimeInMinutes map the members to 1,
    /// 3, 5, 10 and 15 minutes.
    /// </summary>
    public enum MinimumIdleTimeEnum
    {
        [LocalizableDescription("time_1_minute", typeof(Properties.Resources))]
        MIN_1_MINUTE,
        [LocalizableDescription("time_3_minute", typeof(Properties.Resources))]
        MIN_3_MINUTE,
        [LocalizableDescription("time_5_minute", typeof(Properties.Resources))]
        MIN_5_MINUTE,
        [LocalizableDescription("time_10_minute", typeof(Properties.Resources))]
        MIN_10_MINUTE,
        [LocalizableDescription("time_15_minute", typeof(Properties.Resources))]
        MIN_15_MINUTE,
    }

    /// <summary>
    /// Interaction logic for WindowPreferences.xaml
    /// </summary>
    public partial class WindowPreferences : Window, INotifyPropertyChanged
    {
        private bool _bHasGroup = false;
        /// <summary>
        /// A value of 0 means the blank entry, that is, no group; it stays 0 until a selection
        /// change sets it.
        /// </summary>
        private int _iGroupID = 0;
        private NotificationTimeEnum _enumNotificationTime;
        private MinimumIdleTimeEnum _enumMinimumIdleTime;
        public event PropertyChangedEventHandler PropertyChanged;

        public WindowPreferences(IGroup[] arrGroups, IUserPreferences objPreferences)
        {
            // Both fields are set before InitializeComponent, so anything that reads them while
            // the XAML loads sees the stored settings rather than the first enum member.
            _enumNotificationTime = ConvertTimeinEnumTime(ServiceRegistry.GetNotificationTime());

            _enumMinimumIdleTime = ConvertIdleTimeinEnumTime(ServiceRegistry.GetMinimumIdleTime());

            InitializeComponent();
            FillGroupCombo(arrGroups, objPreferences);
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult on a window shown with ShowDialog ends the dialog; the caller
            // sees true.
            DialogResult = true;
            this.Close();
        }

        void cboGroups_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The blank entry is a Group with ID 0, so choosing it resets _iGroupID to 0.
            Group objGroup = cboGroups.SelectedValue as Group;
            _iGroupID = objGroup.ID;
        }

        /// <summary>
        /// Maps stored minutes to an interval. The 0 saved for NEVER maps back to NEVER; any value
        /// other than 0, 30, 60, 120 or 240 falls back to every 4 hours.
        /// </summary>
        private NotificationTimeEnum ConvertTimeinEnumTime(int iTime)
        {
            switch (iTime)
            {
                case 0:
                     return NotificationTimeEnum.NEVER;
                case 30:
                     return NotificationTimeEnum.EVERY_30_MINUTES;
                case 60:
                     return NotificationTimeEnum.EVERY_1_HOUR;
                case 120:
                     return NotificationTimeEnum.EVERY_2_HOURS;
                case 240:
                     return NotificationTimeEnum.EVERY_4_HOURS;
                default:
                     return NotificationTimeEnum.EVERY_4_HOURS;
            }
        }

        /// <summary>
        /// Maps stored minutes to an idle interval. Values other than 1, 3, 5, 10 or 15 fall back
        /// to five minutes; for example, 7 gives MIN_5_MINUTE.
        /// </summary>
        private MinimumIdleTimeEnum ConvertIdleTimeinEnumTime(int iTime)
        {
            switch (iTime)
            {
                case 1:
                    return MinimumIdleTimeEnum.MIN_1_MINUTE ;
                case 3:
                    return MinimumIdleTimeEnum.MIN_3_MINUTE;
                case 5:
                    return MinimumIdleTimeEnum.MIN_5_MINUTE;
                case 10:
                    return MinimumIdleTimeEnum.MIN_10_MINUTE;
                case 15:
                    return MinimumIdleTimeEnum.MIN_15_MINUTE;
                default:
                    return MinimumIdleTimeEnum.MIN_5_MINUTE;
            } 
        }

        /// <summary>
        /// If arrGroups is null, the combo is left without items and HasGroup stays false.
        /// Otherwise a blank entry with ID 0 goes first, so two groups give three items, and
        /// HasGroup is true when at least one real group exists.
        /// </summary>
        private void FillGroupCombo(IGroup[] arrGroups, IUserPreferences objPreferences)
        {
            IList<IGroup> lstGroup;

            if (arrGroups != null)
            {
                HasGroup = arrGroups.Count() > 0;
                lstGroup = new List<IGroup>(arrGroups);

                lstGroup.Insert(0, new Group() { ID = 0, Name = string.Empty });
                cboGroups.ItemsSource = lstGroup.ToArray();

                // Missing preferences or a saved GroupID of 0 select the blank entry. A saved ID
                // not among the groups makes FirstOrDefault return null, so nothing is selected.
                if (objPreferences != null && objPreferences.GroupID != 0)
                {
                    // The search runs over arrGroups, so the blank entry can never match.
                    var objGroupSelected = arrGroups.FirstOrDefault(objGroup => objGroup.ID == objPreferences.GroupID);
                    cboGroups.SelectedItem = objGroupSelected;
                }
                else
                {
                    cboGroups.SelectedItem = lstGroup[0];
                }
            }
        }

        public bool HasGroup
        {
            get
            {
                return _bHasGroup;
            }
            set
            {
                // Raises PropertyChanged only on a real change, so assigning the same value is
                // silent.
                if (_bHasGroup != value)
                {
                    _bHasGroup = value;
                    FirePropertyChanged("HasGroup");
                }
            }
        }

        public IUserPreferences Preferences
        {
            get
            {
                // Each read builds a new object that carries only the group ID.
                return new UserPreferences() { GroupID = _iGroupID };
            }
        }

        public NotificationTimeEnum NotificationTime
        {
            get
            {
                return _enumNotificationTime;
            }
            set
            {
                if (_enumNotificationTime != value)
                {
                    _enumNotificationTime = value;
                    // Saves before notifying. NotificationTimeInMinutes reads the field that was
                    // just assigned; for example, EVERY_2_HOURS stores 120.
                    ServiceRegistry.SetNotificationTime(this.NotificationTimeInMinutes);
                    FirePropertyChanged("NotificationTime");
                }
            }
        }

        public MinimumIdleTimeEnum MinimumIdleTime
        {
            get
            {
                return _enumMinimumIdleTime;
            }
            set
            {
                if (_enumMinimumIdleTime != value)
                {
                    _enumMinimumIdleTime = value;
                    // Saves the new value as minutes; for example, MIN_10_MINUTE stores 10.
                    ServiceRegistry.SetMinimumIdleTime(this.MinimumIdleTimeInMinutes);
                    this.FirePropertyChanged("MinimumIdleTime");
                }
            }
        }

        public int NotificationTimeInMinutes
        {
            get
            {
                // Inverse of ConvertTimeinEnumTime for the timed members; for example,
                // EVERY_1_HOUR gives 60. Anything else, NEVER included, gives 0.
                switch (_enumNotificationTime)
                {
                    case NotificationTimeEnum.EVERY_30_MINUTES:
                        return 30;
                    case NotificationTimeEnum.EVERY_1_HOUR:
                        return 60;
                    case NotificationTimeEnum.EVERY_2_HOURS:
                        return 120;
                    case NotificationTimeEnum.EVERY_4_HOURS:
                        return 240;
                    default:
                        return 0;
                }
            }
        }

        public int MinimumIdleTimeInMinutes
        {
            get
            {
                // Each declared member has its own case, so the default of 5 is reached only by a
                // numeric value outside the enum.
                switch (_enumMinimumIdleTime)
                {
                    case MinimumIdleTimeEnum.MIN_1_MINUTE:
                        return 1;
                    case MinimumIdleTimeEnum.MIN_3_MINUTE:
                        return 3;
                    case MinimumIdleTimeEnum.MIN_5_MINUTE:
                        return 5;
                    case MinimumIdleTimeEnum.MIN_10_MINUTE:
                        return 10;
                    case MinimumIdleTimeEnum.MIN_15_MINUTE:
                        return 15;
                    default:
                        return 5;
                }
            }
        }

        protected void FirePropertyChanged(string sPropertyName)
        {
            // When no handler is attached, nothing is raised.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(sPropertyName));
        }
    }
}
