/*
 * Lets a controller decide the WPF Visibility of each action button on an item finder view, one
 * method per button.
 */
using System.Windows;

namespace PELRIMEX.Interface.UI
{
    public interface IProjectItemFinderController
    {
        Visibility ButtonFinishesVibility();

        Visibility ButtonHighlightVibility();

        Visibility ButtonEraseVibility();

        Visibility ButtonExportVibility();

        Visibility ButtonGoBoxVibility();

        Visibility ButtonBOMVibility();

        Visibility ButtonReplaceVibility();

        Visibility ButtonGroupVibility();
    }
}
