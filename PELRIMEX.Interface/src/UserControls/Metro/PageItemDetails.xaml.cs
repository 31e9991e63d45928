/*
 * Shows the detail page for one metro item, together with a list of related items loaded from a
 * details source. Building the page starts loading that source and, when logging is on, records
 * the view on a background thread. The lists are bound and thumbnails queued only once, after the
 * page manager first reports that forward navigation has finished. Clicks in either list are
 * re-raised from this control as a bubbling ItemClicked routed event, and Ctrl+C copies the item's
 * fields to the clipboard. UIWorker and ExtendedUserControls hold the threading helpers that these
 * steps use.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using PELRIMEX.Interface.UI.Metro;
using PELRIMEX.Common.Interface.UserControls.Metro;
using PELRIMEX.Common.Interface.Models;
using PELRIMEX.Common.Interface.Models.Metro;
using PELRIMEX.Common.Interface.Services;

namespace PELRIMEX.Interface.UserControls.Metro
{
    public partial class PageItemDetails : UserControl, IInsertPage
    {
        /// <summary>
        /// Only loads the XAML and hooks the key and visibility handlers; item, page manager and
        /// sources stay null, so the handlers that use them cannot run on an instance made this
        /// way.
        /// </summary>
        private PageItemDetails()
        {
            InitializeComponent();

            this.PreviewKeyDown += PageItemDetails_PreviewKeyDown;
            this.IsVisibleChanged += PageItemDetails_IsVisibleChanged;
        }
        /// <summary>
        /// Same as the four-argument constructor with logging turned on.
        /// </summary>
        public PageItemDetails(IMetroItem objItem, PageManagerControl objPageControl, Common.Interface.DataSources.DoubleSource objListOwnerSource)
        {
            Init(objItem, objPageControl, objListOwnerSource, true);

            this.PreviewKeyDown += PageItemDetails_PreviewKeyDown;
            this.IsVisibleChanged += PageItemDetails_IsVisibleChanged;
        }
        public PageItemDetails(IMetroItem objItem, PageManagerControl objPageControl, Common.Interface.DataSources.DoubleSource objListOwnerSource, bool bLog)
        {
            Init(objItem, objPageControl, objListOwnerSource, bLog);

            this.PreviewKeyDown += PageItemDetails_PreviewKeyDown;
            this.IsVisibleChanged += PageItemDetails_IsVisibleChanged;
        }
        ~PageItemDetails()
        {
            this.PreviewKeyDown -= PageItemDetails_PreviewKeyDown;
            this.IsVisibleChanged -= PageItemDetails_IsVisibleChanged;
        }
        private Common.Interface.Models.Metro.IMetroItem _objItem;
        private Common.Interface.UserControls.Metro.PageManagerControl _objPageControl;
        private Common.Interface.DataSources.MetroItemDetailsSource _objSource;
        private Common.Interface.DataSources.DoubleSource _objListOwnerSource;

        /// <summary>
        /// InitializeComponent is called here, after the fields are set and the source is created,
        /// so the DataContext assignment that follows finds both the named elements and the item in
        /// place.
        /// </summary>
        private void Init(IMetroItem objItem, PageManagerControl objPageControl, Common.Interface.DataSources.DoubleSource objListOwnerSource, bool bLog)
        {
            _objItem = objItem;
            _objListOwnerSource = objListOwnerSource;

            if (bLog)
                TryLoggingContentViewAsync(_objItem, _objListOwnerSource);

            _objPageControl = objPageControl;
            // The handler removes itself on its first call, so the binding work in it runs once
            // for each page instance.
            _objPageControl.NavigatingForwardFinished += _objPageControl_NavigatingForwardFinished;
            _objSource = new Common.Interface.DataSources.MetroItemDetailsSource(_objItem);
            // Starts loading the related items now; the list is bound to _objSource.Source later,
            // in the navigation handler.
            _objSource.Source.LoadNextAsync();

            InitializeComponent();

            this.DataContext = _objItem;
        }
        /// <summary>
        /// Swaps in a new owner source and can log the view again; it does not rebind the lists or
        /// reload the related items.
        /// </summary>
        public void ReStart(Common.Interface.DataSources.DoubleSource objOwnerSource, bool bLog)
        {
            _objListOwnerSource = objOwnerSource;

            if (bLog)
                TryLoggingContentViewAsync(_objItem, _objListOwnerSource);
        }
        public void ReStart(Common.Interface.DataSources.DoubleSource objOwnerSource)
        {
            ReStart(objOwnerSource, true);
        }
        /// <summary>
        /// The work runs straight on a BackgroundWorker thread through WorkSafeAsync, not on the
        /// dispatcher; a failure is logged and swallowed, and no completion callback is passed.
        /// </summary>
        private void TryLoggingContentViewAsync(IMetroItem objItem, Common.Interface.DataSources.DoubleSource objSource)
        {
            var evWork = new Action(() =>
            {
                PELRIMEX.Common.Interface.DataSources.MetroDataManager.Current.LogItemView(objItem, objSource.Identifier);
            });
            var evError = new Action<Exception>(excError =>
            {
                ServiceLogger.LogMessage("Error while logging insert of item: " + objItem);
                ServiceLogger.LogError(excError);
            });

            UIWorker.WorkSafeAsync(evWork, null, evError);
        }

        void PageItemDetails_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Acts only when the control becomes visible; Focusable must be true first, or
            // Keyboard.Focus cannot move focus here and the Ctrl+C handler would not get key
            // presses.
            if (!(bool)e.NewValue)
                return;

            this.Focusable = true;
            Keyboard.Focus(this);
        }

        void PageItemDetails_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // The bitwise test needs only that Control is held, so Ctrl+Shift+C also copies;
            // e.Handled is left false, so the key keeps routing.
            if (e.Key == Key.C && (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
            {
                // Author shows the number first with the name in parentheses, while Library shows
                // the name first with the number in parentheses, matching the argument order
                // below.
                string sFormat = "Author: {0} ({1})\r\nLibrary: {2} ({3})\r\nPart Number: {4}\r\nTags: {5}\r\nDescription: {6}\r\n";

                System.Windows.Forms.Clipboard.SetText(String.Format(sFormat, _objItem.AuthorNumber, _objItem.Author, _objItem.Library, _objItem.LibraryNumber, _objItem.Number, _objItem.Tags, _objItem.Description));
            }
        }

        /// <summary>
        /// Unsubscribes before scheduling the work, so a later forward navigation on the same page
        /// manager does not bind again.
        /// </summary>
        void _objPageControl_NavigatingForwardFinished(object sender, EventArgs e)
        {
            var evWork = new Action(() =>
            {
                // The details list gets a one-element array, so it always shows exactly this item.
                lvDetails.DataContext = _objItem;
                lvDetails.ItemsSource = new IMetroItem[] { _objItem };
                lvItems.PageManager = _objPageControl;
                lvItems.DataContext = _objSource.Source;

                // Queues thumbnails for the related items loaded so far, and adds the current item
                // through AddToCurrent.
                ModelThumbnailManager.Current.AddToQueue(_objSource.Source.FullItems);
                ModelThumbnailManager.Current.AddToCurrent(new IMetroItem[] { _objItem });
            });

            _objPageControl.NavigatingForwardFinished -= _objPageControl_NavigatingForwardFinished;

            // Goes through a BackgroundWorker and is then posted to this control's dispatcher at
            // Background priority; an exception in the binding work is swallowed.
            this.ExecuteSafelyAsync(evWork);
        }
        private void btnBack_Click(object sender, RoutedEventArgs e)
        {
            _objPageControl.NavigateBackward();
        }

        private void btnBackHome_Click(object sender, RoutedEventArgs e)
        {
            _objPageControl.NavigateHome();
        }

        private void lvRelated_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Uses only the first newly selected item, and only if it is an IMetroItem; the
            // related list's DataContext is passed as a DoubleSource, and it becomes null if the
            // context is some other type.
            if (e.AddedItems.Count > 0 && e.AddedItems[0] is IMetroItem)
            {
                InsertPageManager.AddItemDetailsElement(e.AddedItems[0] as IMetroItem, _objPageControl, (lvItems.DataContext as Common.Interface.DataSources.DoubleSource), RaiseItemClickedEvent);
            }
        }

        private void lvDetails_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            RaiseItemClickedEvent(_objItem, _objListOwnerSource);
        }

        private void lvItems_ItemClicked(object sender, ItemClickedEventArgs objArgs)
        {
            RaiseItemClickedEvent(objArgs.Item, objArgs.SourceList);
        }

        /// <summary>
        /// Posted with BeginInvoke, so SelectedItem is read after the current mouse-up handling
        /// returns; Send is the dispatcher's highest priority.
        /// </summary>
        private void lvDetails_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (e.Handled)
                return;

            UIWorker.WorkUISafe(this, () =>
            {
                if (lvDetails.SelectedItem != null)
                {
                    // Reports the list owner source this page was opened from.
                    RaiseItemClickedEvent(lvDetails.SelectedItem as IMetroItem, _objListOwnerSource);
                }
            }, System.Windows.Threading.DispatcherPriority.Send);
        }

        #region Custom Events
        public event ItemClickedEventHandler ItemClicked
        {
            add { AddHandler(ItemClickedEvent, value); }
            remove { RemoveHandler(ItemClickedEvent, value); }
        }
        /// <summary>
        /// Bubbles, so any ancestor of this page can handle clicks from either inner list.
        /// </summary>
        public static readonly RoutedEvent ItemClickedEvent = EventManager.RegisterRoutedEvent("ItemClicked", RoutingStrategy.Bubble, typeof(ItemClickedEventHandler), typeof(PageItemDetails));
        /// <summary>
        /// The args carry the clicked item, the source it belongs to, this event's id and this
        /// control as the source.
        /// </summary>
        private void RaiseItemClickedEvent(IMetroItem objItem, Common.Interface.DataSources.DoubleSource objSource)
        {
            var objArgs = new ItemClickedEventArgs(objItem, objSource, PageItemDetails.ItemClickedEvent, this);
            RaiseEvent(objArgs);
        }
        #endregion
    }

    /// <summary>
    /// Each helper either posts work to an element's dispatcher or runs it on a new
    /// BackgroundWorker thread. The async variants catch exceptions and pass them to an optional
    /// error callback.
    /// </summary>
    public class UIWorker
    {
        public static void WorkUISafeAsync(System.Windows.FrameworkElement objElement, Action evWork)
        {
            WorkUISafeAsync(objElement, evWork, null, null);
        }
        public static void WorkUISafeAsync(System.Windows.FrameworkElement objElement, Action evWork, Action evCompleted, Action<Exception> evError)
        {
            WorkUISafeAsync(objElement, evWork, evCompleted, evError, System.Windows.Threading.DispatcherPriority.Background);
        }
        /// <summary>
        /// evCompleted runs only if evWork returns normally; an exception from either one goes to
        /// evError, or is dropped if evError is null. evWork itself runs on the element's
        /// dispatcher thread; the background thread only makes the BeginInvoke call.
        /// </summary>
        public static void WorkUISafeAsync(System.Windows.FrameworkElement objElement, Action evWork, Action evCompleted, Action<Exception> evError, System.Windows.Threading.DispatcherPriority objPriority)
        {
            var evAction = new Action(() =>
            {
                try
                {
                    evWork();
                    if (evCompleted != null)
                        evCompleted();
                }
                catch (Exception e)
                {
                    if (evError != null)
                        evError(e);
                }
            });

            var evSwitch = new Action(() =>
            {
                objElement.Dispatcher.BeginInvoke(objPriority, evAction);
            });

            // The static handlers are detached again in objWorker_RunWorkerCompleted once the run
            // ends.
            var objWorker = new System.ComponentModel.BackgroundWorker();
            objWorker.DoWork += objWorker_DoWork;
            objWorker.RunWorkerCompleted += objWorker_RunWorkerCompleted;
            objWorker.RunWorkerAsync(evSwitch);
        }
        /// <summary>
        /// Unlike WorkUISafeAsync, evWork runs on the background thread itself, so it must not
        /// touch UI elements.
        /// </summary>
        public static void WorkSafeAsync(Action evWork, Action evCompleted, Action<Exception> evError)
        {
            var evAction = new Action(() =>
            {
                try
                {
                    evWork();
                    if (evCompleted != null)
                        evCompleted();
                }
                catch (Exception e)
                {
                    if (evError != null)
                        evError(e);
                }
            });

            var objWorker = new System.ComponentModel.BackgroundWorker();
            objWorker.DoWork += objWorker_DoWork;
            objWorker.RunWorkerCompleted += objWorker_RunWorkerCompleted;
            objWorker.RunWorkerAsync(evAction);
        }
        public static void WorkUISafe(System.Windows.FrameworkElement objElement, Action evWork)
        {
            WorkUISafe(objElement, evWork, System.Windows.Threading.DispatcherPriority.Background);
        }
        /// <summary>
        /// Posts directly to the dispatcher with no try/catch and no background step, so exceptions
        /// surface on the dispatcher thread.
        /// </summary>
        public static void WorkUISafe(System.Windows.FrameworkElement objElement, Action evWork, System.Windows.Threading.DispatcherPriority objPriority)
        {
            objElement.Dispatcher.BeginInvoke(objPriority, evWork);
        }

        private static void objWorker_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            var objWorker = sender as System.ComponentModel.BackgroundWorker;
            objWorker.DoWork -= objWorker_DoWork;
            objWorker.RunWorkerCompleted -= objWorker_RunWorkerCompleted;
        }
        /// <summary>
        /// e.Argument is the Action passed to RunWorkerAsync by the methods above.
        /// </summary>
        private static void objWorker_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            Action evAction = e.Argument as Action;
            evAction();
        }
    }
    /// <summary>
    /// ExecuteSafely posts straight to the dispatcher at Background priority; ExecuteSafelyAsync
    /// first passes through a BackgroundWorker and swallows exceptions, since it gives no error
    /// callback.
    /// </summary>
    public static class ExtendedUserControls
    {
        public static void ExecuteSafely(this System.Windows.FrameworkElement objElement, Action evWork)
        {
            UIWorker.WorkUISafe(objElement, evWork);
        }
        public static void ExecuteSafelyAsync(this System.Windows.FrameworkElement objElement, System.Action evWork)
        {
            UIWorker.WorkUISafeAsync(objElement, evWork);
        }
    }
}
