/*
 * Paints Revit elements red or restores their earlier graphic overrides, using a current UI
 * document and an override cache that are both static and so shared by all callers.
 * InitializeValues sets the document and replaces the cache with an empty one. The constructor
 * calls it with null, so creating an instance clears both. PaintElements needs a live document set
 * first, because it opens a transaction on that document. GetCurrentDocName returns the document
 * title, or "Document" when none is set.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PELRIMEX.PlugIn.Revit.MEP.Utils;
using System.Collections;
using System.Collections.Generic;

namespace PELRIMEX.PlugIn.Revit.MEP.Calculation
{
    public class CalculationRevitService
    {
        private static UIDocument _objCurrentUIDocument;
        private string _sDocName;
        /// <summary>
        /// Overrides captured the first time each id is painted, kept across calls so that a later
        /// restore returns the pre-red settings.
        /// </summary>
        private static Dictionary<ElementId, OverrideGraphicSettings> _dictColors;

        public CalculationRevitService()
        {
            InitializeValues(null);
        }

        #region Initialization

        /// <summary>
        /// Replacing the dictionary drops every override saved so far, so ids painted before this
        /// call can no longer be restored.
        /// </summary>
        public static void InitializeValues(UIDocument objUIDoc)
        {
            _objCurrentUIDocument = objUIDoc;
            _dictColors = new Dictionary<ElementId, OverrideGraphicSettings>();
        }

        #endregion

        #region Public Methods

        public string DocName
        {
            get { return _sDocName; }
            set { _sDocName = value; }
        }

        /// <summary>
        /// The result comes back through the ref argument, and whatever value the caller passed in
        /// is overwritten in both branches.
        /// </summary>
        public static void GetCurrentDocName(ref string sDocName)
        {
            if (_objCurrentUIDocument == null)
            {
                sDocName = "Document";
            }
            else
            {
                sDocName = _objCurrentUIDocument.Document.Title;
            }
        }

        /// <summary>
        /// Sets the out flag to true on every call and does nothing else.
        /// </summary>
        public static void DisablePositon(out bool ret)
        {
            ret = true;
        }

        /// <summary>
        /// Paints the given element ids red, or restores the overrides saved for them, all
        /// inside one transaction.
        /// </summary>
        public static void PaintElements(bool bIsColor, ArrayList arrIntegerIds)
        {
            // All colour changes share one transaction, so they land as a single undoable change
            // once Commit runs.
            using (Transaction trans = new Transaction(_objCurrentUIDocument.Document, "ChangeColorElemsError"))
            {
                trans.Start();

                // Each ArrayList item is unboxed to int, so the list must hold boxed ints; any
                // other item type throws here.
                foreach (int iId in arrIntegerIds)
                {
                    ElementId ieId = new ElementId(iId);

                    if (ieId != null)
                    {
                        // Only the first sight of an id saves its overrides. For example, painting
                        // id 5 twice and then restoring gives back the settings from before the
                        // first paint, not red.
                        if (_objCurrentUIDocument != null && _dictColors != null && !_dictColors.ContainsKey(ieId))
                        {
                            OverrideGraphicSettings ogs = IDSMEPUtils.GetColorElement(_objCurrentUIDocument.Document, ieId);
                            _dictColors.Add(ieId, ogs);
                        }

                        if (bIsColor)
                        {
                            IDSMEPUtils.ChangeElementColor(_objCurrentUIDocument.Document, ieId, new Autodesk.Revit.DB.Color(255, 0, 0), false);
                        }
                        else
                        {
                            // The lookup succeeds because the block above adds the entry for a new
                            // id earlier in the same iteration.
                            IDSMEPUtils.SetColorElement(_objCurrentUIDocument.Document, ieId, _dictColors[ieId], false);
                        }
                    }
                }

                trans.Commit();
            }
        }

        #endregion

    }
}
