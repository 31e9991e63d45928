using System.Collections;
using Autodesk.Revit.DB;

namespace PELRIMEX.PlugIn.Revit.MEP.Utils
{
    public static class IDSMEPUtils
    {
        /// <summary>
        /// Changes the element color.
        /// </summary>
        /// <param name="elem">The element.</param>
        /// <param name="color">The color.</param>
        /// <param name="bOpenTransaction">Determine whether or not to open the transaction.</param>
        public static void ChangeElementColor(Document currentDoc, Element elem, Color color, bool bOpenTransaction = false)
        {
            // Designate the color.
            OverrideGraphicSettings ogs = new OverrideGraphicSettings();
            ogs.SetProjectionFillColor(color);
            ogs.SetProjectionLineColor(color);
            ogs.SetCutFillColor(color);
            ogs.SetCutLineColor(color);
 
            SetColorElement(currentDoc, elem.Id, ogs, bOpenTransaction);
        }

        /// <summary>
        /// Changes the element color.
        /// </summary>
        /// <param name="objElementId">The element id.</param>
        /// <param name="color">The color.</param>
        public static void ChangeElementColor(Document currentDoc, ElementId objElementId, Color color, bool bOpenTransaction = false)
        {
            // Designate the view color.
            OverrideGraphicSettings ogs = new OverrideGraphicSettings();
            ogs.SetProjectionFillColor(color);
            ogs.SetProjectionLineColor(color);
            ogs.SetCutFillColor(color);
            ogs.SetCutLineColor(color);

            SetColorElement(currentDoc, objElementId, ogs, bOpenTransaction);
        }

        /// <summary>
        /// get the Color of element.
        /// </summary>
        /// <param name="objElementId">The element id.</param>
        /// <returns></returns>
        public static OverrideGraphicSettings GetColorElement(Document currentDoc, ElementId objElementId)
        {
            return currentDoc.ActiveView.GetElementOverrides(objElementId);
        }

        /// <summary>
        /// Sets the color element.
        /// </summary>
        /// <param name="objElementId">The element id.</param>
        /// <param name="graph">The graph.</param>
        /// <param name="bOpenTransaction">if set to <c>true</c> [b open transaction].</param>
        public static void SetColorElement(Document currentDoc, ElementId objElementId, OverrideGraphicSettings graph, bool bOpenTransaction = false)
        {
            // Apply override.
            if (bOpenTransaction)
            {
                using (Transaction trans = new Transaction(currentDoc, "ChangeColor"))
                {

                    trans.Start();
                    currentDoc.ActiveView.SetElementOverrides(objElementId, graph);

                    trans.Commit();
                }
            }
            else
            {
                currentDoc.ActiveView.SetElementOverrides(objElementId, graph);
            }
        }

        /// <summary>
        /// Allow the selection object only return for object type PIPE and Pipe Fintting
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
        public static bool AllowOnlyPipeAndFitting(Element e)
        {
            return e.Category != null && (e.Category.Id.IntegerValue == (int)BuiltInCategory.OST_PipeCurves || e.Category.Id.IntegerValue == (int)BuiltInCategory.OST_PipeFitting);
        }

        /// <summary>
        /// Allow the selection object only return for object equipment, pipe,
        /// pipe fitting, or pipe accesorie
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
        public static bool AllowOnlyElementsMEP(Element e)
        {
            return e.Category != null && (e.Category.Id.IntegerValue == (int)BuiltInCategory.OST_PipeCurves ||e.Category.Id.IntegerValue == (int)BuiltInCategory.OST_PlumbingFixtures ||
                    e.Category.Id.IntegerValue == (int)BuiltInCategory.OST_PipeFitting || e.Category.Id.IntegerValue == (int)BuiltInCategory.OST_PipeAccessory);
        }

        /// <summary>
        /// Returns if the element is PipeAccessory type.
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
        public static bool IsAccessory(Element e)
        {
            return e.Category != null && e.Category.Id.IntegerValue == (int)BuiltInCategory.OST_PipeAccessory;
        }

        /// <summary>
        /// Returns if the element is a equipment.
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
        public static bool IsEquipment(Element e)
        {
            return e.Category != null && e.Category.Id.IntegerValue == (int)BuiltInCategory.OST_PlumbingFixtures;
        }

        /// <summary>
        /// Returns if the element is a equipment.
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
        public static bool IsEquipment(Document currentDoc, ElementId objElementId)
        {
            Element e = currentDoc.GetElement(objElementId);
            return e.Category != null && e.Category.Id.IntegerValue == (int)BuiltInCategory.OST_PlumbingFixtures;
        }

        /// <summary>
        /// Returns if the element is a Pipe.
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
        public static bool IsPipe(Element e)
        {
            return e.Category != null && e.Category.Id.IntegerValue == (int)BuiltInCategory.OST_PipeCurves;
        }

        /// <summary>
        /// Returns if the element is a Pipe.
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
        public static bool IsPipe(Document currentDoc, ElementId objElementId)
        {
            Element e = currentDoc.GetElement(objElementId);
            return e.Category != null && e.Category.Id.IntegerValue == (int)BuiltInCategory.OST_PipeCurves;
        }


        /// <summary>
        /// Returns if the element is a Pipe fitting.
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
        public static bool IsFitting(Element e)
        {
            return e.Category != null && e.Category.Id.IntegerValue == (int)BuiltInCategory.OST_PipeFitting;
        }

        /// <summary>
        /// Returns if the element is a Pipe fitting.
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
        public static bool IsFitting(Document currentDoc, ElementId objElementId)
        { 
            Element e = currentDoc.GetElement(objElementId);
            return e.Category != null && e.Category.Id.IntegerValue == (int)BuiltInCategory.OST_PipeFitting;
        }

        /// <summary>
        /// Return all connect devices in pipe.
        /// </summary>
        /// <param name="elem"></param>
        /// <returns></returns>
        public static ArrayList GetElementIdsConnectedMEP(Document currentDoc, ElementId objElementId)
        {
            // get the element
            Element element = currentDoc.GetElement(objElementId);
   
            ArrayList arrElementConnectedId = new ArrayList();
            ConnectorSet connectors = null;

            if (element is FamilyInstance)
            {
                MEPModel mepModel = ((FamilyInstance)element).MEPModel;
                if (mepModel != null && mepModel.ConnectorManager != null)
                {
                    connectors = mepModel.ConnectorManager.Connectors;
                    GetElementIdsOfConnectorSet(connectors, arrElementConnectedId);
                }
            }
            else if (element is MEPCurve)
            {
                connectors = ((MEPCurve)element).ConnectorManager.Connectors;
                GetElementIdsOfConnectorSet(connectors, arrElementConnectedId);
            }

            // A connector's AllRefs can include the element's own connector, so its id is removed
            // to avoid walking back into itself.
            if (arrElementConnectedId.Contains(element.Id))
            {
                arrElementConnectedId.Remove(element.Id);
            }
   
            return arrElementConnectedId;
        }

        /// <summary>
        /// Return the elementIds from a connectorSet.
        /// </summary>
        /// <param name="connectors"></param>
        /// <returns></returns>
        public static void GetElementIdsOfConnectorSet(ConnectorSet connectors, ArrayList arrElementId)
        {
            // Clears the list passed in, so anything already collected in it is lost.
            arrElementId.Clear();

            foreach (System.Object tConnector in connectors)
            {
                if (((Connector)tConnector).IsConnected)
                {
                    ConnectorSet connected = ((Connector)tConnector).AllRefs;
                    ConnectorSetIterator csi = connected.ForwardIterator();
                    while (csi.MoveNext())
                    {
                        Connector refCON = csi.Current as Connector;
                        if (refCON != null)
                        {
                            //Connect in the system type
                            if (refCON.ConnectorType == ConnectorType.End || refCON.ConnectorType == ConnectorType.Curve || refCON.ConnectorType == ConnectorType.Physical)
                            {                       
                                if (!arrElementId.Contains(refCON.Owner.Id))
                                {
                                     arrElementId.Add(refCON.Owner.Id);
                                } 
                            }   
                        }
                    }
                }
            }
        }
    }
}
