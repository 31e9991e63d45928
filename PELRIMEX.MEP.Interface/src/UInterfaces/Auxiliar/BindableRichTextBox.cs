/*
 * Exposes a bindable Document dependency property on a rich text box and copies each non-null
 * value into the control's base Document, so a FlowDocument can be set through data binding.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Media3D;
using System.Windows.Documents;

namespace PELRIMEX.MEP.Interface.UInterfaces.Auxiliar
{
    public class BindableRichTextBox : RichTextBox
    {
        #region Dependency property
        /// <summary>
        /// The default is null, and OnDocumentChanged runs on every change of value.
        /// </summary>
        public static readonly DependencyProperty DocumentProperty 
            = DependencyProperty.Register("Document",
                                           typeof(FlowDocument),
                                           typeof(BindableRichTextBox),
                                           new FrameworkPropertyMetadata(null, new PropertyChangedCallback(OnDocumentChanged)));

        #endregion

        #region Document property

        public FlowDocument Document
        {
            get
            {
                return (FlowDocument)GetValue(DocumentProperty);
            }
            set
            {
                SetValue(DocumentProperty, value);
            }
        }

        #endregion

        #region OnDocumentChanged callback

        /// <summary>
        /// A null new value is ignored, so the box keeps its last document. Assigning through the
        /// RichTextBox-typed variable sets the base Document, not this property, so the callback
        /// does not call itself again.
        /// </summary>
        public static void OnDocumentChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            RichTextBox rtBox = (System.Windows.Controls.RichTextBox)obj;
            if (args.NewValue != null)
            { 
                rtBox.Document = (FlowDocument)args.NewValue; 
            }
        }

        #endregion
    }
}
