/*
 * Lets the user pick or type a group name. The list joins the caller's groups, with duplicates
 * dropped ignoring case, to names from the product registry source until ten are listed, and shows
 * them sorted. A given default is preselected when present; otherwise a lone caller group is
 * chosen. OK takes the selection, or the typed text as a new first group, saves the list back to
 * the registry source and closes with DialogResult true, and SelectedGroup then returns the
 * choice.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Linq;
using PELRIMEX.Common.Interface;
using PELRIMEX.Common.Interface.Services;

namespace PELRIMEX.Interface.UI
{
    /// <summary>
    /// Interaction logic for WindowGroup.xaml
    /// </summary>
    public partial class WindowGroup : Window
    {
        /// <summary>
        /// The cap limits only the top-up from the registry source; every valid caller group is
        /// kept, even past ten.
        /// </summary>
        private const int CONST_I_MAX_GROUP_QUANTITY = 10;
        /// <summary>
        /// Holds the default group until OK, then the chosen one; on cancel it keeps the default,
        /// or stays empty.
        /// </summary>
        private string _sSelectedGroup = String.Empty;

        /// <param name="lstGroups">List of Groups</param>
        public WindowGroup(List<string> lstGroups)
        {
            DialogAutoPositioner.AttachPositionerToWindow(this);

            InitializeComponent();

            Initialize(lstGroups);
        }

        /// <param name="lstGroups">List of Groups</param>
        /// <param name="sDefaultGroup">Default Group Selected or Group to add</param>
        public WindowGroup(List<string> lstGroups, string sDefaultGroup)
        {
            DialogAutoPositioner.AttachPositionerToWindow(this);

            InitializeComponent();

            if (sDefaultGroup != null)
            {
                _sSelectedGroup = sDefaultGroup;
            }

            Initialize(lstGroups);
        }

        private void Initialize(List<string> lstOriginalGroups)
        {
            List<string> lstGroups = new List<string>();
            // Case-insensitive keys drop duplicates such as "Work" and "work", keeping the first
            // one seen.
            Dictionary<string, string> mapVerifyExists = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase);

            // List of unique tags
            foreach (string sTag in lstOriginalGroups)
            {
                // Null, empty and whitespace-only names are skipped.
                if (!String.IsNullOrEmpty(sTag) &&
                    sTag.Trim().Length > 0 &&
                    (!mapVerifyExists.ContainsKey(sTag)))
                {
                    lstGroups.Add(sTag);
                    mapVerifyExists.Add(sTag, sTag);
                }
            }

            // SOURCE: Load Product Registry Source
            if (lstGroups.Count < CONST_I_MAX_GROUP_QUANTITY)
            {
                string[] arrSource = ServiceRegistryCommon.GetProductGroupsSource();

                // Stops at ten groups or at the end of the source: with 7 caller groups and 5 new
                // source names, only the first 3 are added.
                for (int iTagIndex = 0; lstGroups.Count < CONST_I_MAX_GROUP_QUANTITY && arrSource.Length - 1 >= iTagIndex; iTagIndex++)
                {
                    string sTag = arrSource[iTagIndex];

                    if (!HasGroup(lstGroups, sTag))
                    {
                        lstGroups.Add(arrSource[iTagIndex]); // Source tags can't be used, they need to be lower.
                    }
                }
            }

            cboGroup.ItemsSource = lstGroups.OrderBy(sGroup => sGroup).ToList();

            // The default is selected only when the merged list holds it, ignoring case.
            if (!string.IsNullOrEmpty(_sSelectedGroup) &&
                lstGroups.Contains(_sSelectedGroup, StringComparer.InvariantCultureIgnoreCase))
            {
                cboGroup.SelectedItem = _sSelectedGroup;
            }
            else if (mapVerifyExists.Keys.Count == 1)
            {
                // Select the first one or the default only if a single one was found.
                cboGroup.SelectedItem = mapVerifyExists.Values.First();
            }
        }

        private bool HasGroup(List<string> lstGroups, string sGroup)
        {
            foreach (string sSavedGroup in lstGroups)
            {
                if (sSavedGroup.Equals(sGroup, StringComparison.CurrentCultureIgnoreCase))
                {
                    return true;
                }
            }

            return false;
        }

        #region Design

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // This is the sorted list built by Initialize, so the saved source keeps that order
            // apart from a typed group put at the top.
            List<string> lstGroups = (cboGroup.ItemsSource as List<string>);
            _sSelectedGroup = cboGroup.SelectedValue as string;

            // @@ Add the new Group to Current Source && Save
            if (String.IsNullOrEmpty(_sSelectedGroup) || _sSelectedGroup.Trim().Length == 0)
            {
                // Insert as new first item => manual new group
                _sSelectedGroup = cboGroup.Text;
                // Blank typed text returns without closing, leaving the dialog open with no result
                // set.
                if (String.IsNullOrEmpty(_sSelectedGroup) || _sSelectedGroup.Trim().Length == 0)
                {
                    return;
                }
                lstGroups.Insert(0, _sSelectedGroup);
            }

            // @@ Save Source
            if (lstGroups.Count > 0)
            {
                ServiceRegistryCommon.SetProductGroupsSource(lstGroups.ToArray());
            }

            DialogResult = true;
            Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            cboGroup.Focus();
        }

        #endregion

        #region Getters

        public String SelectedGroup
        {
            get { return _sSelectedGroup; }
        }

        #endregion
    }
}
