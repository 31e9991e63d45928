/*
 * Checks a sewer network against the Hunter contribution unit (UHC) limits for branches, stacks
 * and collectors, using the system map from ElementId to IDSMEPConnectedObject given to Validate.
 * Validate walks that map from the start element several times, in a fixed order. It marks the
 * first pipes reached as collectors, asks for the collector slope and the stack pipes, and records
 * the distinct levels. A post-order walk then sums UHC toward the start and compares each pipe's
 * total with the limit for its role. Results become messages on the IDSMEPValidation, and the
 * equipment is tallied by name into ReportService.UHCEquipment.
 */
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PELRIMEX.PlugIn.Revit.MEP.Calculation.Standards;
using PELRIMEX.PlugIn.Revit.MEP.Calculation.Validators.Base;
using PELRIMEX.PlugIn.Revit.MEP.Generic;
using PELRIMEX.PlugIn.Revit.MEP.Utils;
using PELRIMEX.MEP.Interface;
using PELRIMEX.PlugIn.Revit.Utils;
using PELRIMEX.IO.File.Util;

namespace PELRIMEX.PlugIn.Revit.MEP.Calculation.Validators.Validation.Types
{
    /// <summary>
    /// The steps inside Validate must keep their order, because the calculation reads the collector
    /// markers, the slope, the stack ids and the level count that the earlier steps produce.
    /// </summary>
    class IDSMEPSewerUHCValidation : IDSMEPValidator
    {
        // Constants
        private const string PARAMETER_UHC = "UHC";

        // Fields
        private Hashtable _system;
        /// <summary>
        /// Maps an element id to its accumulated UHC. Before the calculation runs, a value of -1
        /// marks a pipe as a collector, and CalculateUHC later replaces it with the pipe's sum.
        /// </summary>
        private Hashtable _valuesUHC;
        /// <summary>
        /// Maps an element id to the ErrorStatusValidationSewer of a pipe whose total went above
        /// its table limit; ResultOfValidation groups these entries into messages.
        /// </summary>
        private Hashtable _errorStatusSewer;
        private Document _curDoc;
        /// <summary>
        /// Root of every walk; UHC accumulates toward this element.
        /// </summary>
        private ElementId _elementIDStart;
        /// <summary>
        /// Slope in percent taken from the dialog: 0.5, 1, 2 or 4, or -1 after a cancel. It selects
        /// the set of rows used by GetUHCColetor.
        /// </summary>
        private double _dDeclivityColletorPipe;
        private ExternalCommandData _revit;
        /// <summary>
        /// Ids the user picked as stacks; the start element is never stored here.
        /// </summary>
        private ArrayList _fallPipesID;
        /// <summary>
        /// Distinct, valid level ids of the elements reachable from the start. Only its count is
        /// used, to choose the column of the stack table.
        /// </summary>
        private ArrayList _LevelsID;

        // Constructors
        public IDSMEPSewerUHCValidation()
        {
            // The collections are created only here and Validate never clears them, so entries
            // from an earlier run on the same instance remain.
            _valuesUHC = new Hashtable();
            _errorStatusSewer = new Hashtable();
            _fallPipesID = new ArrayList();
            _LevelsID = new ArrayList();
        }

        /// <summary>
        /// Validation with UHC in system with singleton.
        /// </summary>
        /// <param name="revit"></param>
        /// <param name="MEPValidation"></param>
        /// <param name="system"></param>
        /// <param name="elementIDStart"></param>
        /// <returns></returns>
        public override void Validate(ExternalCommandData revit, IDSMEPValidation MEPValidation, Hashtable system, ElementId elementIDStart)
        {
            _revit = revit;
            // Every element lookup below resolves against the document of the active UI document.
            _curDoc = _revit.Application.ActiveUIDocument.Document;
            _system = system;
            _elementIDStart = elementIDStart;
            
            // The start id must be a key of the system map; otherwise only the category error is
            // reported and no walk runs.
            if (_system.ContainsKey(_elementIDStart))
            {
                // Marking the collectors comes first so that CalculateUHC can tell collector pipes
                // from branch pipes by their -1 marker.
                MarkPipesOfCollector((IDSMEPConnectedObject)_system[_elementIDStart]);

                // Show Task dialog to get the declivity of collector pipe
                _dDeclivityColletorPipe = ShowTaskDialogDeclivity();

                // A negative slope means the dialog was cancelled. Returning here also skips
                // MountExportTableUHC.
                if (_dDeclivityColletorPipe < 0 )
                {
                    MEPValidation.AddMessageValidation(new IDSMEPValidationResult("Validação foi abortada pelo usuário.", ResultType.kMEPValidationResultError));
                    return;
                }
                else
                {
                    // The stack pick and the level scan must finish before ValidateNode, since
                    // CalculateUHC reads _fallPipesID and GetUHCQueda reads the level count.
                    SelectFallPipes();
                    SetLevelsId((IDSMEPConnectedObject)_system[_elementIDStart]);

                    // The summary messages are added only when every node was calculated without a
                    // missing parameter or diameter; a failing node has already added its own
                    // message.
                    if (ValidateNode(MEPValidation, (IDSMEPConnectedObject)_system[_elementIDStart]))
                    {
                        ResultOfValidation(MEPValidation);
                    }
                }
               
            }
            else
            {
                MEPValidation.AddMessageValidation(new IDSMEPValidationResult("Erro do sistema: Uma entidade possui uma categoria inesperada.", ResultType.kMEPValidationResultError, _elementIDStart));
            }

            // Runs when the start id is missing and when validation failed, but not after a
            // cancelled dialog.
            MountExportTableUHC();
            
        }

        /// <summary>
        /// Function to export a table of the values UHC.
        /// </summary>
        /// <returns></returns>
        private bool MountExportTableUHC()
        {
            try
            {
                // Every equipment in the system map is counted, not only the equipment the walk
                // reached. Rows are keyed by element name, so elements with the same name share
                // one row.
                foreach (DictionaryEntry entry in _system)
                {
                    IDSMEPConnectedObject conObj = (IDSMEPConnectedObject)entry.Value;
                    if (conObj != null)
                    {
                        if (conObj.IsEquipment())
                        {
                            /* 
                             * Analyses if the equipment already exists, to increment the amount if 
                             * the equipment already exists in the table, or create a new equipment
                             * witht the fields necessary.   
                             */
                            string[] strEquipament = null;
                            ElementId elementID = conObj.GetElementID();
                            Element element = _curDoc.GetElement(elementID);
                            string strNameEquipment = element.Name;
                            
                            if (ReportService.UHCEquipment.ContainsKey(strNameEquipment))
                            {
                                // An existing row keeps its count as text in column 0. A count
                                // that cannot be parsed starts again at 1; for example, "2"
                                // becomes "3".
                                strEquipament = (string[])ReportService.UHCEquipment[strNameEquipment];
                                int iAmount = 0;;
                                if (int.TryParse(strEquipament[0], out iAmount))
                                {
                                    iAmount++;
                                }
                                else
                                {
                                    iAmount = 1;
                                }

                                strEquipament[0] = iAmount.ToString();
                            }
                            else
                            {
                                // A new row holds the count, the name and the UHC parameter as
                                // text. Column 2 stays null when the parameter is missing or has
                                // no value.
                                strEquipament = new string[3];
                                strEquipament[0] = "1";
                                strEquipament[1] = strNameEquipment;

                                if (element.ParametersMap.Contains(PARAMETER_UHC))
                                {
                                    Parameter paramAreaMax = element.ParametersMap[PARAMETER_UHC];
                                    if (paramAreaMax.HasValue)
                                    {
                                        strEquipament[2] = paramAreaMax.AsDouble().ToString();
                                    }
                                }

                                ReportService.UHCEquipment.Add(strNameEquipment, strEquipament);
                                
                            }
                        
                        }
                    }
                }
            }
            catch(System.Exception)
            {
                // Any exception ends the loop with false, and rows already updated stay in the
                // shared table. Validate ignores this result.
                return false;
            }

            return true;
            
        }

        /// <summary>
        /// To select the time of falls of a sewerage sistem.
        /// </summary>
        private void SelectFallPipes()
        {
            // Clear current selection
            _revit.Application.ActiveUIDocument.Selection.Elements.Clear();

            // Get selection
            var pf = new OnlyPipeFiltrer();
            Autodesk.Revit.UI.Selection.Selection oPipeTubes = _revit.Application.ActiveUIDocument.Selection;
            // Only pipe-category elements can be picked, because of OnlyPipeFiltrer.
            IList<Reference> selectedRef = oPipeTubes.PickObjects(Autodesk.Revit.UI.Selection.ObjectType.Element, pf, "Selecione os tudos de queda do sistema");

            //Iterates selected references looking for pipe
            foreach (Reference reference in selectedRef)
            {
                ElementId elemID = reference.ElementId;

                // The start element is left out even if the user picks it, so it is never checked
                // against the stack table.
                if (elemID != _elementIDStart)
                {
                    // Ids are appended with no duplicate check; CalculateUHC only tests whether an
                    // id is present.
                    _fallPipesID.Add(elemID);
                }
            }
        }

        /// <summary>
        /// Walks outward from the start through non-pipe elements and stops at each pipe it
        /// reaches, so only those first pipes on each path are marked and pipes beyond them count
        /// as branches or stacks. Example: start, then a fitting, then two pipes; both pipes get -1
        /// and nothing past them is visited.
        /// </summary>
        private void MarkPipesOfCollector(IDSMEPConnectedObject objCurrentNode, IDSMEPConnectedObject objLastNode = null)
        {   
            // The  objects transmit the element id in current iteration 
            ElementId objID = objCurrentNode.GetElementID();

            // Stop the recursion in case of pipe
            if (objCurrentNode.IsPipe())
            {
                // The -1 is a marker, not a UHC. SumUhcConnectedObjects skips it because it adds
                // only positive values.
                _valuesUHC.Add(objID, -1.0);
                return;
            }
            
            //  Gets the elementsID conected in the MEP element.
            ArrayList arrListMepElementID = IDSMEPUtils.GetElementIdsConnectedMEP(_curDoc, objID);

            // MEP Conected elements processing.
            foreach (ElementId objElementID in arrListMepElementID)
            {
                // Only the node just left is skipped, and only ids in the system map are followed,
                // so the walk relies on the network having no loops.
                if (objElementID != ((objLastNode == null) ? (null) : (objLastNode.GetElementID())) && _system.ContainsKey(objElementID))
                {
                    MarkPipesOfCollector((IDSMEPConnectedObject)_system[objElementID], objCurrentNode);
                }
            }
        }

        /// <summary>
        /// Visits every element reachable from the start, without stopping at pipes, and records
        /// each level once. The resulting count picks the stack column in GetUHCQueda.
        /// </summary>
        private void SetLevelsId(IDSMEPConnectedObject objCurrentNode, IDSMEPConnectedObject objLastNode = null)
        {
            // The  objects transmit the element id in current iteration 
            ElementId objID = objCurrentNode.GetElementID();
            ElementId objLevelID = null;

            Element element = _curDoc.GetElement(objID);
            objLevelID = element.LevelId;
            // An IntegerValue of -1 is the invalid id of an element with no level, and such an id
            // is not counted. Example: elements on levels A, A and B give a count of 2.
            if (objLevelID != null && !_LevelsID.Contains(objLevelID) && objLevelID.IntegerValue != -1)
            {
                _LevelsID.Add(objLevelID);
            }
            
            //  Gets the elementsID conected in the MEP element.
            ArrayList arrListMepElementID = IDSMEPUtils.GetElementIdsConnectedMEP(_curDoc, objID);

            // MEP Conected elements processing.
            foreach (ElementId objElementID in arrListMepElementID)
            {
                if (objElementID != ((objLastNode == null) ? (null) : (objLastNode.GetElementID())) && _system.ContainsKey(objElementID))
                {
                    SetLevelsId((IDSMEPConnectedObject)_system[objElementID], objCurrentNode);
                }
            }
        }

        /// <summary>
        /// Reads the element's own UHC from its UHC parameter. Anything that is not a
        /// plumbing-fixture family instance with a valued UHC parameter gets an error message and
        /// -1.
        /// </summary>
        private double GetReferenceValue(IDSMEPValidation MEPValidation, Element objElement)
        {
            var equipmentInfamily = objElement as FamilyInstance;

            //The information is obtained within the Element as a parameter in Revit
            if (IDSMEPUtils.IsEquipment(objElement) && (equipmentInfamily != null) && objElement.ParametersMap.Contains(PARAMETER_UHC))
            {
                 //The parameter for UHC value which is required in all equipment files registered on Revit 
                 var paramUHC = objElement.ParametersMap[PARAMETER_UHC];

                 // If the equipment does not have the UHC parameter, the value is not considered, an error message is displayed
                 if (paramUHC.HasValue)
                 {
                     return paramUHC.AsDouble();
                 }
            }

            // Error message
            string strMessage = "Não foi possível carregar a Unidade Hunter de Contribuição para o equipamento tipo " + objElement.Name;
            MEPValidation.AddMessageValidation(new IDSMEPValidationResult(strMessage, ResultType.kMEPValidationResultError, objElement.Id));
            
            // CalculateUHC takes -1 as a failure, which stops the whole walk.
            return -1.0;
        }

        /// <summary>
        /// Adds the stored values of the given neighbours, skipping ids with no value and values
        /// not above zero, such as the -1 marker. The neighbour toward the start is not stored yet,
        /// so only the upstream side is counted. Example: neighbours holding 2, 3 and -1 give 5.
        /// </summary>
        private double SumUhcConnectedObjects(ElementId objID, ArrayList listIdsConnected)
        {
            double dValues = 0;

            foreach (ElementId elementID in listIdsConnected)
            {
                if (_valuesUHC.Contains(elementID))
                {
                    double dValue = ((double)_valuesUHC[elementID]);

                    if (dValue > 0)
                    {
                        dValues += dValue;
                    }
                }
            }

            return dValues;
        }

        /// <summary>
        /// Method that calculates UHC 
        /// </summary>
        /// <param name="objIndex"> Element Object </param>
        /// <param name="listIdsConnected"> The List of the Element Connected to a equipment</param>
        /// <returns>Returns error validation (whether there is an error or not)</returns>
        private bool CalculateUHC(IDSMEPValidation MEPValidation, IDSMEPConnectedObject objCurrentNode, ArrayList listIdsConnected)
        {
            ElementId objID = objCurrentNode.GetElementID();
            Element element = _curDoc.GetElement(objID);

            // An equipment's value is its own UHC plus the values of the neighbours already
            // calculated. Example: a parameter of 2 with neighbours holding 3 stores 5.
            if (objCurrentNode.IsEquipment())
            {
                double dSum = SumUhcConnectedObjects(objID, listIdsConnected);
                double dRefValue = GetReferenceValue(MEPValidation, element);

                // A missing UHC fails the node and nothing is stored for it.
                if (dRefValue < 0)
                {
                    return false;
                }

                dRefValue += dSum;
                _valuesUHC.Add(objID, dRefValue);
                return true;
            }
            else if (objCurrentNode.IsPipe() || objCurrentNode.IsFitting())
            {
                double dSum = SumUhcConnectedObjects(objID, listIdsConnected);

                bool bDontReplaceKey = false;
                // A -1 here means MarkPipesOfCollector marked this pipe as a collector. The marker
                // is removed first because Hashtable.Add throws on an existing key, and the flag
                // sends the pipe to the collector table.
                if (_valuesUHC.Contains(objID) && ((double)_valuesUHC[objID]) == -1)
                {
                    bDontReplaceKey = true;
                    _valuesUHC.Remove(objID);
                }
                _valuesUHC.Add(objID, dSum);

                // Only pipes are sized; fittings keep their sum and return true at the end.
                if (objCurrentNode.IsPipe())
                {
                    PELRIMEXLengthUnit unit = new PELRIMEXLengthUnit();
                    unit.Type = PELRIMEX.Core.Entities.ScaleUnitType.Millimeter;
                    // Converts the internal length to whole millimetres so the diameter can match the
                    // table keys exactly.
                    double dExpFactor = PELRIMEXRevitDocumentUtils.GetLengthExportFactor(unit);
                    // Example: a diameter that converts to 99.6 mm rounds to 100 and matches the
                    // 100 row, while 99.4 rounds to 99, matches no row and fails.
                    double dPipeSize = System.Math.Round(objCurrentNode.GetDiameter() * dExpFactor);

                    // The role is chosen in this order: a picked stack uses the stack table even
                    // if it also carries the collector marker, an unmarked pipe uses the branch
                    // table, and a marked pipe uses the collector table.
                    if (_fallPipesID.Contains(objID))
                    {
                        double dSizeRefValue = GetUHCQueda(dPipeSize);
                        // A lookup result of zero means the rounded diameter has no row, which
                        // fails the node and stops the walk. A limit that is exceeded only records
                        // an error, and the walk continues.
                        if (dSizeRefValue != 0)
                        {
                            // The limit itself passes; only a total above it is an error. Example:
                            // a 100 mm stack with at most three levels has a limit of 240, so a
                            // total of 241 records kFallError.
                            if ( ((double)_valuesUHC[objID]) > dSizeRefValue)
                            {
                                _errorStatusSewer.Add(objID, ErrorStatusValidationSewer.kFallError);
                            }
                            
                            return true;
                        }
                        else
                        {
                            // Error message
                            string strMessage = "Diâmetro " + dPipeSize.ToString() + "mm  não foi encontrado na tabela de dimensionamento de tubos de queda (tabela 6 da NBR 8160:1999).";
                            MEPValidation.AddMessageValidation(new IDSMEPValidationResult(strMessage, ResultType.kMEPValidationResultError, objID));
                            return false;
                        }
                    }
                    else if (!bDontReplaceKey)
                    {
                        double dSizeRefValue = GetUHCRamal(dPipeSize);
                        if (dSizeRefValue != 0)
                        {
                            // Example: a 50 mm branch has a limit of 6, so a total of 8 records
                            // kBranchError.
                            if (((double)_valuesUHC[objID]) > dSizeRefValue)
                            {
                                _errorStatusSewer.Add(objID, ErrorStatusValidationSewer.kBranchError);
                            }
                            
                            return true;
                        }
                        else
                        {
                            // Error message
                            string strMessage = "Diâmetro " + dPipeSize.ToString() + "mm  não foi encontrado na tabela de dimensionamento de ramais de esgoto (tabela 5 da NBR 8160:1999).";
                            MEPValidation.AddMessageValidation(new IDSMEPValidationResult(strMessage, ResultType.kMEPValidationResultError, objID));
                            return false;
                        }
                    }
                    else
                    {
                        // The limit depends on the slope chosen in the dialog. At 0.5 there are no
                        // rows for 100 or 150 mm, so such collectors fail with the not-found
                        // message.
                        double dSizeRefValue = GetUHCColetor(dPipeSize);
                        if (dSizeRefValue != 0)
                        {
                            if (((double)_valuesUHC[objID]) > dSizeRefValue)
                            {
                                _errorStatusSewer.Add(objID, ErrorStatusValidationSewer.kCollectorError);
                            }
                            
                            return true;
                        }
                        else
                        {
                            // Error message
                            string strMessage = "Diâmetro " + dPipeSize.ToString() + "mm  não foi encontrado na tabela de dimensionamento de subcoletores e coletor predial (tabela 7 da NBR 8160:1999).\nO coletor predial deve ter diâmetro nominal mínimo DN 100mm.";
                            MEPValidation.AddMessageValidation(new IDSMEPValidationResult(strMessage, ResultType.kMEPValidationResultError, objID));
                            return false;
                        }
                    }
                    
                }

            }
            else
            {
                // Other categories, such as accessories, pass their sum on without a check.
                double dSum = SumUhcConnectedObjects(objID, listIdsConnected);
                _valuesUHC.Add(objID, dSum);
            }

            return true;
        }

        /// <summary>
        /// Post-order walk: each upstream neighbour is calculated before the current node, so the
        /// node's sum includes their totals. The first child that fails ends the walk at once, and
        /// later siblings and all ancestors are not calculated.
        /// </summary>
        private bool ValidateNode(IDSMEPValidation MEPValidation, IDSMEPConnectedObject objCurrentNode, IDSMEPConnectedObject objLastNode = null)
        {
            // The  objects transmit the element id in current iteration 
            ElementId objID = objCurrentNode.GetElementID();

            //  Gets the elementsID conected in the MEP element.
            ArrayList arrListMepElementID = IDSMEPUtils.GetElementIdsConnectedMEP(_curDoc, objID);

            // MEP Conected elements processing.
            foreach (ElementId objElementID in arrListMepElementID)
            {
                // Same traversal rule as in MarkPipesOfCollector: only the node just left is
                // skipped.
                if (objElementID != ((objLastNode == null) ? (null) : (objLastNode.GetElementID())) && _system.ContainsKey(objElementID))
                {
                    if( !ValidateNode(MEPValidation, (IDSMEPConnectedObject)_system[objElementID], objCurrentNode) )
                    {
                        return false;
                    }
                }
            }
            // The full neighbour list is passed, including the node toward the start, whose value
            // is not stored yet and so adds nothing.
            return CalculateUHC(MEPValidation, objCurrentNode, arrListMepElementID);
        }

        /// <summary>
        /// Always adds three messages, one each for branches, stacks and collectors, as either
        /// error with the failing ids or success.
        /// </summary>
        private void ResultOfValidation(IDSMEPValidation MEPValidation)
        {
            bool bBranchError = false;
            bool bCollectorError = false;
            bool bFallError = false;

            //Troubleshooting messages to return to the interface validation
            ArrayList lstErrorList = new ArrayList();
            ArrayList lstColletorErrorList = new ArrayList();
            ArrayList lstFallErrorList = new ArrayList();

            // Each error id goes into exactly one list, chosen by its status. The lists travel
            // with the error messages so the failing elements can be identified.
            foreach (DictionaryEntry entry in _errorStatusSewer)
            {
                if ((ErrorStatusValidationSewer)entry.Value == ErrorStatusValidationSewer.kBranchError)
                {
                    bBranchError = true;
                    lstErrorList.Add(entry.Key);
                }
                else if ((ErrorStatusValidationSewer)entry.Value == ErrorStatusValidationSewer.kCollectorError)
                {
                    bCollectorError = true;
                    lstColletorErrorList.Add(entry.Key);
                }
                else if ((ErrorStatusValidationSewer)entry.Value == ErrorStatusValidationSewer.kFallError)
                {
                    bFallError = true;
                    lstFallErrorList.Add(entry.Key);
                }
            }


            // The messages are added in the order branch, stack, collector. Each one is either an
            // error carrying its id list or a success without ids.
            if (bBranchError)
            {
                string strMessageBranch = "Os tubos dos ramais de esgoto foram dimensionados através do número máximo de unidades de Hunter de contribuição, tabela 5 da NBR 8160:1999.\n";
                strMessageBranch = strMessageBranch + "O projeto do ramal de esgoto NÃO está de acordo com o critério do número máximo de unidades de Hunter de contribuição, o diâmetro da tubulação deverá ser alterado.";
                MEPValidation.AddMessageValidation(new IDSMEPValidationResult(strMessageBranch, ResultType.kMEPValidationResultError, lstErrorList));

            }
            else
            {
                string strMessageBranch = "Os tubos dos ramais de esgoto foram dimensionados através do número máximo de unidades de Hunter de contribuição, tabela 5 da NBR 8160:1999.\n";
                strMessageBranch = strMessageBranch + "O projeto do ramal de esgoto está de acordo com o critério do número máximo de unidades de Hunter de contribuição.";
                MEPValidation.AddMessageValidation(new IDSMEPValidationResult(strMessageBranch, ResultType.kMEPValidationResultSuccess));
            }

            if (bFallError)
            {
                string strMessageFall = "Os tubos de queda foram dimensionados pela somatória das UHC, conforme valores indicados na tabela 6 da NBR 8160:1999.\n";
                strMessageFall = strMessageFall + "O projeto NÃO está de acordo com o critério da somatória das UHC, o diâmetro da tubulação deverá ser alterado.";
                MEPValidation.AddMessageValidation(new IDSMEPValidationResult(strMessageFall, ResultType.kMEPValidationResultError, lstFallErrorList));
            }
            else
            {
                string strMessageFall = "Os tubos de queda foram dimensionados pela somatória das UHC, conforme valores indicados na tabela 6 da NBR 8160:1999.\n";
                strMessageFall = strMessageFall + "O projeto está de acordo com o critério da somatória das UHC.";
                MEPValidation.AddMessageValidation(new IDSMEPValidationResult(strMessageFall, ResultType.kMEPValidationResultSuccess));
            }


            if (bCollectorError)
            {
                string strCommandCollector = "O coletor predial e os subcoletores foram dimensionados pela somatória das UHC conforme os valores da tabela 7 da NBR 8160:1999.\n";
                strCommandCollector = strCommandCollector + "O coletor predial deve ter diâmetro nominal mínimo DN 100mm.\n";
                strCommandCollector = strCommandCollector + "O projeto do coletor predial NÃO está de acordo com o critério da somatória das UHC, o diâmetro da tubulação deverá ser alterado.";
                MEPValidation.AddMessageValidation(new IDSMEPValidationResult(strCommandCollector, ResultType.kMEPValidationResultError, lstColletorErrorList));
            }
            else
            {
                string strCommandCollector = "O coletor predial e os subcoletores foram dimensionados pela somatória das UHC conforme os valores da tabela 7 da NBR 8160:1999.\n";
                strCommandCollector = strCommandCollector + "O coletor predial deve ter diâmetro nominal mínimo DN 100mm.\n";
                strCommandCollector = strCommandCollector + "O projeto do coletor predial está de acordo com o critério da somatória das UHC.";
                MEPValidation.AddMessageValidation(new IDSMEPValidationResult(strCommandCollector, ResultType.kMEPValidationResultSuccess));
            }

        }

        /// <summary>
        /// decide the max amount of UHC to branch pipes
        /// </summary>
        /// <param name="dDiameter"></param>
        /// <returns></returns>
        private double GetUHCRamal(double dDiameter)
        {
            // Matches the rounded millimetres exactly. Any other diameter, such as 60 or 150,
            // returns 0, which CalculateUHC reports as missing from table 5.
            if (dDiameter == 40)
            {
                return 3;
            }
            else if (dDiameter == 50)
            {
                return 6;
            }
            else if (dDiameter == 75)
            {
                return 20;
            }
            else if (dDiameter == 100)
            {
                return 160;
            }

            return 0;
        }

        /// <summary>
        /// decide the max amount of UHC to collector pipes
        /// </summary>
        /// <param name="dDiameter"></param>
        /// <returns></returns>
        private double GetUHCColetor(double dDiameter)
        {
            // Exact comparison works here because the slope always holds one of the literal values
            // returned by the dialog.
            if (_dDeclivityColletorPipe == 0.5) //0.5% 
            {
                if (dDiameter == 200)
                {
                    return 1400;
                }
                else if (dDiameter == 250)
                {
                    return 2500;
                }
                else if (dDiameter == 300)
                {
                    return 3900;
                }
                else if (dDiameter == 400)
                {
                    return 7000;
                }

            }
            else if (_dDeclivityColletorPipe == 1)//1%
            {
                if (dDiameter == 100)
                {
                    return 180;
                }
                else if (dDiameter == 150)
                {
                    return 700;
                }
                else if (dDiameter == 200)
                {
                    return 1600;
                }
                else if (dDiameter == 250)
                {
                    return 2900;
                }
                else if (dDiameter == 300)
                {
                    return 4600;
                }
                else if (dDiameter == 400)
                {
                    return 8300;
                }

            }
            else if (_dDeclivityColletorPipe == 2) //2%
            {
                if (dDiameter == 100)
                {
                    return 216;
                }
                else if (dDiameter == 150)
                {
                    return 840;
                }
                else if (dDiameter == 200)
                {
                    return 1920;
                }
                else if (dDiameter == 250)
                {
                    return 3500;
                }
                else if (dDiameter == 300)
                {
                    return 5600;
                }
                else if (dDiameter == 400)
                {
                    return 10000;
                }
            }
            else if (_dDeclivityColletorPipe == 4) //4%
            {
                if (dDiameter == 100)
                {
                    return 250;
                }
                else if (dDiameter == 150)
                {
                    return 1000;
                }
                else if (dDiameter == 200)
                {
                    return 2300;
                }
                else if (dDiameter == 250)
                {
                    return 4200;
                }
                else if (dDiameter == 300)
                {
                    return 6700;
                }
                else if (dDiameter == 400)
                {
                    return 12000;
                }
            }

            return 0;
        }

        /// <summary>
        /// decide the max amount of UHC to fall pipes
        /// </summary>
        /// <param name="dDiameter"></param>
        /// <returns></returns>
        private double GetUHCQueda(double dDiameter)
        {
            //Verifica quantidade de pavmentos
            if (_LevelsID.Count <= 3)
            {
                // Three or fewer levels use the first column, and four or more use the second.
                // Example: 75 mm allows 30 with two levels and 70 with five. When no levels were
                // found the count is zero, so the first column applies.
                if (dDiameter == 40)
                {
                    return 4;
                }
                else if (dDiameter == 50)
                {
                    return 10;
                }
                else if (dDiameter == 75)
                {
                    return 30;
                }
                else if (dDiameter == 100)
                {
                    return 240;
                }
                else if (dDiameter == 150)
                {
                    return 960;
                }
                else if (dDiameter == 200)
                {
                    return 2200;
                }
                else if (dDiameter == 250)
                {
                    return 3800;
                }
                else if (dDiameter == 300)
                {
                    return 6000;
                }
            }
            else
            {
                if (dDiameter == 40)
                {
                    return 8;
                }
                else if (dDiameter == 50)
                {
                    return 24;
                }
                else if (dDiameter == 75)
                {
                    return 70;
                }
                else if (dDiameter == 100)
                {
                    return 500;
                }
                else if (dDiameter == 150)
                {
                    return 1900;
                }
                else if (dDiameter == 200)
                {
                    return 3600;
                }
                else if (dDiameter == 250)
                {
                    return 5600;
                }
                else if (dDiameter == 300)
                {
                    return 8400;
                }
            }
            // Returns 0 for any diameter not listed, such as 125 or 350.
            return 0;
        }

        /// <summary>
        /// Asks the user for the declivity of the collector pipe
        /// </summary>
        /// <returns></returns>
        private double ShowTaskDialogDeclivity()
        {
            TaskDialog mainDialog = new TaskDialog("Verificação de esgoto - UHC");
            mainDialog.MainIcon = TaskDialogIcon.TaskDialogIconWarning;
            mainDialog.Title = "Verificação de esgoto: UHC";
            mainDialog.TitleAutoPrefix = true;
            // With cancellation allowed, pressing Esc or closing the dialog returns Cancel, the
            // same result as the Cancel button.
            mainDialog.AllowCancellation = true;
            mainDialog.MainInstruction = "Qual a declividade do tubo coletor?";
            mainDialog.MainContent = "Coletor predial e os subcoletores serão avaliados segundo a tabela 7 da NBR 8160:1999.";
            // The link labels show the slope values that the branches below return.
            mainDialog.AddCommandLink(TaskDialogCommandLinkId.CommandLink1, "0.5");
            mainDialog.AddCommandLink(TaskDialogCommandLinkId.CommandLink2, "1");
            mainDialog.AddCommandLink(TaskDialogCommandLinkId.CommandLink3, "2");
            mainDialog.AddCommandLink(TaskDialogCommandLinkId.CommandLink4, "4");
            mainDialog.CommonButtons = TaskDialogCommonButtons.Cancel;
            mainDialog.DefaultButton = TaskDialogResult.Cancel;
            TaskDialogResult result = mainDialog.Show();

            if (result == TaskDialogResult.CommandLink1)
            {
                return 0.5;
            }
            else if (result == TaskDialogResult.CommandLink2)
            {
                return 1;
            }
            else if (result == TaskDialogResult.CommandLink3)
            {
                return 2;
            }
            else if (result == TaskDialogResult.CommandLink4)
            {
                return 4;
            }

            // Cancel, and any other result, give -1, which Validate treats as an abort.
            return -1;
        }

    }
}
