/*
 * Builds the network reachable from one start element as a map from ElementId to
 * IDSMEPConnectedObject, then hands it to the validator for the requested system type.
 * CreateSystemFromObject must run first: it clears the map, records the start's PipeSystemType,
 * and checks that the start's piping system type name equals the name expected for the requested
 * socket type. It then walks neighbours depth-first, stopping on a loop or an unexpected category.
 * ValidateSystem rejects an empty map, or a network with a free connector found by a second walk
 * over the model, before calling the sewer, cold-water or hot-water validator.
 * HasOpenConnectionSlot compares free fitting connectors against the pipe system type recorded at
 * the start of the build.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI;
using PELRIMEX.PlugIn.Revit.MEP.Calculation.Validators.Base;
using PELRIMEX.PlugIn.Revit.MEP.Calculation.Validators.Validation;
using PELRIMEX.PlugIn.Revit.MEP.Calculation.Validators.Validation.Types;
using PELRIMEX.PlugIn.Revit.MEP.Generic;
using PELRIMEX.PlugIn.Revit.MEP.Utils;
using System.Collections;

namespace PELRIMEX.PlugIn.Revit.MEP.Calculation.Standards
{
    class IDSMEPConnectedObjectSystem
    {
        /// <summary>
        /// Parameter name read by the static getSystemType overload. The three names below are
        /// compared with the piping system type name of the start element.
        /// </summary>
        private const string PARAMETER_SYSTEM_TYPE = "System Type";
        private const string SYSTEM_TYPE_SEWER = "Sanitary";
        private const string SYSTEM_TYPE_COLD_WATER = "Domestic Cold Water";
        private const string SYSTEM_TYPE_HOT_WATER = "Domestic Hot Water";
        /// <summary>
        /// Node map keyed by ElementId. Only AppendChildrenOfNodeToSystem fills it, and it is
        /// passed whole to the validator.
        /// </summary>
        Hashtable _system;
        Autodesk.Revit.DB.Document _curDoc;
        ElementId _elementIDStart;
        /// <summary>
        /// Name of the start element's piping system type, read once in the constructor; null when
        /// the element has no such value.
        /// </summary>
        string _systemType;
        SocketSystemType _socketSystemType;

        ExternalCommandData _revit;

        /// <summary>
        /// Stays UndefinedSystemType until CreateSystemFromObject calls DefinePipeSystemType.
        /// </summary>
        PipeSystemType _pipeSystemType;

        #region Getters / Setters

        /// <summary>
        /// Returns the live map, not a copy, so a later CreateSystemFromObject call clears what the
        /// caller holds.
        /// </summary>
        public Hashtable GetSystemMEPConnectedObject()
        {
            return _system;
        }
        #endregion

        public IDSMEPConnectedObjectSystem(ExternalCommandData revit, ElementId objElementId, SocketSystemType nSocketSystemType)
        {
            _revit = revit;
            _curDoc = _revit.Application.ActiveUIDocument.Document;
            _system = new Hashtable();
            _elementIDStart = objElementId;
            _systemType = getSystemType(objElementId);
            _socketSystemType = nSocketSystemType;
            _pipeSystemType = PipeSystemType.UndefinedSystemType;
        }


        #region Cria sistema, percorrendo os elementos conectados mep recursivamente até chegar a um fim.
        public bool CreateSystemFromObject(IDSMEPValidation MEPValidation)
        {
            // Clearing lets a repeated call start empty; without it every node from the previous
            // walk would be reported as a cycle.
            this._system.Clear();

            DefinePipeSystemType(this._elementIDStart);

            // A start element without neighbours is rejected before the system type check.
            ArrayList arrIdsConnected = IDSMEPUtils.GetElementIdsConnectedMEP(this._curDoc, this._elementIDStart);
            if (arrIdsConnected.Count == 0)
            {
                MEPValidation.AddMessageValidation(new IDSMEPValidationResult("O elemento selecionado não possui conexões.", ResultType.kMEPValidationResultError, this._elementIDStart));
                return false;
            }

            bool bValidSystem = false;
            // Exact string match: the start's system type name must equal the one constant for the
            // requested kind. Any socket type not listed here leaves bValidSystem false.
            switch (_socketSystemType)
            {
                case SocketSystemType.kSocketSystemSewer:
                    if (this._systemType == IDSMEPConnectedObjectSystem.SYSTEM_TYPE_SEWER)
                    {
                        bValidSystem = true;
                    }
                    break;
                case SocketSystemType.kSocketSystemColdWater:
                    if (this._systemType == IDSMEPConnectedObjectSystem.SYSTEM_TYPE_COLD_WATER)
                    {
                        bValidSystem = true;
                    }
                    break;
                case SocketSystemType.kSocketSystemHotWater:
                    if (this._systemType == IDSMEPConnectedObjectSystem.SYSTEM_TYPE_HOT_WATER)
                    {
                        bValidSystem = true;
                    }
                    break;
            }

            if (!bValidSystem)
            {
                MEPValidation.AddMessageValidation(new IDSMEPValidationResult("O elemento selecionado não está conectado a um tipo de sistema que possue validações.", ResultType.kMEPValidationResultError, this._elementIDStart));
                return false;
            }

            return this.AppendChildrenOfNodeToSystem(this._elementIDStart, MEPValidation);
        }

        private bool AppendChildrenOfNodeToSystem(ElementId objElementId, IDSMEPValidation MEPValidation, ElementId oldElementId = null)
        {
            // The parent is skipped when recursing, so meeting an id that is already in the map
            // means the walk has closed a loop, and the whole build fails.
            if (this.IsNodeOnSystem(objElementId))
            {
                MEPValidation.AddMessageValidation(new IDSMEPValidationResult("Sistema em ciclo!", ResultType.kMEPValidationResultError));
                return false;
            }

            Autodesk.Revit.DB.Element element = _curDoc.GetElement(objElementId);
            if (!IDSMEPUtils.AllowOnlyElementsMEP(element))
            {
                MEPValidation.AddMessageValidation(new IDSMEPValidationResult("Erro do sistema: Uma entidade possui uma categoria inesperada.", ResultType.kMEPValidationResultError, objElementId));
                return false;
            }

            System.Collections.ArrayList arrIdsConnected = IDSMEPUtils.GetElementIdsConnectedMEP(this._curDoc, objElementId);
            // The node is added before the system type check below, so an element with a different
            // system type stays in the map and only produces a warning.
            IDSMEPConnectedObject pNode = new IDSMEPConnectedObject(this._curDoc, objElementId, arrIdsConnected);
            _system.Add(objElementId, pNode);

            // The start element has no parent and is not compared. _systemType is non-null here,
            // because the walk only begins after it matched one of the three names.
            if (oldElementId != null && !this.IsSameSystemType(objElementId))
            {
                MEPValidation.AddMessageValidation(new IDSMEPValidationResult("Elementos foram conectados usando sockets de sistemas diferentes.\nExemplo: tubo de esgoto conectado na entrada de água fria.", ResultType.kMEPValidationResultWarning, objElementId));
            }

            foreach (ElementId nElementId in arrIdsConnected)
            {
                // Skipping the element just come from keeps the walk from stepping straight back
                // along the connection it followed.
                if (nElementId != oldElementId)
                {
                    // The first failure anywhere below stops the whole walk, and the nodes already
                    // added remain in the map.
                    if (!this.AppendChildrenOfNodeToSystem(nElementId, MEPValidation, objElementId))
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Takes the PipeSystemType of whichever connector the set yields first, then returns. An
        /// element with no connectors, or one that is neither a family instance nor an MEPCurve,
        /// leaves the type undefined.
        /// </summary>
        private void DefinePipeSystemType(ElementId objElementId)
        {
            Autodesk.Revit.DB.Element element = this._curDoc.GetElement(objElementId);
            if (element is Autodesk.Revit.DB.FamilyInstance)
            {
                FamilyInstance inst = (element as FamilyInstance);
                MEPModel objMEPModel = inst.MEPModel;
                ConnectorSet pConnectorSet = objMEPModel.ConnectorManager.Connectors;
                foreach (Connector pConnector in pConnectorSet)
                {
                    this._pipeSystemType = pConnector.PipeSystemType;
                    return;
                }
            }
            else
            {
                MEPCurve cur = (element as MEPCurve);
                if (cur != null)
                {
                    ConnectorSet pConnectorSet = cur.ConnectorManager.Connectors;
                    foreach (Connector pConnector in pConnectorSet)
                    {
                        this._pipeSystemType = pConnector.PipeSystemType;
                        return;
                    }
                }
            }
        }

        private bool IsNodeOnSystem(ElementId objElementId)
        {
            if (this._system.ContainsKey(objElementId))
            {
                return true;
            }
            return false;
        }
        #endregion

        /// <summary>
        /// Follows the RBS_SYSTEM_TYPE_PARAM element id to its PipingSystemType and returns that
        /// type's name. It returns null when the parameter has no value or the id does not lead to
        /// a piping system type.
        /// </summary>
        private string getSystemType(ElementId objElementId)
        {
            Autodesk.Revit.DB.Element element = this._curDoc.GetElement(objElementId);
            Autodesk.Revit.DB.Parameter param = element.get_Parameter(BuiltInParameter.RBS_SYSTEM_TYPE_PARAM);

            if (param.HasValue)
            {
                ElementId objElementIdParam = param.AsElementId();
                if (objElementIdParam != null)
                {
                    Autodesk.Revit.DB.Element elementParam = this._curDoc.GetElement(objElementIdParam);
                    if (elementParam != null)
                    {
                        PipingSystemType objPipingSystemType = elementParam as PipingSystemType;
                        if (objPipingSystemType != null)
                        {
                            return objPipingSystemType.Name;
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Looks up the parameter by its name in the parameter map and returns its display string,
        /// not a system type element's name. It returns null when the parameter is absent or has no
        /// value.
        /// </summary>
        public static string getSystemType(Autodesk.Revit.DB.Element objElement)
        {
            if (objElement.ParametersMap.Contains(IDSMEPConnectedObjectSystem.PARAMETER_SYSTEM_TYPE))
            {
                Autodesk.Revit.DB.Parameter param = objElement.ParametersMap[IDSMEPConnectedObjectSystem.PARAMETER_SYSTEM_TYPE];
                if (param.HasValue)
                {
                    return param.AsValueString();
                }
            }

            return null;
        }

        /// <summary>
        /// Substring match: an element passes when its system type name contains the start's name,
        /// so a longer name that embeds it also counts as the same. A null name counts as
        /// different.
        /// </summary>
        private bool IsSameSystemType(ElementId objElementId)
        {
            string systemType = this.getSystemType(objElementId);
            if (systemType != null && systemType.Contains(this._systemType))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Second depth-first walk over the model, not the cached map, returning the first element
        /// with an open end. Elements already visited are skipped, so a loop in the network is cut
        /// where it closes.
        /// </summary>
        private ElementId IsOpenSystem(ElementId objElementId, ElementId oldElementId = null, ArrayList arrVisited = null)
        {
            // The top-level call creates the visited list, and the same list is passed down, so
            // every branch sees all elements met so far.
            if (arrVisited == null)
            {
                arrVisited = new ArrayList();
            }
            arrVisited.Add(objElementId);

            // Only the start element may keep one free connector, as the network's entry or exit;
            // every other element is checked with none allowed.
            if (oldElementId == null)
            {
                if (this.HasOpenConnectionSlot(objElementId, true))
                {
                    return objElementId;
                }
            }
            else
            {
                if (this.HasOpenConnectionSlot(objElementId))
                {
                    return objElementId;
                }
            }

            // Neighbours are read from the model again, not from _system, so this walk does not
            // depend on how far CreateSystemFromObject got.
            System.Collections.ArrayList arrIdsConnected = IDSMEPUtils.GetElementIdsConnectedMEP(this._curDoc, objElementId);
            foreach (ElementId nElementId in arrIdsConnected)
            {
                // The first open element found on any branch is returned at once, without visiting
                // the rest.
                if (nElementId != oldElementId && !arrVisited.Contains(nElementId))
                {
                    ElementId openElementId = this.IsOpenSystem(nElementId, objElementId, arrVisited);
                    if (openElementId != null)
                    {
                        return openElementId;
                    }
                }
            }

            return null;
        }


        public void ValidateSystem(IDSMEPValidation MEPValidation)
        {
            IDSMEPValidator pMEPValidator;
            // Chooses the validator from the socket type. An unlisted type reports an error and
            // returns before anything else is checked.
            switch (this._socketSystemType)
            {
                case SocketSystemType.kSocketSystemSewer:
                    pMEPValidator = new IDSMEPSewerValidation();
                    break;
                case SocketSystemType.kSocketSystemColdWater:
                    pMEPValidator = new IDSMEPColdWaterValidation();
                    break;
                case SocketSystemType.kSocketSystemHotWater:
                    pMEPValidator = new IDSMEPHotWaterValidation();
                    break;
                default:
                    MEPValidation.AddMessageValidation(new IDSMEPValidationResult("Nenhuma validação definida.", ResultType.kMEPValidationResultError));
                    return;
            }


            // An empty map means CreateSystemFromObject was not called or added no node.
            if (this._system.Count <= 0)
            {
                MEPValidation.AddMessageValidation(new IDSMEPValidationResult("O Sistema está vazio ou inválido.", ResultType.kMEPValidationResultError));
                return;
            }
            // An open network stops validation, and the error points at the first open element
            // found.
            ElementId objElementId = this.IsOpenSystem(this._elementIDStart);
            if (objElementId != null)
            {
                MEPValidation.AddMessageValidation(new IDSMEPValidationResult("O Sistema está aberto.", ResultType.kMEPValidationResultError, objElementId));
                return;
            }

            pMEPValidator.Validate(this._revit, MEPValidation, this._system, this._elementIDStart);
        }

        /// <summary>
        /// Decides whether an element has more or fewer free connectors than allowed:
        /// nMaxConnectors is 1 for the start element and 0 otherwise.
        /// </summary>
        private bool HasOpenConnectionSlot(ElementId objElementId, bool bIsElementPrimaty = false)
        {
            int nMaxConnectors = 0;
            if (bIsElementPrimaty)
            {
                nMaxConnectors = 1;
            }

            Autodesk.Revit.DB.Element element = this._curDoc.GetElement(objElementId);
            if (element is Autodesk.Revit.DB.FamilyInstance)
            {
                FamilyInstance inst = (element as FamilyInstance);
                MEPModel objMEPModel = inst.MEPModel;

                int iConnected = 0;
                foreach (Connector pConnector in objMEPModel.ConnectorManager.Connectors)
                {
                    // iConnected counts connectors that are not connected.
                    if (!pConnector.IsConnected)
                    {
                        iConnected++;
                    }
                }
                // Exactly the allowed number of free connectors means closed. A start pipe with
                // one free end gives 1 == 1 and returns false, while one with both ends free gives
                // 2 and goes on.
                if (iConnected == nMaxConnectors)
                {
                    return false;
                }

                // With any other count, a fitting or piece of equipment is open only if one of its
                // unused connectors is a piping connector of the start's PipeSystemType. Free
                // connectors of other systems do not make it open.
                ConnectorSet pConnectorSet = objMEPModel.ConnectorManager.UnusedConnectors;
                foreach (Connector pConnector in pConnectorSet)
                {
                    if (pConnector.Domain == Domain.DomainPiping && this._pipeSystemType == pConnector.PipeSystemType)
                    {
                        return true;
                    }
                }

                return false;
            }
            else if (element is Autodesk.Revit.DB.MEPCurve)
            {
                MEPCurve cur = (element as MEPCurve);
                int iConnected = 0;
                foreach (Connector pConnector in cur.ConnectorManager.Connectors)
                {
                    if (!pConnector.IsConnected)
                    {
                        iConnected++;
                    }
                }
                // Pipes have no such filter: any count other than the allowed one makes them open.
                if (iConnected == nMaxConnectors)
                {
                    return false;
                }
            }

            // Also reached for elements that are neither family instances nor MEPCurves, which are
            // therefore reported as open.
            return true;
        }
    }
}
