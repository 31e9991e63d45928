/*
 * Sets keyboard focus on an element later, queued on its dispatcher at Input priority instead of
 * immediately on the caller.
 */
using System.Threading;
using System.Windows;
using System.Windows.Threading;

namespace PELRIMEX.Interface.UI
{
	public static class FocusHelper
	{
		public static void Focus(UIElement element)
		{
			element.Dispatcher.BeginInvoke(DispatcherPriority.Input,
			                               new ThreadStart(() =>
			                               {
			                               	element.Focus();
			                               }));
		}
	}
}
