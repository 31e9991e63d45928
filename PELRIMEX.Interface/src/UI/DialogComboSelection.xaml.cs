using System.Windows;
using System.Windows.Controls;

namespace PELRIMEX.Interface.UI
{
	/// <summary>
	/// Interaction logic for DialogComboSelection.xaml
	/// </summary>
	public partial class DialogComboSelection : Window
	{
		/// <summary>
		/// Null until OK is clicked, and still null after Cancel or after OK with nothing selected.
		/// Tag holds the value and Content the shown text.
		/// </summary>
		public ComboBoxItem objSelectedItem;

		/// <summary>
		/// Initializes a new instance of the <see cref="DialogComboSelection"/> class.
		/// </summary>
		/// <param name="sTitle">The s title.</param>
		/// <param name="sComments">The s comments.</param>
		/// <param name="items">The items.</param>
		/// <param name="itemDefault">The item default.</param>
		public DialogComboSelection(string sTitle, string sComments, object[,] items, string itemDefault)
		{
			InitializeComponent();
			Title = sTitle;
			lblCombo.Content = sComments;

			InitializeContent(items, itemDefault);

			// The first item is shown selected when no default was matched.
			if (cmbItems.SelectedIndex < 0)
				cmbItems.SelectedIndex = 0;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="DialogComboSelection"/> class.
		/// </summary>
		/// <param name="sTitle">The s title.</param>
		/// <param name="sComments">The s comments.</param>
		/// <param name="items">The items.</param>
		/// <param name="itemDefault">The item default.</param>
		public DialogComboSelection(string sTitle, string sComments, System.Collections.IList items, string itemDefault)
		{
			InitializeComponent();
			Title = sTitle;
			lblCombo.Content = sComments;
			InitializeContent(items, itemDefault);

			// The first item is shown selected when no default was matched.
			if (cmbItems.SelectedIndex < 0)
				cmbItems.SelectedIndex = 0;
		}

		/// <summary>
		/// Initializes the content.
		/// </summary>
		/// <param name="items">The items.</param>
		/// <param name="itemDefault">The default item.</param>
		public void InitializeContent(object[,] items, string itemDefault)
		{
			// Clearing first lets either overload be called again to replace the items and drop an
			// earlier choice.
			cmbItems.Items.Clear();
			objSelectedItem = null;

			// Length counts every element of the array, so for an N×2 array this gives N rows; a
			// 3×2 array has Length 6 and yields 3 items. Column 0 becomes the Tag and column 1 the
			// shown text.
			for (int i = 0; i < items.Length / 2; i++)
			{
				var objComboItem = new ComboBoxItem();

				objComboItem.Tag = items[i, 0].ToString();
				objComboItem.Content = items[i, 1].ToString();
				if (items[i, 1].ToString().Equals(itemDefault, System.StringComparison.InvariantCultureIgnoreCase))
				{
					objComboItem.IsSelected = true;
				}

				cmbItems.Items.Add(objComboItem);
			}
		}

		/// <summary>
		/// Initializes the content.
		/// </summary>
		/// <param name="lstItems">The LST items.</param>
		/// <param name="itemDefault">The default item.</param>
		public void InitializeContent(System.Collections.IList lstItems, string itemDefault)
		{
			cmbItems.Items.Clear();
			objSelectedItem = null;

			for (int i = 0; i < lstItems.Count; i++)
			{
				var objComboItem = new ComboBoxItem();

				var sItem = lstItems[i].ToString();
				// The Tag keeps the original object and the Content only its ToString text.
				objComboItem.Tag = lstItems[i];
				objComboItem.Content = sItem;
				// The default is matched against the shown text, ignoring case, with invariant
				// culture.
				if (sItem.Equals(itemDefault, System.StringComparison.InvariantCultureIgnoreCase))
				{
					objComboItem.IsSelected = true;
				}

				cmbItems.Items.Add(objComboItem);
			}
		}

		private void cmbItems_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
		}

		/// <summary>
		/// Handles the Click event of the btnApply control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
		private void btnApply_Click(object sender, RoutedEventArgs e)
		{
			// The "as" cast gives null when nothing is selected; DialogResult true tells
			// ShowDialog callers that OK was used.
			objSelectedItem = cmbItems.SelectedItem as ComboBoxItem;

			DialogResult = true;

			Close();
		}
	}
}
