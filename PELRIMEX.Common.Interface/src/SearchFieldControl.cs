/*
 * A search box built in code: a grid stacks a gray hint text block over a text box, and the hint
 * shows only while the text is empty. Key presses in the text box become routed events: Enter
 * raises SearchRequested carrying the current text, and Escape clears the text and then raises
 * SearchCancelled. Every text change is re-raised as the control's own FieldTextChanged. All three
 * events bubble, and handlers attach through event wrappers over the registered routed events.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace PELRIMEX.Common.Interface
{
    /// <summary>
    /// A search box: Enter asks for a search of the text, Escape clears it and cancels; while
    /// empty it shows EmptyLabelText.
    /// </summary>
    public class SearchFieldControl : UserControl
    {
        public class SearchRequestedRoutedEventArgs : RoutedEventArgs
        {
            public SearchRequestedRoutedEventArgs(RoutedEvent objEvent, object objSource, string sSearchContent) : base(objEvent, objSource)
            {
                SearchContent = sSearchContent;
            }

            public string SearchContent { get; private set; }
        }

        public delegate void SearchRequestedRoutedEventHandler(object sender, SearchRequestedRoutedEventArgs e);

        public static readonly RoutedEvent SearchRequestedEvent = EventManager.RegisterRoutedEvent("SearchRequested", RoutingStrategy.Bubble, typeof(SearchRequestedRoutedEventHandler), typeof(SearchFieldControl));
        public static readonly RoutedEvent SearchCancelledEvent = EventManager.RegisterRoutedEvent("SearchCancelled", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(SearchFieldControl));
        public static readonly RoutedEvent FieldTextChangedEvent = EventManager.RegisterRoutedEvent("FieldTextChanged", RoutingStrategy.Bubble, typeof(TextChangedEventHandler), typeof(SearchFieldControl));

        private readonly TextBox _txtField = new TextBox { VerticalContentAlignment = VerticalAlignment.Center };
        /// <summary>
        /// The hint is added after the text box and so drawn on top of it; turning off hit testing
        /// lets clicks pass through to the text box beneath.
        /// </summary>
        private readonly TextBlock _lblEmpty = new TextBlock { IsHitTestVisible = false, Foreground = Brushes.Gray, Margin = new Thickness(4, 0, 0, 0), VerticalAlignment = VerticalAlignment.Center };

        public SearchFieldControl()
        {
            Grid grdContent = new Grid();
            grdContent.Children.Add(_txtField);
            grdContent.Children.Add(_lblEmpty);
            Content = grdContent;
            _txtField.KeyDown += Field_KeyDown;
            _txtField.TextChanged += (sender, e) =>
            {
                // This runs on every change, including changes made through the Text setter, so
                // setting Text in code also hides or shows the hint.
                _lblEmpty.Visibility = _txtField.Text.Length == 0 ? Visibility.Visible : Visibility.Collapsed;
                // The undo action and change list are passed on, but the event is raised from this
                // control, so listeners need not reach into the private text box.
                RaiseEvent(new TextChangedEventArgs(FieldTextChangedEvent, e.UndoAction, e.Changes));
            };
        }

        public event SearchRequestedRoutedEventHandler SearchRequested
        {
            add { AddHandler(SearchRequestedEvent, value); }
            remove { RemoveHandler(SearchRequestedEvent, value); }
        }

        public event RoutedEventHandler SearchCancelled
        {
            add { AddHandler(SearchCancelledEvent, value); }
            remove { RemoveHandler(SearchCancelledEvent, value); }
        }

        public event TextChangedEventHandler FieldTextChanged
        {
            add { AddHandler(FieldTextChangedEvent, value); }
            remove { RemoveHandler(FieldTextChangedEvent, value); }
        }

        public string Text
        {
            get { return _txtField.Text; }
            set { _txtField.Text = value ?? string.Empty; }
        }

        public string EmptyLabelText
        {
            get { return _lblEmpty.Text; }
            set { _lblEmpty.Text = value; }
        }

        /// <summary>
        /// Puts the caret in the text field.
        /// </summary>
        public new bool Focus()
        {
            // Focus goes to the inner text box where typing happens; since this hides rather than
            // overrides, a call through a UIElement reference still focuses the outer control.
            return _txtField.Focus();
        }

        private void Field_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                RaiseEvent(new SearchRequestedRoutedEventArgs(SearchRequestedEvent, this, Text));
                // Marking the key handled stops Enter from reaching further KeyDown handlers.
                e.Handled = true;
            }
            else if (e.Key == Key.Escape)
            {
                // The text is cleared before the cancel event, so cancel handlers already see an
                // empty Text; the clear itself raises FieldTextChanged first.
                Text = string.Empty;
                RaiseEvent(new RoutedEventArgs(SearchCancelledEvent, this));
                e.Handled = true;
            }
        }
    }
}
