/*
 * A WPF user control that shows metro item cards from a DoubleSource data context and raises a
 * bubbling ItemClicked event when a card is chosen. Whenever the data context changes, ItemsSource
 * is bound either to the source's first-page Items or to its FullItems, depending on ShowAll. In
 * ShowAll mode, once the list has loaded, its ScrollViewer offset is bound to ListVerticalOffset.
 * Each offset change that lands near the bottom asks the source for the next page, unless a load
 * is already running. The More and info buttons hand the source and the PageManager to
 * InsertPageManager, passing RaiseItemClickedEvent as the click callback.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using PELRIMEX.Common.Interface;
using PELRIMEX.Common.Interface.DataSources;
using PELRIMEX.Interface.UI.Metro;
using PELRIMEX.Common.Interface.Classes;
using PELRIMEX.Common.Interface.Models.Metro;
using PELRIMEX.Common.Interface.UserControls.Metro;

namespace PELRIMEX.Interface.UserControls.Metro
{
    public partial class ItemListView : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Distance from the bottom, in the scroll viewer's own offset units, within which
        /// scrolling starts loading the next page. It defaults to 0, so only an offset at the very
        /// bottom counts.
        /// </summary>
        public static readonly DependencyProperty VerticalOffsetRangeProperty = DependencyProperty.Register("VerticalOffsetRange", typeof(double), typeof(ItemListView), new PropertyMetadata((double)0));
        public static double GetVerticalOffsetRangeProperty(DependencyObject d)
        {
            return (double)d.GetValue(VerticalOffsetRangeProperty);
        }
        public static void SetVerticalOffsetRangeProperty(DependencyObject d, double value)
        {
            d.SetValue(VerticalOffsetRangeProperty, value);
        }

        /// <summary>
        /// Mirrors the list's ScrollViewer.VerticalOffset through the one-way binding set up in
        /// lvItems_Loaded. Each change reaches OnListVerticalOffsetChanged, which drives
        /// incremental loading.
        /// </summary>
        public static readonly DependencyProperty ListVerticalOffsetProperty = DependencyProperty.Register("ListVerticalOffset", typeof(double), typeof(ItemListView), new PropertyMetadata(OnListVerticalOffsetChanged));
        public static double GetListVerticalOffset(DependencyObject d)
        {
            return (double)d.GetValue(ListVerticalOffsetProperty);
        }
        public static void SetListVerticalOffset(DependencyObject d, double value)
        {
            d.SetValue(ListVerticalOffsetProperty, value);
        }
        /// <summary>
        /// Assumes obj is an ItemListView and forwards every change to the near-end check.
        /// </summary>
        private static void OnListVerticalOffsetChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            ItemListView listView = obj as ItemListView;
			listView.ListVerticalOffsetChanged();
        }

		/// <summary>
		/// Registered as attached, so other elements can carry it through the static accessors,
		/// while the instance wrapper reads and writes it on this control. It defaults to "More"
		/// and becomes the title of the list opened by btnMore_Click.
		/// </summary>
		public static readonly DependencyProperty MoreListTitleProperty = DependencyProperty.RegisterAttached("MoreListTitle", typeof(string), typeof(ItemListView), new FrameworkPropertyMetadata("More", FrameworkPropertyMetadataOptions.None));
		public static string GetMoreListTitle(DependencyObject d)
        {
			return (string)d.GetValue(MoreListTitleProperty);
        }
		public static void SetMoreListTitle(DependencyObject d, string value)
        {
			d.SetValue(MoreListTitleProperty, value);
        } 

		public static readonly DependencyProperty MoreListTitleStyleProperty = DependencyProperty.RegisterAttached("MoreListTitleStyle", typeof(Style), typeof(ItemListView), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.None));
		public static Style GetMoreListTitleStyle(DependencyObject d)
		{
			return (Style)d.GetValue(MoreListTitleStyleProperty);
		}
		public static void SetMoreListTitleStyle(DependencyObject d, Style value)
		{
			d.SetValue(MoreListTitleStyleProperty, value);
		} 

        /// <summary>
        /// The page host given to InsertPageManager when the More or info buttons open a new page.
        /// It is null unless set.
        /// </summary>
        public static readonly DependencyProperty PageManagerProperty = DependencyProperty.RegisterAttached("PageManager", typeof(PageManagerControl), typeof(ItemListView), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.None));
        public static PageManagerControl GetPageManager(DependencyObject d)
        {
            return (PageManagerControl)d.GetValue(PageManagerProperty);
        }
        public static void SetPageManager(DependencyObject d, PageManagerControl value)
        {
            d.SetValue(PageManagerProperty, value);
        }

		/// <summary>
		/// Selects the full, paged mode: FullItems instead of Items as the items source, scroll
		/// tracking in lvItems_Loaded, and further pages in LoadNext. Those methods read it when
		/// they run, so it needs its value before the data context is set and before the list
		/// loads.
		/// </summary>
		public static readonly DependencyProperty ShowAllProperty = DependencyProperty.RegisterAttached("ShowAll", typeof(bool), typeof(ItemListView), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.None));
		public static bool GetShowAll(DependencyObject d)
		{
			return (bool)d.GetValue(ShowAllProperty);
		}
		public static void SetShowAll(DependencyObject d, bool value)
		{
			d.SetValue(ShowAllProperty, value);
		}

		public static readonly DependencyProperty ShowMoreProperty = DependencyProperty.RegisterAttached("ShowMore", typeof(bool), typeof(ItemListView), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.None));
		public static bool GetShowMore(DependencyObject d)
		{
			return (bool)d.GetValue(ShowMoreProperty);
		}
		public static void SetShowMore(DependencyObject d, bool value)
		{
			d.SetValue(ShowMoreProperty, value);
		} 
	   
		public static readonly DependencyProperty ItemTemplateProperty = DependencyProperty.RegisterAttached("ItemTemplate", typeof(DataTemplate), typeof(ItemListView), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.None));
        public static DataTemplate GetItemTemplate(DependencyObject d)
        {
            return (DataTemplate)d.GetValue(ItemTemplateProperty);
        }
        public static void SetItemTemplate(DependencyObject d, DataTemplate value)
        {
            d.SetValue(ItemTemplateProperty, value);
        }

        public static readonly DependencyProperty ProgressRingStyleProperty = DependencyProperty.RegisterAttached("ProgressRingStyle", typeof(Style), typeof(ItemListView), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.None));
        public static Style GetProgressRingStyle(DependencyObject d)
        {
            return (Style)d.GetValue(ProgressRingStyleProperty);
        }
        public static void SetProgressRingStyle(DependencyObject d, Style value)
        {
            d.SetValue(ProgressRingStyleProperty, value);
        }

        /// <summary>
        /// ItemListView_DataContextChanged binds this to a property of the DoubleSource data
        /// context, so callers in this control don't assign it directly.
        /// </summary>
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.RegisterAttached("ItemsSource", typeof(IListNotifyStatus), typeof(ItemListView), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.None));
        public static IListNotifyStatus GetItemsSource(DependencyObject d)
        {
            return (IListNotifyStatus)d.GetValue(ItemsSourceProperty);
        }
        public static void SetItemsSource(DependencyObject d, IListNotifyStatus value)
        {
            d.SetValue(ItemsSourceProperty, value);
        }

        /// <summary>
        /// A bubbling routed event that carries the clicked item and its DoubleSource, so any
        /// ancestor can handle clicks without holding a reference to this control.
        /// </summary>
        public static readonly RoutedEvent ItemClickedEvent = EventManager.RegisterRoutedEvent("ItemClicked", RoutingStrategy.Bubble, typeof(ItemClickedEventHandler), typeof(ItemListView));
        public event ItemClickedEventHandler ItemClicked
        {
            add { AddHandler(ItemClickedEvent, value); }
            remove { RemoveHandler(ItemClickedEvent, value); }
        }
        /// <summary>
        /// Used for direct clicks and also passed as the callback to InsertPageManager, so clicks
        /// reported through that callback are raised from this control.
        /// </summary>
        private void RaiseItemClickedEvent(IMetroItem objItem, DoubleSource objSource)
        {
            ItemClickedEventArgs newEventArgs = new ItemClickedEventArgs(objItem, objSource, ItemClickedEvent, this);
            RaiseEvent(newEventArgs);
        }

		public int CardWidth {
			get {
				return (int)GetValue(CardWidthProperty);
            }
			set {
				SetValue(CardWidthProperty, value);
            }
        }
		/// <summary>
		/// Registered without metadata, so the default is 0, and the same holds for CardHeight.
		/// </summary>
		public static DependencyProperty CardWidthProperty =
			DependencyProperty.Register("CardWidth", typeof(int), typeof(ItemListView));

		public int CardHeight
        {
			get {
				return (int)GetValue(CardHeightProperty);
            }
			set {
				SetValue(CardHeightProperty, value);
            }
        }
		public static DependencyProperty CardHeightProperty =
			DependencyProperty.Register("CardHeight", typeof(int), typeof(ItemListView));
        
        /// <summary>
        /// The double-click handler is added to lvItems with AddHandler, so a double click anywhere
        /// inside the list reaches InsertItem, which then finds the clicked card itself.
        /// lvItems_Loaded removes its own subscription once it has finished.
        /// </summary>
        public ItemListView()
        {
            InitializeComponent();

            DataContextChanged += ItemListView_DataContextChanged;
            lvItems.Loaded += lvItems_Loaded;

            lvItems.AddHandler(MouseDoubleClickEvent, new RoutedEventHandler(CardDoubleClick));
        }

        ~ItemListView()
        {
            DataContextChanged -= ItemListView_DataContextChanged;
        }

        /// <summary>
        /// Runs on every data context change, including when the new context is not a DoubleSource.
        /// In that case the converter limit keeps its old value, but the binding is still replaced.
        /// </summary>
        private void ItemListView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
           DoubleSource objSource = DataContext as DoubleSource;
           
           if (objSource != null)
           {
               // The converter comes from this control's resources, so every binding here that
               // uses this key sees the new limit.
               var converter = (ListCountToVisibilityConverter)Resources["objListCountToVisibilityConverter"];
               // Example: FirstPageSize 10 gives Limit 9.
               converter.Limit = objSource.FirstPageSize - 1;
           }

           string sPropertyPath;

           // ShowAll is read only at this point, so changing it later doesn't switch the bound
           // collection until the data context changes again.
           if (ShowAll)
           {
               // The path is taken from the property expression rather than a string literal.
               sPropertyPath = ReflectOn<DoubleSource>.GetProperty(objItem => objItem.FullItems).Name;
           }
           else
           {
               sPropertyPath = ReflectOn<DoubleSource>.GetProperty(objItem => objItem.Items).Name;
           }

           // A binding with no Source resolves against this control's DataContext, so the path is
           // relative to the DoubleSource.
           var binding = new Binding(sPropertyPath);
           SetBinding(ItemsSourceProperty, binding);
        }

        /// <summary>
        /// Can run more than once. In ShowAll mode it keeps its subscription until a ScrollViewer
        /// is found, so a later Loaded can try again; in any other mode it unsubscribes at once.
        /// </summary>
        private void lvItems_Loaded(object sender, RoutedEventArgs e)
        {
            var content = (FrameworkElement)sender;

            if (ShowAll)
            {
                ScrollViewer scrollViewer = ControlHelper.FindVisualChild<ScrollViewer>(content);

                if (scrollViewer == null)
                {
                    return;
                }

                lvItems.Loaded -= lvItems_Loaded;

                // One-way, because ScrollViewer.VerticalOffset is read-only and the value may only
                // flow from the scroll viewer into ListVerticalOffset.
                Binding listVerticalOffsetBinding = new Binding();
                listVerticalOffsetBinding.Source = scrollViewer;
                listVerticalOffsetBinding.Path = new PropertyPath(
                    ReflectOn<ScrollViewer>.GetProperty(objItem => objItem.VerticalOffset).Name);
                listVerticalOffsetBinding.Mode = BindingMode.OneWay;

                SetBinding(ListVerticalOffsetProperty, listVerticalOffsetBinding);
            }
            else
            {
                lvItems.Loaded -= lvItems_Loaded;
            }
        }

        private ScrollViewer GetListScrollViewer()
        {
            return ControlHelper.FindVisualChild<ScrollViewer>(lvItems);   
        }

        /// <summary>
        /// Does nothing outside ShowAll mode and assumes the data context is a DoubleSource. The
        /// IsLoading check stops the many offset changes of a single scroll from starting a second
        /// load while one is in progress.
        /// </summary>
        private void LoadNext()
        {
            if (ShowAll)
            {
                DoubleSource objSource = DataContext as DoubleSource;
                
                if (!objSource.FullItems.CurrentStatus.IsLoading)
                {
                    objSource.LoadNextAsync();
                }
            }
        } 

        /// <summary>
        /// Near the end means within VerticalOffsetRange of the largest possible offset. Example:
        /// with ScrollableHeight 500 and range 40, more items load once VerticalOffset reaches 460,
        /// while with range 0 only 500 triggers a load. The scroll viewer and range come from
        /// ucItemListView.
        /// </summary>
        public void ListVerticalOffsetChanged()
        {
            ScrollViewer scrollViewer = ucItemListView.GetListScrollViewer();
            bool bNearEnd = scrollViewer.VerticalOffset >= scrollViewer.ScrollableHeight - ucItemListView.VerticalOffsetRange;

            if (bNearEnd)
            {
                LoadNext();
            }
        }

        #region INotifyPropertyChanged Members

		public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Only the CLR wrappers below raise this. Values set by XAML, styles or bindings go
        /// straight to SetValue and raise no PropertyChanged, including the ItemsSource binding
        /// from ItemListView_DataContextChanged.
        /// </summary>
        public void RaisePropertyChanged(string sPropertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(sPropertyName));
            }
        }

        #endregion

        #region Properties

        public IListNotifyStatus ItemsSource
        {
            get { return GetItemsSource(this); }
            set 
            {
                SetItemsSource(this, value);
                RaisePropertyChanged("ItemsSource");
            }
        }

        public DataTemplate ItemTemplate
        {
            get { return GetItemTemplate(this); }
            set
            {
                SetItemTemplate(this, value);
                RaisePropertyChanged("ItemTemplate");
            }
        }

        public Style ProgressRingStyle
        {
            get { return GetProgressRingStyle(this); }
            set
            {
                SetProgressRingStyle(this, value);
                RaisePropertyChanged("ProgressRingStyle");
            }
        }

        public string MoreListTitle
        {
            get { return GetMoreListTitle(this); }
            set
            {
                SetMoreListTitle(this, value);
                RaisePropertyChanged("MoreListTitle");
            }
        }

        public Style MoreListTitleStyle
        {
            get { return GetMoreListTitleStyle(this); }
            set
            {
                SetMoreListTitleStyle(this, value);
                RaisePropertyChanged("MoreListTitleStyle");
            }
        }

        public bool ShowAll
        {
            get { return GetShowAll(this); }
            set
            {
                SetShowAll(this, value);
                RaisePropertyChanged("ShowAll");
            }
        }     
        
        public bool ShowMore
        {
            get { return GetShowMore(this); }
            set
            {
                SetShowMore(this, value);
                RaisePropertyChanged("ShowMore");
            }
        }    
  
        public PageManagerControl PageManager
        {
            get { return GetPageManager(this); }
            set
            {
                SetPageManager(this, value);
                RaisePropertyChanged("PageManager");
            }
        }

        /// <summary>
        /// The binding from lvItems_Loaded drives this and bypasses the setter. Setting it here
        /// also runs the near-end check through the property-changed callback.
        /// </summary>
        public double ListVerticalOffset
        {
            get
            {
                return (double)GetValue(ListVerticalOffsetProperty);
            }
            set
            {
                SetValue(ListVerticalOffsetProperty, value);
                RaisePropertyChanged("ListVerticalOffset");
            }
        }

        public double VerticalOffsetRange
        {
            get
            {
                return (double)GetValue(VerticalOffsetRangeProperty);
            }
            set
            {
                SetValue(VerticalOffsetRangeProperty, value);
                RaisePropertyChanged("VerticalOffsetRange");
            }
        }

        #endregion      

        /// <summary>
        /// Opens the rest of the list as a new page through InsertPageManager. It passes the data
        /// context (null if that is not a DoubleSource), the page manager, the title, its style and
        /// RaiseItemClickedEvent.
        /// </summary>
        private void btnMore_Click(object sender, RoutedEventArgs e)
        {
            var objPageManager = GetPageManager(this);
            InsertPageManager.AddItemListElement(DataContext as DoubleSource, objPageManager, GetMoreListTitle(this), MoreListTitleStyle, RaiseItemClickedEvent);
        }

        /// <summary>
        /// Double clicks and the card number button share InsertItem, so both open the same item.
        /// </summary>
        private void CardDoubleClick(object sender, RoutedEventArgs e)
        {
            InsertItem(sender, e);
        }

        private void CardNumber_Click(object sender, RoutedEventArgs e)
        {
            InsertItem(sender, e);
        }

        private void InsertItem(object sender, RoutedEventArgs e)
        {
            // Why not use the standard ListBox Events(Which I tried first)?
            // Because the selection changed is only fired when using the mouse and keyboard. Not the code.
            // Also, the double click event was only fired when using the mouse and using the keyboard
            // when the list items use KeyboardNavigation.TabNavigation="Once".
            // Instead:
            // 1) We set the actual item that was clicked on to selected
            // 2) We then raise the click event directly.

            var objToggleButton = ControlHelper.FindAncestor<ToggleButton>((DependencyObject)e.OriginalSource);

            // We don't want to open the details page when clicking on the toggle button for key or checked out.
            if (objToggleButton != null)
            {
                return;
            }

            // Walks up from the element actually hit to its ListViewItem. Clicks outside any item,
            // or on an item whose data is not an IMetroItem, are ignored.
            var objItemSelected = ControlHelper.FindAncestor<ListViewItem>((DependencyObject)e.OriginalSource);

            if (objItemSelected == null || !(objItemSelected.DataContext is IMetroItem))
            {
                return;
            }

            // Clearing first leaves the clicked item as the only selection, replacing any earlier
            // one.
            lvItems.SelectedItem = null;
            objItemSelected.IsSelected = true;

            // Passed to UIWorker.WorkUISafe with Send, the highest dispatcher priority. The item
            // comes from the container's DataContext at the moment the lambda runs.
            UIWorker.WorkUISafe(this, () =>
            {
                RaiseItemClickedEvent(objItemSelected.DataContext as IMetroItem, DataContext as DoubleSource);
            }, System.Windows.Threading.DispatcherPriority.Send);
        }

        /// <summary>
        /// Marks the event handled before any check, so even an ignored click does not bubble
        /// further. It then opens the item's details page through InsertPageManager with the same
        /// callback as btnMore_Click.
        /// </summary>
        private void CardInfo_Click(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            
            var item = ControlHelper.FindAncestor<ListViewItem>((DependencyObject)e.OriginalSource);

            if (item == null || item.DataContext is IMetroItem == false)
            {
                return;
            }

            var objPageManager = GetPageManager(this);
            InsertPageManager.AddItemDetailsElement(item.DataContext as IMetroItem, objPageManager, DataContext as DoubleSource, RaiseItemClickedEvent);
        }

        /// <summary>
        /// Focuses the list on each mouse move it receives, so keyboard input goes to the list
        /// while the pointer is over it.
        /// </summary>
        private void ListItems_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            lvItems.Focus();
        }
    }
}
