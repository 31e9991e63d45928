/*
 * View model that adds a Revit level element id to the name and selection flag from ModelView; the
 * default constructor leaves the id null.
 */
using PELRIMEX.Common.Interface.Models;
using Autodesk.Revit.DB;

namespace PELRIMEX.PlugIn.Revit
{
    public class PELRIMEXRevitView : ModelView
    {
        private ElementId _objLevelID;

        public PELRIMEXRevitView()
        {
            this.LevelID = null;
        }

        public PELRIMEXRevitView(string sName, ViewType enumType, bool bIsSelected, ElementId objId)
        {
            this.Name = sName;
            this.IsSelected = bIsSelected;
            this.LevelID = objId;
        }

        public ElementId LevelID
        {
            get { return _objLevelID; }
            set { _objLevelID = value; }
        }
    }
}
