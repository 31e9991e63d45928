/*
 * Lets the user pick a construction type, fetches that type's FSR parameter list from a web
 * service on a BackgroundWorker, and shows it in the lvItems ListView through the window's
 * FSRMainVM data context. A combo box selection change calls FillParametersList. That method
 * confirms before replacing a non-empty list, then calls GenerateFSRParametersFromServiceWeb,
 * which starts the worker and shows a wait marquee that the completion handler hides. Focus and
 * key handlers on each row's value and project-value text boxes remember the text on entry,
 * restore it on Escape, move between rows and columns, and rebuild the view model when a cell
 * loses focus. The three converters supply row numbers and display text for bindings.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

using PELRIMEX.Common.Interface.Services;
using PELRIMEX.Common.Interface;
using PELRIMEX.Interface.Services;
using PELRIMEX.Interface.Model.FSR;
using PELRIMEX.Interface.UI.ViewModel;

namespace PELRIMEX.Interface.UI
{
    /// <summary>
    /// Interaction logic for WindowFSR.xaml
    /// </summary>
    public partial class WindowFSR : Window
    {
        /// <summary>
        /// Read from the resources once per window; the error texts are used as String.Format
        /// patterns with the exception message as the only argument.
        /// </summary>
        private readonly String CONST_S_PLEASE_WAIT = Properties.Resources.msgGettingFSRParameter;
        private readonly String CONST_S_ERROR_GETTING_PARAMETERS = Properties.Resources.msgErrorGettingFSRParameters;
        private readonly String CONST_S_ERROR_GETTING_PARAMETERS_TITLE = Properties.Resources.msgErrorGettingFSRParametersCaption;
        private readonly String CONST_S_ERROR_SETTING_PARAMETERS = Properties.Resources.msgErrorSettingFSRParameters;
        private readonly String CONST_S_ERROR_SETTING_PARAMETERS_TITLE = Properties.Resources.msgErrorSettingFSRParametersCaption;
        private readonly String CONST_S_REPLACE_ALL_PARAMETERS = Properties.Resources.msgReplaceAllParameters;
        private readonly String CONST_S_REPLACE_ALL_PARAMETERS_CAPTION = Properties.Resources.msgReplaceAllParametersCaption;
         
        /// <summary>
        /// Text a cell held when it got focus, kept so Escape can put it back; there is one field
        /// per column, shared by all rows.
        /// </summary>
        String _sOldParameterProjectValue;
        String _sOldParameterValue;

        public WindowFSR()
        {
            DialogAutoPositioner.AttachPositionerToWindow(this);
            InitializeComponent();

            // The handler is attached only if the shared view model exists when the window is
            // built; one created later does not get it.
            if (FSRService.VmFSRMain != null)
            {
                FSRService.VmFSRMain.RequestClose += OnViewModelRequestClose;
            }
        }
        
        /// <summary>
        /// Removing a handler that is no longer attached does nothing, so this has no effect once
        /// Window_Closed has already unsubscribed.
        /// </summary>
        ~WindowFSR()
        {
            if (FSRService.VmFSRMain != null)
            {
                FSRService.VmFSRMain.RequestClose -= OnViewModelRequestClose;
            }
        }

        /// <summary>
        /// Null when DataContext is not an FSRMainVM.
        /// </summary>
        public FSRMainVM Current
        {
            get { return (DataContext as FSRMainVM); }
        }
        /// <summary>
        /// LoadParameters runs before the checks, so it happens even when no construction type is
        /// selected or the user answers No. Answering No to the replace prompt keeps the current
        /// list unchanged.
        /// </summary>
        public void FillParametersList()
        {
            FSRService.VmFSRMain.LoadParameters();

            int iConstructionType = GetConstructionType();
            if(iConstructionType < 0)  // no selection done
                return;

            if (Current.LstParameterItems.Count != 0)
            {
                if (MessageBox.Show(CONST_S_REPLACE_ALL_PARAMETERS, CONST_S_REPLACE_ALL_PARAMETERS_CAPTION, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
                {
                    return;
                }
            }
            GenerateFSRParametersFromServiceWeb();
        }

        /// <summary>
        /// The marquee is shown after the worker starts; objWorker_RunWorkerCompleted hides it on
        /// both the success path and the error path.
        /// </summary>
        public void GenerateFSRParametersFromServiceWeb()
        {
            BackgroundWorker objWorker = new BackgroundWorker();
            objWorker.DoWork += new DoWorkEventHandler(objWorker_DoWork);
            objWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(objWorker_RunWorkerCompleted);
            objWorker.RunWorkerAsync();
            MarqueeWindow.ShowIndeterminate(new WindowOwner(this).Handle, CONST_S_PLEASE_WAIT);
        }

        /// <summary>
        /// Runs off the UI thread. The construction type is read again here instead of being passed
        /// in, so GetConstructionType must read the combo box through ServiceMain.Invoke. An
        /// exception from the service call is caught by BackgroundWorker and arrives as e.Error in
        /// the completion handler.
        /// </summary>
        private void objWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            e.Result = PELRIMEX.Common.Interface.Services.ServiceWeb.GetFSRParameters(GetConstructionType());
        }

        private void objWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Detaching both handlers stops this worker instance from keeping references to the
            // window.
            BackgroundWorker objWorker = sender as BackgroundWorker;
            objWorker.DoWork -= new DoWorkEventHandler(objWorker_DoWork);
            objWorker.RunWorkerCompleted -= new RunWorkerCompletedEventHandler(objWorker_RunWorkerCompleted);

            // e.Result is read only in the else branch, because reading Result when Error is set
            // throws.
            if (e.Error != null)
            {
                ServiceLogger.LogMessage("ERROR trying to get the list of FSR Parameters for this construction. See details below.");
                ServiceLogger.LogError(e.Error);
                MessageBox.Show(String.Format(CONST_S_ERROR_GETTING_PARAMETERS, e.Error.Message), CONST_S_ERROR_GETTING_PARAMETERS_TITLE, MessageBoxButton.OK, MessageBoxImage.Information);
            }
            else
            {
                try
                {
                    // The as cast yields null for any other result type, and that null is passed
                    // on to SetParameterList.
                    PELRIMEX.Common.Interface.PELRIMEXCloudService.FSRParameter[] arrFSRParameters = e.Result as PELRIMEX.Common.Interface.PELRIMEXCloudService.FSRParameter[];
                    Current.SetParameterList(arrFSRParameters);
                }
                catch (Exception ex)
                {
                    ServiceLogger.LogMessage("ERROR trying to add the retrieved parameters to the current project. See details below.");
                    ServiceLogger.LogError(ex);
                    MessageBox.Show(String.Format(CONST_S_ERROR_SETTING_PARAMETERS, ex.Message), CONST_S_ERROR_SETTING_PARAMETERS_TITLE, MessageBoxButton.OK, MessageBoxImage.Information);
                }
            }

            MarqueeWindow.HideIndeterminate();
        }

        /// <summary>
        /// Returns the selected index, or -1 when nothing is selected or the selected item's text
        /// is null or empty. For example, index 2 with an item whose ToString is empty gives -1.
        /// WPF controls may only be read on their owning thread, so the read is wrapped in
        /// ServiceMain.Invoke. iResult is read right after Invoke returns, so this relies on Invoke
        /// running the delegate before it returns.
        /// </summary>
        private int GetConstructionType()
        {
            int iResult = -1;
            ServiceMain.Invoke(new VoidDelegate(delegate
                {
                    iResult = cmbConstructionType.SelectedIndex;
                    if (iResult >= 0)
                    {
                        if (cmbConstructionType.SelectedItem == null || String.IsNullOrEmpty(cmbConstructionType.SelectedItem.ToString()))
                        {
                            iResult = -1;
                        }
                    }
                }));
            return iResult;
        }
        /// <summary>
        /// Lets the view model close the window by raising RequestClose.
        /// </summary>
        private void OnViewModelRequestClose(object sender, EventArgs e)
        {
            Close();
        }


        /// <summary>
        /// Unsubscribes first, then runs the view model's Close command with the window as
        /// parameter.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            if (FSRService.VmFSRMain != null)
            {
                FSRService.VmFSRMain.RequestClose -= OnViewModelRequestClose;
            }
            FSRService.VmFSRMain.Close.Execute(sender);
        }

        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectionChanged events raised before the window has loaded are ignored, so they
            // trigger no fetch.
            if (!this.IsLoaded)
                return;

            FillParametersList();
        }

        /// <summary>
        /// Handlers read e.OriginalSource, so they act on the text box itself whatever element they
        /// are attached to. The background is set to white before the ParameterModel check, so text
        /// boxes without a ParameterModel are still whitened.
        /// </summary>
        private void OnValueGotFocus(object sender, RoutedEventArgs e)
        {
            TextBox textbox = e.OriginalSource as TextBox;
            if (textbox == null)
                return;

            textbox.Background = Brushes.White;

            ParameterModel param = textbox.DataContext as ParameterModel;
            if (param == null)
                return;

            param.HighlightValueRelated();
            _sOldParameterValue = param.Value;
        }
        /// <summary>
        /// Clears the highlights set on focus, then rebuilds the whole view model after each value
        /// cell is left; Escape also ends up here through its focus move.
        /// </summary>
        private void OnValueLostFocus(object sender, RoutedEventArgs e)
        {
            TextBox textbox = e.OriginalSource as TextBox;
            if (textbox == null)
                return;

            ParameterModel param = textbox.DataContext as ParameterModel;
            if (param == null)
                return;
            param.ClearAllHighlights();


            FSRMainVM dataContext = this.DataContext as FSRMainVM;
            if (dataContext != null)
                dataContext.RebuildAll();
        }

        private void OnProjectValueGotFocus(object sender, RoutedEventArgs e)
        {
            TextBox textbox = e.OriginalSource as TextBox;
            if (textbox == null)
                return;

            textbox.Background = Brushes.White;

            ParameterModel param = textbox.DataContext as ParameterModel;
            if (param == null)
                return;

            param.HighlightProjectValueRelated();
            _sOldParameterProjectValue = param.ProjectValue;
        }
        private void OnProjectValueLostFocus(object sender, RoutedEventArgs e)
        {
            TextBox textbox = e.OriginalSource as TextBox;
            if (textbox == null)
                return;

            ParameterModel param = textbox.DataContext as ParameterModel;
            if (param == null)
                return;
            param.ClearAllHighlights();


            FSRMainVM dataContext = this.DataContext as FSRMainVM;
            if (dataContext != null)
                dataContext.RebuildAll();
        }


        /// <summary>
        /// Handles only Return, Escape and Tab, and marks them handled. Return moves to the next
        /// row, or to the previous one while LeftShift is held; RightShift is not checked. Escape
        /// writes back the text saved on focus, then moves focus to the previous element.
        /// </summary>
        private void txtValue_PreviewKeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            TextBox txtCell = e.OriginalSource as TextBox;
            if (txtCell == null)
                return;

            if (e.Key == Key.Return || e.Key == Key.Escape || e.Key == Key.Tab)
            {
                e.Handled = true;

                // move
                switch (e.Key)
                {
                    case Key.Escape:
                        {
                            // restore old value
                            txtCell.Text = _sOldParameterValue;
                            // go up to sibling column
                            var lvRow = lvItems.ContainerFromElement(txtCell) as ListViewItem;
                            lvRow.MoveFocus(new TraversalRequest(FocusNavigationDirection.Previous));
                            break;
                        }
                    case Key.Return:
                        {
                            // move focus down/up parameter list
                            var lvRow = lvItems.ContainerFromElement(txtCell) as ListViewItem;
                            if (!Keyboard.IsKeyDown(Key.LeftShift))
                            {
                                lvRow.MoveFocus(new TraversalRequest(FocusNavigationDirection.Down));
                            }
                            else
                            {
                                lvRow.MoveFocus(new TraversalRequest(FocusNavigationDirection.Up));
                            }

                            // focus on value box of the selected row

                            if (lvItems.SelectedIndex < 0)
                                return;

                            // Moving focus selects the new row through SelectCurrentItem.
                            // UpdateLayout makes sure a container exists for that row before it is
                            // looked up by index.
                            lvItems.UpdateLayout();

                            // Null when the selected row has no generated container, for example
                            // under virtualization, in which case focus is left where MoveFocus
                            // put it.
                            lvRow = (ListViewItem) lvItems.ItemContainerGenerator.ContainerFromIndex(lvItems.SelectedIndex);
                            if (lvRow == null)
                                break;

                            TextBox newTextBox = ControlHelper.FindVisualChild<TextBox>(lvRow, "txtValue");
                            if (newTextBox != null)
                            {
                                // Focus is queued on the dispatcher, so it runs after the current
                                // key event has finished.
                                newTextBox.Dispatcher.BeginInvoke(new Func<bool>(newTextBox.Focus));
                            }
                            break;
                        }
                    case Key.Tab:
                        {
                            // move focus to project value column
                            var lvRow = lvItems.ContainerFromElement(txtCell) as ListViewItem;
                            // Tab jumps to the project-value box in the same row.
                            TextBox newTextBox = ControlHelper.FindVisualChild<TextBox>(lvRow, "txtProjectValue");
                            if (newTextBox != null)
                            {
                                newTextBox.Dispatcher.BeginInvoke(new Func<bool>(newTextBox.Focus));
                            }
                            break;
                        }
                }
            }
        }

        /// <summary>
        /// Mirrors txtValue_PreviewKeyUp with the two columns swapped. Escape restores the saved
        /// project value, and Return moves to the next or previous row and focuses its
        /// project-value box.
        /// </summary>
        private void txtProjectValue_PreviewKeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            TextBox txtCell = e.OriginalSource as TextBox;
            if (txtCell == null)
                return;

            if (e.Key == Key.Return || e.Key == Key.Escape)
            {
                e.Handled = true;

                // move
                switch (e.Key)
                {
                    case Key.Escape:
                        {
                            // restore old value
                            txtCell.Text = _sOldParameterProjectValue;

                            // go up to sibling column
                            var lvRow = lvItems.ContainerFromElement(txtCell) as ListViewItem;
                            lvRow.MoveFocus(new TraversalRequest(FocusNavigationDirection.Previous));
                            break;
                        }
                    case Key.Return:
                        {
                            // move focus down/up parameter list
                            var lvRow = lvItems.ContainerFromElement(txtCell) as ListViewItem;
                            if (!Keyboard.IsKeyDown(Key.LeftShift))
                            {
                                lvRow.MoveFocus(new TraversalRequest(FocusNavigationDirection.Down));
                            }
                            else
                            {
                                lvRow.MoveFocus(new TraversalRequest(FocusNavigationDirection.Up));
                            }


                            // focus on project value box of the selected row

                            if (lvItems.SelectedIndex < 0)
                                return;

                            lvItems.UpdateLayout();

                            lvRow = (ListViewItem) lvItems.ItemContainerGenerator.ContainerFromIndex(lvItems.SelectedIndex);
                            if (lvRow == null)
                                break;

                            TextBox newTextBox = ControlHelper.FindVisualChild<TextBox>(lvRow, "txtProjectValue");
                            if (newTextBox != null)
                            {
                                newTextBox.Dispatcher.BeginInvoke(new Func<bool>(newTextBox.Focus));
                            }
                            break;
                        }
                    case Key.Tab:
                        {
                            // move focus to value column
                            var lvRow = lvItems.ContainerFromElement(txtCell) as ListViewItem;
                            TextBox newTextBox = ControlHelper.FindVisualChild<TextBox>(lvRow, "txtValue");
                            if (newTextBox != null)
                            {
                                newTextBox.Dispatcher.BeginInvoke(new Func<bool>(newTextBox.Focus));
                            }
                            break;
                        }
                }
            }
        }

        /// <summary>
        /// Selects a row whenever keyboard focus enters it, which keeps SelectedIndex in step with
        /// the Return navigation above.
        /// </summary>
        private void SelectCurrentItem(object sender, KeyboardFocusChangedEventArgs e)
        {
            var item = (System.Windows.Controls.ListViewItem)sender;
            item.IsSelected = true;
        }

        /// <summary>
        /// Opens editing only when the click landed inside a row and a row is selected. Clicks on
        /// empty space or headers find no ListViewItem ancestor and are ignored.
        /// </summary>
        private void lvItems_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var row = ControlHelper.FindAncestor<ListViewItem>(e.OriginalSource as DependencyObject);
            if (row == null)
                return;

            if (lvItems.SelectedItem == null)
                return;

            Current.EditItem(lvItems.SelectedItem as ParameterModel);
        }

    }

    /// <summary>
    /// Expects the ListViewItem itself as the bound value and returns its 1-based position as text.
    /// For example, the third container has IndexFromContainer 2 and gives "3". It is one-way only,
    /// since ConvertBack throws.
    /// </summary>
    public class IndexConverter : IValueConverter
    {
        public object Convert(object value, Type TargetType, object parameter, CultureInfo culture)
        {
            ListViewItem item = (ListViewItem)value;
            ListView listView = (ListView.ItemsControlFromItemContainer(item) as ListView);
            int index = listView.ItemContainerGenerator.IndexFromContainer(item) + 1;
            return (index).ToString();
           
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
    /// <summary>
    /// Expects a ParameterModel and chooses the text in this order: the value error, then the
    /// value, then the resource placeholder. For example, an empty ValueError and a Value of "12"
    /// give "12", and both empty give the placeholder.
    /// </summary>
    public class ValueErrorMessageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            ParameterModel param = value as ParameterModel;
            if (!String.IsNullOrEmpty(param.ValueError))
                return param.ValueError;
            if (!String.IsNullOrEmpty(param.Value))
                return param.Value;
            return Properties.Resources.txtValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
    /// <summary>
    /// Same precedence as ValueErrorMessageConverter, applied to ProjectValueError, then
    /// ProjectValue, then the project-value placeholder.
    /// </summary>
    public class ProjectValueErrorMessageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            ParameterModel param = value as ParameterModel;
            if (!String.IsNullOrEmpty(param.ProjectValueError))
                return param.ProjectValueError;
            if (!String.IsNullOrEmpty(param.ProjectValue))
                return param.ProjectValue;
            return Properties.Resources.txtProjectValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
