/*
 * Chooses the WPF template for option items. A static override template wins whenever it is set.
 * Otherwise the selector looks up the "templateOptionItem" resource from the container.
 */
using System.Windows;
using System.Windows.Controls;

namespace PELRIMEX.Interface.UserControls
{
    public class OptionItemDataTemplateSelector : DataTemplateSelector
	{
        /// <summary>
        /// The field is static, so every selector instance in the application shares the same
        /// override.
        /// </summary>
        private static DataTemplate _objCustomDataTemplate;

        /// <summary>
        /// Defines Data Template that should always be shown!
        /// </summary>
        public static DataTemplate CustomDataTemplate
        {
            get { return OptionItemDataTemplateSelector._objCustomDataTemplate; }
            set { OptionItemDataTemplateSelector._objCustomDataTemplate = value; }
        }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
		{
            if (CustomDataTemplate != null)
                return CustomDataTemplate;

			// The container must be a FrameworkElement. FindResource searches the element's
			// resources upward and throws if the key is not found.
			FrameworkElement objElement = container as FrameworkElement;

			return (DataTemplate)objElement.FindResource("templateOptionItem");
		}
	}
}
