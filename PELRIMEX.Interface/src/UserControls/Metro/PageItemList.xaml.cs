/*
 * Shows a titled page listing the items of a DoubleSource inside a page manager. Loading of the
 * source is put off until the page manager first reports that forward navigation has finished, and
 * it happens once per page. Clicks in the inner list are re-raised from this control as a bubbling
 * ItemClicked routed event. The title and its style are attached dependency properties with
 * instance wrappers.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using PELRIMEX.Common.Interface.UserControls.Metro;
using PELRIMEX.Interface.UI.Metro;
using PELRIMEX.Common.Interface.DataSources;

namespace PELRIMEX.Interface.UserControls.Metro
{
    public partial class PageItemList : UserControl, IInsertPage
    {
        /// <summary>
        /// Fields and Title are set before InitializeComponent; lvItems.PageManager can be set only
        /// after it, once the named element exists.
        /// </summary>
        public PageItemList(DoubleSource objSource, PageManagerControl objPageControl, string sTitle)
        {
 	        _objSource = objSource;
            _objPageControl = objPageControl;
            _objPageControl.NavigatingForwardFinished += _objPageControl_NavigatingForwardFinished;

            Title = sTitle;

            InitializeComponent();

            this.DataContext = _objSource;
            lvItems.PageManager = _objPageControl;
        }

        private DoubleSource _objSource;
        private PageManagerControl _objPageControl;
        
        /// <summary>
        /// Unsubscribes first so the load starts only once, then posts LoadNextAsync to this
        /// control's dispatcher at Background priority, with no exception handling.
        /// </summary>
        void _objPageControl_NavigatingForwardFinished(object sender, EventArgs e)
        {
            _objPageControl.NavigatingForwardFinished -= _objPageControl_NavigatingForwardFinished;
            this.ExecuteSafely(_objSource.LoadNextAsync);
        }
        private void btnBack_Click(object sender, RoutedEventArgs e)
        {
            _objPageControl.NavigateBackward();
        }

        private void btnBackHome_Click(object sender, RoutedEventArgs e)
        {
            _objPageControl.NavigateHome();
        }

        /// <summary>
        /// Passes the clicked item and its source list on unchanged, so listeners see the inner
        /// list's source.
        /// </summary>
        private void lvItems_ItemClicked(object sender, ItemClickedEventArgs objArgs)
        {
            RaiseItemClickedEvent(objArgs.Item, objArgs.SourceList);
        }

        #region Custom Events
        public event ItemClickedEventHandler ItemClicked
        {
            add { AddHandler(ItemClickedEvent, value); }
            remove { RemoveHandler(ItemClickedEvent, value); }
        }
        public static readonly RoutedEvent ItemClickedEvent = EventManager.RegisterRoutedEvent("ItemClicked", RoutingStrategy.Bubble, typeof(ItemClickedEventHandler), typeof(PageItemList));
        private void RaiseItemClickedEvent(Common.Interface.Models.Metro.IMetroItem objItem, DoubleSource objSource)
        {
            var objArgs = new ItemClickedEventArgs(objItem, objSource, PageItemList.ItemClickedEvent, this);
            RaiseEvent(objArgs);
        }
        #endregion

        #region Custom Props
        /// <summary>
        /// An attached property defaulting to an empty string; Title reads and writes it on this
        /// instance, and the constructor sets it before the XAML loads.
        /// </summary>
        public static readonly DependencyProperty TitleProperty = DependencyProperty.RegisterAttached("Title", typeof(string), typeof(PageItemList), new FrameworkPropertyMetadata(string.Empty));
        public static string GetTitle(DependencyObject d) { return (string)d.GetValue(TitleProperty); }
        public static void SetTitle(DependencyObject d, string value) { d.SetValue(TitleProperty, value); }
        public string Title { get { return GetTitle(this); } set { SetTitle(this, value); } }


        /// <summary>
        /// Has no default value, so TitleStyle is null unless it is set.
        /// </summary>
        public static readonly DependencyProperty TitleStyleProperty = DependencyProperty.RegisterAttached("TitleStyle", typeof(Style), typeof(PageItemList), new FrameworkPropertyMetadata());
        public static Style GetTitleStyle(DependencyObject d) { return (Style)d.GetValue(TitleStyleProperty); }
        public static void SetTitleStyle(DependencyObject d, Style value) { d.SetValue(TitleStyleProperty, value); }
        public Style TitleStyle { get { return GetTitleStyle(this); } set { SetTitleStyle(this, value); } }
        #endregion
    }
}
