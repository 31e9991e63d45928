/*
 * Shows a project's levels (project views) in a list, lets the user narrow it by search terms,
 * change which rows are selected, and edit each level's name, description, elevation, type and
 * floors in place. Most actions are passed to the host through the public events. Each call gets
 * the parent window handle and a project built from the current selection, either the selected
 * views or the products those views hold. After add, delete and select, the list is rebuilt from
 * the project that results, and the CurrentLevels setter raises PropertyChanged so the binding
 * picks up the new collection. Inline edits depend on call order: each field's GotFocus stores its
 * text in OldValue before its LostFocus checks the new text, which is how a rejected value is put
 * back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Collections.ObjectModel;
using PELRIMEX.IO.File.Data;
using PELRIMEX.Common.Interface;
using System.Windows.Interop;
namespace PELRIMEX.Interface.UI
{
    /// <summary>
    /// Interaction logic for WindowLevels.xaml
    /// </summary>
    public partial class WindowLevels : Window, System.ComponentModel.INotifyPropertyChanged
    {
        #region CONST

        /// <summary>
        /// Requires at least one letter or digit; spaces and underscores may appear anywhere.
        /// "Level 1" and "_B2" match, while "", "   " and "__" do not.
        /// </summary>
        private const string CONST_S_REGEX_CHARS_AND_NUMBERS = "^[A-Za-z0-9 _]*[A-Za-z0-9][A-Za-z0-9 _]*$";
        /// <summary>
        /// Allows an optional minus sign, digits and an optional dot followed by digits. It also
        /// matches "", "-", "." and "-.", so TryParse in the elevation handler must still reject
        /// those. "1e3" and "+2" do not match.
        /// </summary>
        private const string CONST_S_REGEX_FLOAT = @"^-?[0-9]*(?:\.[0-9]*)?$";
        /// <summary>
        /// Positive integer with no leading zero: "1" and "42" match, while "0", "07", "-3" and ""
        /// do not. Values too large for an int still match and are left to Int32.TryParse.
        /// </summary>
        private const string CONST_S_REGEX_INT_POSITIVE = @"^[1-9]\d*$";

        /// <summary>
        /// The message texts are read from resources once for each window instance, when its fields
        /// are initialised.
        /// </summary>
        private string CONST_S_VIEW_NOT_FOUND_MESSAGE = Properties.Resources.msgSearchNotFound;
        private string CONST_S_VIEW_NOT_FOUND_CAPTION = Properties.Resources.dlgSearchNotFoundTitle;

        private string CONST_S_NO_SELECTION = Properties.Resources.msgNoSelection;
        private string CONST_S_NO_SELECTION_TITLE = Properties.Resources.dlgNoSelectionTitle;

        private string CONST_S_MESSAGE_TITLE = Properties.Resources.dlgLevelsMsg;
        private string CONST_S_MESSAGE_INVALID_NAME = Properties.Resources.msgInvalidName;
        private string CONST_S_MESSAGE_NAME_AlREADY_EXISTS = Properties.Resources.msgNameAlreadyExists;

        private string CONST_S_MESSAGE_INVALID_ELEVATION = Properties.Resources.msgInvalidElevation;

        private string CONST_S_MESSAGE_INVALID_TYPE = Properties.Resources.msgInvalidType;
        #endregion
        #region PUBLIC DELEGATES
        /// <summary>
        /// Host callbacks. Each gets the parent window handle and returns a bool that this window
        /// never reads. DELETE takes the project by ref and SELECT hands one back through out, so
        /// in both cases the host supplies the project the window goes on to show.
        /// </summary>
        public delegate bool BOMStarting(IntPtr iParentHwnd, PELRIMEXProject objSelectionProject);
        public delegate bool ADDStarting(IntPtr iParentHwnd, PELRIMEXProject objSelectionProject);
        public delegate bool DELETEStarting(IntPtr iParentHwnd, ref PELRIMEXProject objProjectWithSelViews);
        public delegate bool SELECTStarting(IntPtr iParentHwnd, string SNameView, out PELRIMEXProject objSelectionProject);
        public delegate bool ZOOMLEVELStarting(IntPtr iParentHwnd, PELRIMEXProject objProjectWithSelViews);
        public delegate bool CHANGEStarting(IntPtr iParentHwnd, PELRIMEXProjectView objOldView, PELRIMEXProjectView objNewView);
        #endregion
        #region PRIVATE MEMBERS
        /// <summary>
        /// The project whose views are listed. DoDelete and DoSelect replace it with the project
        /// the host returns.
        /// </summary>
        private PELRIMEXProject _objPELRIMEXProject;
        /// <summary>
        /// The result of the last search, a clone of the project holding only the matching views.
        /// Cancelling the search resets it to null.
        /// </summary>
        private PELRIMEXProject _objPELRIMEXProjectSearch;

        private IntPtr _iParentHandle;
        private IntPtr _iHandle;

        /// <summary>
        /// Backing list for the bound levels view. Assign it through CurrentLevels so that
        /// PropertyChanged is raised.
        /// </summary>
        private ObservableCollection<PELRIMEXProjectView> _lstCurrentLevels;

        /// <summary>
        /// Holds the text a field had when it last got focus. It is written back on failed
        /// validation, and for a rename it becomes the old name sent to OnCHANGE.
        /// </summary>
        private string _sOldValue;
        #endregion
        #region PUBLIC PROPERTIES

        /// <summary>
        /// The setter only notifies when the collection object is replaced. Changes made inside the
        /// collection rely on ObservableCollection's own notifications.
        /// </summary>
        public ObservableCollection<PELRIMEXProjectView> CurrentLevels
        {
            get
            {
                return _lstCurrentLevels;
            }
            set
            {
                _lstCurrentLevels = value;
                FirePropertyChanged("CurrentLevels");
            }
        }

        private PELRIMEXProject Project
        {
            get { return _objPELRIMEXProject; }
            set { _objPELRIMEXProject = value; }
        }

        public string OldValue
        {
            get { return _sOldValue; }
            set { _sOldValue = value; }
        }

        #endregion
        #region PUBLIC EVENTS
        public event BOMStarting OnBOMClicked;
        public event ADDStarting OnADDClicked;
        public event DELETEStarting OnDELETEClicked;
        public event SELECTStarting OnSELECTClicked;
        public event ZOOMLEVELStarting OnZOOMLEVELClicked;
        public event CHANGEStarting OnCHANGE;
        #endregion
        #region PUBLIC METHODS
        /// <summary>
        /// InitializeComponent must run before Initialize, because Initialize reads lvLevels and
        /// the buttons that it creates.
        /// </summary>
        public WindowLevels(PELRIMEXProject objPELRIMEXProject, IntPtr iOwner)
        {
            DialogAutoPositioner.AttachPositionerToWindow(this);
            InitializeComponent();
            Initialize(objPELRIMEXProject, iOwner);
        }

        /// <summary>
        /// Lists the project's views and sets the buttons for the empty starting selection. The
        /// window handle is read before the window is shown.
        /// </summary>
        private void Initialize(PELRIMEXProject objPELRIMEXProject, IntPtr iParentHandle)
        {
            Project = objPELRIMEXProject;
            _iParentHandle = iParentHandle;
            _iHandle = new System.Windows.Interop.WindowInteropHelper(this).Handle;
            _sOldValue = string.Empty;
            FillPELRIMEXProjectViews(objPELRIMEXProject.GetViews());
            EnabledButtons();
        }
        #endregion
        #region EVENT HANDLERS
        /// <summary>
        /// Updates the buttons first. With exactly one row selected and a zoom handler attached, it
        /// passes the host a project clone whose products are those of the selected view.
        /// </summary>
        private void lvLevels_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            EnabledButtons();
            if (lvLevels.SelectedItems.Count == 1)
            {
                if (OnZOOMLEVELClicked != null)
                {
                    OnZOOMLEVELClicked(_iParentHandle, GetProjectWithItemsSelected());
                    return;
                }
            }
        }
        /// <summary>
        /// Restores the full, unfiltered list from Project after a search is cancelled.
        /// </summary>
        public void txtSearch_SearchCancelled(object sender, RoutedEventArgs e)
        {
            _objPELRIMEXProjectSearch = null;
            CurrentLevels.Clear();
            FillPELRIMEXProjectViews(Project.GetViews());
        }

        public void txtSearch_SearchRequested(object sender, SearchFieldControl.SearchRequestedRoutedEventArgs e)
        {
            DoSearch();
        }
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        private void btnAll_Click(object sender, RoutedEventArgs e)
        {
            DoSelectAllItems();
        }

        private void btnNone_Click(object sender, RoutedEventArgs e)
        {
            DoDeselectAllItems();
        }

        private void btnInverse_Click(object sender, RoutedEventArgs e)
        {
            DoSelectInverseItems();
        }

        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            DoAdd();
        }

        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            DoDelete();
        }

        private void btnSelect_Click(object sender, RoutedEventArgs e)
        {
            DoSelect();
        }

        private void btnBOM_Click(object sender, RoutedEventArgs e)
        {
            DoOpenBOM();
        }

        /// <summary>
        /// Checks the new name in order: first the pattern, then uniqueness against the other
        /// listed rows. The comparison ignores case under the current culture and skips the
        /// selected row, which is taken to be the row being edited. Renaming to "level 2" while
        /// another row is "Level 2" is rejected. On any failure the old text is put back and focus
        /// returns to the field.
        /// </summary>
        private void txtBoxName_LostFocus(object sender, RoutedEventArgs e)
        {
            TextBox txt = sender as TextBox;
            if (txt != null)
            {
                string sValue = txt.Text;
                bool bIsValidName = true;
                if (!System.Text.RegularExpressions.Regex.IsMatch(sValue, CONST_S_REGEX_CHARS_AND_NUMBERS))
                {
                    System.Windows.MessageBox.Show(CONST_S_MESSAGE_INVALID_NAME, CONST_S_MESSAGE_TITLE,
                        MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    txt.Text = OldValue;
                    FocusHelper.Focus(txt);
                    return;
                }
                foreach (PELRIMEXProjectView pView in this.lvLevels.Items)
                {
                    if (pView.Name.Equals(sValue,StringComparison.CurrentCultureIgnoreCase) && pView != lvLevels.SelectedItem as PELRIMEXProjectView)
                    {
                        bIsValidName = false;
                        break;
                    }
                }
                if (!bIsValidName)
                {
                    System.Windows.MessageBox.Show(CONST_S_MESSAGE_NAME_AlREADY_EXISTS, CONST_S_MESSAGE_TITLE,
                        MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    txt.Text = OldValue;
                    FocusHelper.Focus(txt);
                    return;
                }
                if (OnCHANGE == null)
                    return;
                // Both views are cloned from the selected item. The old one then gets OldValue as
                // its name, so the pair carries the name from before and after the edit whatever
                // the selected item holds now.
                PELRIMEXProjectView oldView = PELRIMEXProjectView.Clone(lvLevels.SelectedItem as PELRIMEXProjectView);
                PELRIMEXProjectView newView = PELRIMEXProjectView.Clone(oldView);
                oldView.Name = OldValue;
                newView.Name = txt.Text;
                OnCHANGE(_iParentHandle, oldView,newView);
            }
        }

        private void txtBoxName_GotFocus(object sender, RoutedEventArgs e)
        {
            TextBox txt = sender as TextBox;
            if (txt != null)
            {
                OldValue = txt.Text;
            }
        }

        private void txtBoxDescription_GotFocus(object sender, RoutedEventArgs e)
        {
            TextBox txt = sender as TextBox;
            if (txt != null)
            {
                OldValue = txt.Text;
            }
        }

        private void txtBoxDescription_LostFocus(object sender, RoutedEventArgs e)
        {
            TextBox txt = sender as TextBox;
            if (txt != null)
            {
                if (OnCHANGE == null)
                    return;
                // Unlike the rename handler, the old view here is the selected item itself, not a
                // clone. Only the new view is copied.
                PELRIMEXProjectView oldView = lvLevels.SelectedItem as PELRIMEXProjectView;
                PELRIMEXProjectView newView = PELRIMEXProjectView.Clone(oldView);
                newView.Description = txt.Text;
                OnCHANGE(_iParentHandle, oldView, newView);
            }
        }

        private void txtBoxElevation_LostFocus(object sender, RoutedEventArgs e)
        {
            TextBox txt = sender as TextBox;
            if (txt != null)
            {
                // The float pattern also matches an empty string, so the IsNullOrEmpty check is
                // what rejects a blank elevation before the value is parsed.
                double dElevation;
                // Parsing uses the invariant culture, so the decimal separator is always ".". For
                // example, "-3.5" becomes -3.5, while "-" passes the pattern but fails TryParse
                // and is rejected.
                if (!System.Text.RegularExpressions.Regex.IsMatch(txt.Text,CONST_S_REGEX_FLOAT) 
                    || string.IsNullOrEmpty(txt.Text)
                    || !Double.TryParse(txt.Text, System.Globalization.NumberStyles.Float,
                        System.Globalization.CultureInfo.InvariantCulture, out dElevation))
                {
                    System.Windows.MessageBox.Show(CONST_S_MESSAGE_INVALID_ELEVATION, CONST_S_MESSAGE_TITLE,
                        MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    txt.Text = OldValue;
                    FocusHelper.Focus(txt);
                    return;
                }
                if (OnCHANGE == null)
                    return;
                PELRIMEXProjectView oldView = lvLevels.SelectedItem as PELRIMEXProjectView;
                PELRIMEXProjectView newView = PELRIMEXProjectView.Clone(oldView);
                newView.Elevation = dElevation;
                OnCHANGE(_iParentHandle, oldView, newView);
            }
        }

        private void txtBoxElevation_GotFocus(object sender, RoutedEventArgs e)
        {
            TextBox txt = sender as TextBox;
            if (txt != null)
            {
                OldValue = txt.Text;
            }
        }
 
        private void txtBoxType_GotFocus(object sender, RoutedEventArgs e)
        {
            TextBox txt = sender as TextBox;
            if (txt != null)
            {
                OldValue = txt.Text;
            }
        }

        private void txtBoxType_LostFocus(object sender, RoutedEventArgs e)
        {
            TextBox txt = sender as TextBox;
            if (txt != null)
            {
                // Type must be a positive integer as defined by the pattern above and must fit
                // in an Int32.
                int iType;
                // NumberStyles.None allows no sign or whitespace, which the pattern already rules
                // out. "2147483648" passes the pattern but overflows Int32, so TryParse fails and
                // the old text is restored.
                if (!System.Text.RegularExpressions.Regex.IsMatch(txt.Text, CONST_S_REGEX_INT_POSITIVE)
                    || !Int32.TryParse(txt.Text, System.Globalization.NumberStyles.None,
                        System.Globalization.CultureInfo.InvariantCulture, out iType))
                {
                    System.Windows.MessageBox.Show(CONST_S_MESSAGE_INVALID_TYPE, CONST_S_MESSAGE_TITLE,
                        MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    txt.Text = OldValue;
                    FocusHelper.Focus(txt);
                    return;
                }
                if (OnCHANGE == null)
                    return;
                PELRIMEXProjectView oldView = lvLevels.SelectedItem as PELRIMEXProjectView;
                PELRIMEXProjectView newView = PELRIMEXProjectView.Clone(oldView);
                newView.Type = iType;
                OnCHANGE(_iParentHandle, oldView, newView);
            }
        }

        private void txtBoxFloors_GotFocus(object sender, RoutedEventArgs e)
        {
            TextBox txt = sender as TextBox;
            if (txt != null)
            {
                OldValue = txt.Text;
            }
        }

        /// <summary>
        /// Floors is free text with no validation, so any text, including an empty string, is sent
        /// to OnCHANGE.
        /// </summary>
        private void txtBoxFloors_LostFocus(object sender, RoutedEventArgs e)
        {
            TextBox txt = sender as TextBox;
            if (txt != null)
            {
                if (OnCHANGE == null)
                    return;
                PELRIMEXProjectView oldView = lvLevels.SelectedItem as PELRIMEXProjectView;
                PELRIMEXProjectView newView = PELRIMEXProjectView.Clone(oldView);
                newView.Floors = txt.Text;
                OnCHANGE(_iParentHandle, oldView, newView);
            }
        }
        #endregion
        #region PRIVATE METHODS
        /// <summary>
        /// Copies the array into a new collection and assigns it through CurrentLevels, which
        /// replaces the whole list and notifies the binding.
        /// </summary>
        private void FillPELRIMEXProjectViews(PELRIMEXProjectView[] arrViews)
        {
            List<PELRIMEXProjectView> lstViews = new List<PELRIMEXProjectView>(arrViews);
            CurrentLevels = new ObservableCollection<PELRIMEXProjectView>(lstViews);
        }


        /// <summary>
        /// Select needs exactly one level, while Delete and BOM work on one or more, so with
        /// several rows only Select is disabled. With no selection all three are disabled.
        /// </summary>
        private void EnabledButtons()
        {
            if (lvLevels.SelectedItems.Count == 0)
            {
                btnSelect.IsEnabled = false;
                btnDelete.IsEnabled = false;
                btnBOM.IsEnabled = false;
            }
            else if (lvLevels.SelectedItems.Count == 1)
            {
                btnSelect.IsEnabled = true;
                btnDelete.IsEnabled = true;
                btnBOM.IsEnabled = true;
            }
            else if (lvLevels.SelectedItems.Count > 1)
            {
                btnSelect.IsEnabled = false;
                btnDelete.IsEnabled = true;
                btnBOM.IsEnabled = true;
            }
        }

        /// <summary>
        /// Clones Project, clears its products, then adds every product of every selected view's
        /// project. The views of the clone are left as they were, so only its product list reflects
        /// the selection.
        /// </summary>
        private PELRIMEXProject GetProjectWithItemsSelected()
        {
            PELRIMEXProject pWithSels = PELRIMEXProject.Clone(Project);
            pWithSels.Products.Clear();
            foreach(PELRIMEXProduct pSelected in GetSelectedItems())
            {
                pWithSels.AddProduct(pSelected);
            }
            return pWithSels;
        }
        /// <summary>
        /// Builds a new project holding only the selected views, each added together with its
        /// original project.
        /// </summary>
        private PELRIMEXProject GetProjectWithViewsSelected()
        {
            PELRIMEXProject pWithSels = new PELRIMEXProject();
            foreach (PELRIMEXProjectView pSelected in lvLevels.SelectedItems)
            {
                pWithSels.AddViewWithOriginalProject(pSelected);
            }
            return pWithSels;
        }
        /// <summary>
        /// Flattens the product lists of the selected views in selection order. A product is added
        /// once for each selected view that holds it.
        /// </summary>
        private PELRIMEXProduct[] GetSelectedItems()
        {
            List<PELRIMEXProduct> lstSelection = new List<PELRIMEXProduct>();
            foreach (PELRIMEXProjectView view in lvLevels.SelectedItems)
            {
                foreach (PELRIMEXProduct product in view.Project.Products)
                {
                    lstSelection.Add(product);
                }
            }
            return lstSelection.ToArray<PELRIMEXProduct>();
        }

        private bool CheckIfOneItemSelected()
        {
            if (lvLevels.SelectedItems.Count == 1)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// With nothing selected, asks whether to use all levels. Yes selects every row and returns
        /// true only if the list has at least one row. No, or an empty list, returns false so the
        /// caller stops.
        /// </summary>
        private bool CheckSelection()
        {
            if (lvLevels.SelectedItems.Count > 0)
            {
                return true;
            }
            if (System.Windows.MessageBox.Show(CONST_S_NO_SELECTION, CONST_S_NO_SELECTION_TITLE,
                     MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
            {
                return false;
            }
            DoSelectAllItems();
            return lvLevels.SelectedItems.Count > 0;
            
        }
        private void DoSelectAllItems()
        {
            lvLevels.SelectAll();
        }

        private void DoDeselectAllItems()
        {
            lvLevels.SelectedItems.Clear();
        }

        /// <summary>
        /// Toggles each listed row. For example, with rows A, B and C and only B selected, A and C
        /// end up selected. Every change to SelectedItems can raise SelectionChanged, so the
        /// selection handler may run during the loop.
        /// </summary>
        private void DoSelectInverseItems()
        {
            foreach (PELRIMEXProjectView objView in lvLevels.Items)
            {
                if (lvLevels.SelectedItems.Contains(objView))
                    lvLevels.SelectedItems.Remove(objView);
                else
                    lvLevels.SelectedItems.Add(objView);
            }
        }
        /// <summary>
        /// The host gets the live project object, not a copy. The list is then rebuilt from that
        /// project's views, so anything the host added shows up.
        /// </summary>
        private void DoAdd()
        {
            if (OnADDClicked == null)
            {
                return;
            }
            
            OnADDClicked(_iParentHandle, _objPELRIMEXProject);
            CurrentLevels = new ObservableCollection<PELRIMEXProjectView>(_objPELRIMEXProject.GetViews());
        }

        /// <summary>
        /// Needs a handler and a selection, and may offer to select all first. The host gets a
        /// project that contains only the selected views.
        /// </summary>
        private void DoDelete()
        {
            if (OnDELETEClicked == null)
            {
                return;
            }
            if (!CheckSelection())
            {
                return;
            }
            PELRIMEXProject pWithSels = GetProjectWithViewsSelected();
            // The host gets the selected levels, and whatever project it hands back becomes the
            // dialog's project and its listed levels.
            OnDELETEClicked(_iParentHandle, ref pWithSels);
            FillPELRIMEXProjectViews(pWithSels.GetViews());
            Project = pWithSels;
        }
        /// <summary>
        /// Goes on only with exactly one level selected and passes that level's name. With several
        /// selected it returns without a message, although the Select button is disabled in that
        /// case anyway.
        /// </summary>
        private void DoSelect()
        {
            if (OnSELECTClicked == null)
            {
                return;
            }
            if (!CheckSelection())
            {
                return;
            }
            string sNameSel;
            if (CheckIfOneItemSelected())
            {
                PELRIMEXProjectView vP = (PELRIMEXProjectView)lvLevels.SelectedItems[0];
                sNameSel = vP.Name;
            }
            else
            {
                return;
            }
            // The window is hidden while the host works. The finally block shows it again as a
            // modal dialog even if the handler or the list rebuild throws.
            Hide();
            try
            {
                PELRIMEXProject objSel = GetProjectWithItemsSelected();
                OnSELECTClicked(_iParentHandle, sNameSel, out objSel);
                // Because objSel is an out argument, the list and Project come from whatever
                // project the host assigned to it.
                FillPELRIMEXProjectViews(objSel.GetViews());
                Project = objSel;
            }
            finally
            {
                ShowDialog();
            }
        }

        /// <summary>
        /// Needs a handler and a selection. The host gets a project clone whose products are those
        /// of the selected levels.
        /// </summary>
        private void DoOpenBOM()
        {
            if (OnBOMClicked == null)
            {
                return;
            }
            if (!CheckSelection())
            {
                return;
            }
            PELRIMEXProject objSel = GetProjectWithItemsSelected();
            OnBOMClicked(_iParentHandle, objSel);
        }

        /// <summary>
        /// Matches against the rows listed now, so a second search narrows the result of the first
        /// until the search is cancelled. If nothing matches, a message is shown and the list stays
        /// as it was. The wait cursor is reset in the finally block on every path.
        /// </summary>
        private void DoSearch()
        {
            Cursor = System.Windows.Input.Cursors.Wait;

            try
            {
                _objPELRIMEXProjectSearch = PELRIMEXProject.Clone(Project);
                _objPELRIMEXProjectSearch.ClearViews();

                // Splitting on single spaces turns a double space into an empty term. For example,
                // "roof  2" gives "roof", "" and "2". An empty term matches any level that has a
                // non-empty name, description or floors.
                string[] arrTemp = txtSearch.Text.Trim().Split(' ');

                foreach (PELRIMEXProjectView pV in lvLevels.Items)
                {
                    if (ViewHasTerms(pV, arrTemp))
                    {
                        _objPELRIMEXProjectSearch.AddViewWithOriginalProject(pV);
                    }
                }

                if (_objPELRIMEXProjectSearch.GetViews().Length > 0)
                {
                    FillPELRIMEXProjectViews(_objPELRIMEXProjectSearch.GetViews());
                }
                else
                {
                    System.Windows.MessageBox.Show(CONST_S_VIEW_NOT_FOUND_MESSAGE, CONST_S_VIEW_NOT_FOUND_CAPTION,
                    MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    return;
                }
            }
            finally
            {
                Cursor = System.Windows.Input.Cursors.Arrow;
            }
        }

        /// <summary>
        /// A view matches only if it contains every term. A term counts as found when it appears in
        /// any of the view's searched fields.
        /// </summary>
        private bool ViewHasTerms(PELRIMEXProjectView objProjectView, string[] arrTerms)
        {
            foreach (string sTerm in arrTerms)
            {
                if (!ViewHasTerm(objProjectView, sTerm))
                {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Only name, description and floors are searched. Elevation and type are not.
        /// </summary>
        private bool ViewHasTerm(PELRIMEXProjectView objProjectView, string sTerm)
        {
                    if (AttributeContainTerm(objProjectView.Name, sTerm))
                    {
                        return true;
                    }
                    if (AttributeContainTerm(objProjectView.Description, sTerm))
                    {
                        return true;
                    }
                    if (AttributeContainTerm(objProjectView.Floors , sTerm))
                    {
                        return true;
                    }
                    return false;
         }
        /// <summary>
        /// Case-insensitive substring test done by lowercasing both strings with invariant rules,
        /// so "Ground Floor" contains "FLOOR". A null or empty attribute never matches, even an
        /// empty term.
        /// </summary>
        private bool AttributeContainTerm(string sAttributeValue, string sTerm)
        {
            if (string.IsNullOrEmpty(sAttributeValue))
            {
                return false;
            }

            return sAttributeValue.ToLowerInvariant().Contains(sTerm.ToLowerInvariant());
        }

        #endregion
        #region INotifyPropertyChanged Members

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged only when there is at least one subscriber.
        /// </summary>
        protected void FirePropertyChanged(string sPropertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(sPropertyName));
        }

        #endregion

    }
}
