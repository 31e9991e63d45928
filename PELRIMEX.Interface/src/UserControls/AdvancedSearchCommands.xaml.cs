/*
 * Exposes a two-button command strip as a user control. The two raise methods, whose signature
 * fits a RoutedEventHandler, turn a click into one of two bubbling routed events owned by this
 * control, so any ancestor can react. Two string dependency properties carry the button captions,
 * so they can be set or bound from markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace PELRIMEX.Interface.UserControls
{
	public partial class AdvancedSearchCommands : UserControl
	{
		public AdvancedSearchCommands() : base()
		{
			InitializeComponent();
		}

		// Declare the routed event
		public static readonly RoutedEvent ClickLeftButtonEvent = EventManager.RegisterRoutedEvent(
				"ClickLeftButton", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(AdvancedSearchCommands));

		// Declare the routed event
		public static readonly RoutedEvent ClickRightButtonEvent = EventManager.RegisterRoutedEvent(
				"ClickRightButton", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(AdvancedSearchCommands));

		// Provide CLR accessors for the event
		public event RoutedEventHandler ClickLeftButton
		{
			// AddHandler keeps the handler in the element's routed-event store instead of a
			// delegate field, so removal must go through RemoveHandler with the same delegate.
			add { AddHandler(ClickLeftButtonEvent, value); }
			remove { RemoveHandler(ClickLeftButtonEvent, value); }
		}

		// Provide CLR accessors for the event
		public event RoutedEventHandler ClickRightButton
		{
			add { AddHandler(ClickRightButtonEvent, value); }
			remove { RemoveHandler(ClickRightButtonEvent, value); }
		}

		// This method raises the ClickLeftButton event
		void RaiseLeftButtonClickEvent(object sender, RoutedEventArgs e)
		{
			// A new args object is built instead of forwarding e, so listeners see ClickLeftButton
			// rather than the inner click; RaiseEvent sets this control as Source before bubbling.
			RoutedEventArgs newEventArgs = new RoutedEventArgs(AdvancedSearchCommands.ClickLeftButtonEvent);
			RaiseEvent(newEventArgs);
		}

		// This method raises the ClickRightButton event
		void RaiseRightButtonClickEvent(object sender, RoutedEventArgs e)
		{
			// Mirrors the left raise, carrying the right-button event identity instead.
			RoutedEventArgs newEventArgs = new RoutedEventArgs(AdvancedSearchCommands.ClickRightButtonEvent);
			RaiseEvent(newEventArgs);
		}

		public string LeftButtonText
		{
			get { return (string)GetValue(AdvancedSearchCommands.LeftButtonTextProperty); }
			set { SetValue(AdvancedSearchCommands.LeftButtonTextProperty, value); }
		}
		/// <summary>
		/// Registered without metadata, so the caption stays null until set or bound.
		/// </summary>
		public static DependencyProperty LeftButtonTextProperty 
			= DependencyProperty.Register("LeftButtonText", typeof(string), typeof(AdvancedSearchCommands));


		public string RightButtonText
		{
			get { return (string)GetValue(AdvancedSearchCommands.RightButtonTextProperty); }
			set { SetValue(AdvancedSearchCommands.RightButtonTextProperty, value); }
		}
		public static DependencyProperty RightButtonTextProperty
			= DependencyProperty.Register("RightButtonText", typeof(string), typeof(AdvancedSearchCommands));
	}
}
