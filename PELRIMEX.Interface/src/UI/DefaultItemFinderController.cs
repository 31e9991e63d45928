/*
 * Supplies a finder controller that shows every button: each of the eight virtual methods returns
 * Visibility.Visible. A subclass can hide or collapse a single button by overriding only that
 * method and inheriting the rest.
 */
namespace PELRIMEX.Interface.UI
{
    #region Namespaces

    using System.Windows;
    using System.Windows.Controls;

    #endregion

    /// <summary>
    /// Default implementation for IProjectItemFinderController
    /// </summary>
    public class DefaultItemFinderController : IProjectItemFinderController
    {
        /// <summary>
        /// Every method follows this pattern, so an override only has to return Collapsed or Hidden
        /// for the button it wants to remove.
        /// </summary>
        public virtual Visibility ButtonFinishesVibility()
        {
            return Visibility.Visible;
        }

        public virtual Visibility ButtonHighlightVibility()
        {
            return Visibility.Visible;
        }

        public virtual Visibility ButtonEraseVibility()
        {
            return Visibility.Visible;
        }

        public virtual Visibility ButtonExportVibility()
        {
            return Visibility.Visible;
        }

        public virtual Visibility ButtonGoBoxVibility()
        {
            return Visibility.Visible;
        }

        public virtual Visibility ButtonBOMVibility()
        {
            return Visibility.Visible;
        }

        public virtual Visibility ButtonReplaceVibility()
        {
            return Visibility.Visible;
        }

        public virtual Visibility ButtonGroupVibility()
        {
            return Visibility.Visible;
        }
    }
}
