/*
 * Sets which item finder buttons show in Revit: group is always hidden, finishes only in the full
 * edition, replace everywhere except MEP.
 */
using System.Windows;
using PELRIMEX.Interface.UI;

namespace PELRIMEX.PlugIn.Revit.Controllers
{
    public class RevitItemFinderController : DefaultItemFinderController
    {
        public override Visibility ButtonGroupVibility()
        {
            return Visibility.Collapsed;
        }

        public override Visibility ButtonFinishesVibility()
        {
            if (PELRIMEXMainApplication.IsFull())
                return Visibility.Visible;

            return Visibility.Collapsed;
        }

        public override Visibility ButtonReplaceVibility()
        {
            if (PELRIMEXMainApplication.IsMEP())
                return Visibility.Collapsed;
          
            return Visibility.Visible;
        }
    }
}
