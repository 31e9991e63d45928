/*
 * Checks water pressure along a connected pipe network in the active Revit document. Validate
 * first asks the user for the upstream head, the elevation axis and whether equipment is used at
 * the same time. It then walks the network depth-first from a start element, numbering segments,
 * adding up height differences, and summing flow weights or flows from the equipment back toward
 * the start. Each segment is stored as the list of nodes visited since the previous segment
 * closed. ValidateSegment then computes velocity, head loss and available pressure for each
 * segment, hands that pressure on to segments that branch from it, and posts the results to the
 * IDSMEPValidation passed in.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PELRIMEX.PlugIn.Revit.Controllers;
using PELRIMEX.PlugIn.Revit.MEP.Calculation.Standards;
using PELRIMEX.PlugIn.Revit.MEP.Calculation.Validators.Base;
using PELRIMEX.PlugIn.Revit.UI;
using System.Windows;


namespace PELRIMEX.PlugIn.Revit.MEP.Calculation.Validators.Validation.Types
{
    /// <summary>
    /// Keeps the user's answers, the walk's visited list and its running elevation in fields, so
    /// the steps of Validate share state through the instance rather than through parameters.
    /// </summary>
    public class IDSMEPPressureValidation : IDSMEPValidator
    {
        #region Constant definitions
        // Constantes
        public const Double MAX_SPEED = 3;  // ms
        public const Double PI = 3.141592653589793;

        // Valores calculados
        public const string MEP_CALC_SEGMENT = "Segment";
        /// <summary>
        /// These keys name the entries of the per-segment result dictionary that ValidateSegment
        /// fills and ValidatePressure posts with each message; each key is added once per segment,
        /// so adding one twice would make Dictionary.Add throw.
        /// </summary>
        public const string MEP_CALC_SUM_WEIGHT = "Sum_Weight";
        public const string MEP_CALC_FLOW = "Flow";
        public const string MEP_CALC_NOMINAL_DIAMENTER = "Nominal_Diamenter";
        public const string MEP_CALC_INTERNAL_DIAMENTER = "Internal_Diamenter";
        public const string MEP_CALC_SPEED = "Speed";
        public const string MEP_CALC_J = "J";
        public const string MEP_CALC_DIFF_HEIGHT = "Diff_Height";
        public const string MEP_CALC_TOTAL_PRESSURE = "Total_Pressure";
        public const string MEP_CALC_REAL_LENGTH = "Real_Length";
        public const string MEP_CALC_EQUIVALENT_LENGTH = "Equivalent_Length";
        public const string MEP_CALC_HEAD_LOSS_PIPING = "Head_Loss_Piping";
        public const string MEP_CALC_HEAD_LOSS_OTHRES = "Head_Loss_Others";
        public const string MEP_CALC_HEAD_LOSS_TOTAL = "Head_Loss_Total";
        public const string MEP_CALC_AVAILABLE_PRESSURE = "Available_Pressure";
        public const string MEP_CALC_REQUIRED_PRESSURE = "Required_Pressure";
        
        #endregion

        #region Private variables
        /// <summary>
        /// Receives every warning, error and per-segment result; it is set at the start of Validate
        /// and used by all later steps.
        /// </summary>
        private IDSMEPValidation _MEPValidation;
        /// <summary>
        /// Maps each ElementId to its IDSMEPConnectedObject. Lookups check ContainsKey first, so
        /// ids outside the system are skipped rather than failing.
        /// </summary>
        private Hashtable _system;
        private Hashtable _errorStatus;
        private Document _curDoc;
        private ElementId _elementIDStart;
        private ExternalCommandData _revit;
        private ArrayList _LevelsID;
        /// <summary>
        /// Ids of every node entered during the walk; it is the visited set that stops the
        /// recursion from entering a node a second time.
        /// </summary>
        private IList<ElementId> _lstSegmentObjectIds;
        /// <summary>
        /// Nodes visited since the last segment closed; a closing node copies this list into the
        /// segment dictionary and then clears it.
        /// </summary>
        private IList<IDSMEPConnectedObject> _lstSegmentObjects;
        /// <summary>
        /// Upstream head typed by the user, in metres of water column; only the first enumerated
        /// segment starts from it.
        /// </summary>
        private Double _dHydraulicHead;
        /// <summary>
        /// Axis, chosen by the user, along which GetElevation reads heights.
        /// </summary>
        private ElevationAxis _kElevationAxis;
        /// <summary>
        /// Running height in metres, summed over the nodes visited since the last segment closed;
        /// because it is a field, it carries across recursive calls and sibling branches.
        /// </summary>
        private Double _dCurrentElevation;
        /// <summary>
        /// True when the user answers that equipment is used simultaneously; flows are then summed
        /// from the design-flow parameter instead of taken from the square root of the summed
        /// weights.
        /// </summary>
        private bool _bEquipmentWithUseSimultaneous; 
        #endregion

        #region Constructor
        public IDSMEPPressureValidation()
        {
            _errorStatus = new Hashtable();
            _LevelsID = new ArrayList();
            _lstSegmentObjectIds = new List<ElementId>();
            _lstSegmentObjects = new List<IDSMEPConnectedObject>();
            _dHydraulicHead = 0;
            _kElevationAxis = ElevationAxis.kNoneAxis;
            _bEquipmentWithUseSimultaneous = false;
            _dCurrentElevation = 0;
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Order matters: the prompts set the axis and the simultaneity flag that the walk reads,
        /// and the walk fills the segment dictionary and node fields that ValidateSegment reads.
        /// Each failing step adds one message and stops.
        /// </summary>
        public override void Validate(ExternalCommandData revit, IDSMEPValidation MEPValidation, Hashtable system, ElementId elementIDStart)
        {
            _MEPValidation = MEPValidation;

            _revit = revit;
            // All GetElement lookups and all "Trecho" parameter writes go to this active document.
            _curDoc = _revit.Application.ActiveUIDocument.Document;
            _system = system;
            _elementIDStart = elementIDStart;
            // Clearing the visited list lets a later call walk the network again.
            _lstSegmentObjectIds.Clear();

            if (!GetPressureExtraInput(MEPValidation))
            {
                MEPValidation.AddMessageValidation(new IDSMEPValidationResult("Validação foi abortada pelo usuário.", ResultType.kMEPValidationResultWarning));
                return;
            }

            int iSegment = 1;
            IDSMEPConnectedObject objCurrentNode = null;

            // A missing key would give a null node from the Hashtable and fail on the next call,
            // so it is rejected here.
            if (!_system.ContainsKey(_elementIDStart))
            {
                MEPValidation.AddMessageValidation(new IDSMEPValidationResult("Item inicial do sitema inválido", ResultType.kMEPValidationResultError));
                return;
            }

            objCurrentNode = (IDSMEPConnectedObject)_system[_elementIDStart];
            // Only fittings and equipment get segment 1 here; the counter stays at 1, so the first
            // segment closed by the walk is numbered 2.
            if (objCurrentNode.IsFitting() || objCurrentNode.IsEquipment())
            {
                objCurrentNode.Segment = iSegment;
            }

            Dictionary<int, IList<IDSMEPConnectedObject>> dictSegments = new Dictionary<int, IList<IDSMEPConnectedObject>>();
            // The walk starts with no parent, so the start node's own elevation is added whole to
            // the running height.
            if (!DefineFlowBySegment( ref iSegment,ref dictSegments, objCurrentNode, 0, null))
            {
                MEPValidation.AddMessageValidation(new IDSMEPValidationResult("Erro ao definir trechos do sistema", ResultType.kMEPValidationResultError));
                return;
            }

            if (!ValidateSegment(ref dictSegments))
            {
                MEPValidation.AddMessageValidation(new IDSMEPValidationResult("O Sistema está vazio ou inválido.", ResultType.kMEPValidationResultError));
            }
        }
        #endregion Public methods

        #region Private methods
        /// <summary>
        /// Returns the axis picked by command link; Cancel or closing the dialog gives kNoneAxis,
        /// which GetPressureExtraInput treats as an abort.
        /// </summary>
        private ElevationAxis ShowTaskDialogElevation()
        {
            TaskDialog mainDialog = new TaskDialog("Elevação do Sistema");
            mainDialog.MainIcon = TaskDialogIcon.TaskDialogIconWarning;
            mainDialog.TitleAutoPrefix = true;
            mainDialog.AllowCancellation = true;
            mainDialog.MainInstruction = "Selecione o eixo correspondente à elevaçao do sistema.";
            mainDialog.AddCommandLink(TaskDialogCommandLinkId.CommandLink1, "X");
            mainDialog.AddCommandLink(TaskDialogCommandLinkId.CommandLink2, "Y");
            mainDialog.AddCommandLink(TaskDialogCommandLinkId.CommandLink3, "Z");
            mainDialog.CommonButtons = TaskDialogCommonButtons.Cancel;
            mainDialog.DefaultButton = TaskDialogResult.Cancel;

            TaskDialogResult tResult = mainDialog.Show();
            if (tResult == TaskDialogResult.CommandLink1)
            {
                return ElevationAxis.kXAxis;
            }
            else if (tResult == TaskDialogResult.CommandLink2)
            {
                return ElevationAxis.kYAxis;
            }
            else if (tResult == TaskDialogResult.CommandLink3)
            {
                return ElevationAxis.kZAxis;
            }

            return ElevationAxis.kNoneAxis;
        }
        /// <summary>
        /// Returns "Sim" or "Não" for the two links and an empty string on Cancel or close; the
        /// caller compares against these exact strings.
        /// </summary>
        private string ShowTaskDialogEquipmentTypeUse()
        {
            TaskDialog mainDialog = new TaskDialog("Tipo de Uso dos Equipamentos");
            mainDialog.MainIcon = TaskDialogIcon.TaskDialogIconWarning;
            mainDialog.TitleAutoPrefix = true;
            mainDialog.AllowCancellation = true;
            mainDialog.MainInstruction = "Os equipamentos são usados simultâneamente?";
            mainDialog.AddCommandLink(TaskDialogCommandLinkId.CommandLink1, "Sim");
            mainDialog.AddCommandLink(TaskDialogCommandLinkId.CommandLink2, "Não");
            mainDialog.CommonButtons = TaskDialogCommonButtons.Cancel;
            mainDialog.DefaultButton = TaskDialogResult.Cancel;

            TaskDialogResult tResult = mainDialog.Show();
            if (tResult == TaskDialogResult.CommandLink1)
            {
                return "Sim";
            }
            else if (tResult == TaskDialogResult.CommandLink2)
            {
                return "Não";
            }

            return string.Empty;
        }


        /// <summary>
        /// Depth-first walk of the network. It sets DiffHeight, segment numbers and flow weights.
        /// Flows are summed bottom-up: a node's FlowWeight is computed only after all its children
        /// have returned. Nodes already visited are skipped when recursing, so a loop in the
        /// network is cut where it closes. The return value is the result of the last child
        /// visited; a failure in an earlier child is overwritten.
        /// </summary>
        private bool DefineFlowBySegment(ref int iSegment, ref Dictionary<int, IList<IDSMEPConnectedObject>> dictSegments, IDSMEPConnectedObject objCurrentNode, int iCountLevel, IDSMEPConnectedObject objLastNode)
        {
            bool bFlag = true;
            // GetScaleFactorFoot(Foot) returns 3.28084, so dividing an elevation in feet by it
            // gives metres; for example, 32.8084 ft becomes 10 m.
            double dScaleFactor = GetScaleFactorFoot(PELRIMEX.Core.Entities.ScaleUnitType.Foot); ;
            Element pElem = _curDoc.GetElement(objCurrentNode.GetElementID());
            double dCurrentElevation = 0;
            
            // The node is recorded before any check, so it blocks re-entry and joins the open
            // segment even if it fails below.
            _lstSegmentObjectIds.Add(objCurrentNode.GetElementID());
            _lstSegmentObjects.Add(objCurrentNode);

            // Adds the height step from the parent to this node to the running total, so a node
            // 3.28084 ft above its parent adds 1 m.
            dCurrentElevation = objCurrentNode.GetElevation(_kElevationAxis) / dScaleFactor - (objLastNode != null ? objLastNode.GetElevation(_kElevationAxis) / dScaleFactor : 0);
            _dCurrentElevation = _dCurrentElevation + dCurrentElevation;
            objCurrentNode.DiffHeight = _dCurrentElevation;

            if (objCurrentNode.IsFitting())
            {
                // Writes iSegment + 1 before any increment, so a fitting that closes a segment
                // gets the same number it is assigned below, and other fittings get the number of
                // the next segment to close. Changing a parameter needs an open Revit transaction
                // around the walk.
                Parameter p = pElem.get_Parameter("Trecho");
                if (p != null)
                {
                    p.Set(iSegment + 1);
                }
            }

            // A closing node resets the running height, so DiffHeight in the next segment is
            // measured from here, and it takes the next segment number.
            if (objCurrentNode.DefinesSegment())
            {
                _dCurrentElevation = 0;
                iSegment += 1;
                if (objCurrentNode.IsEquipment())
                {
                    // A missing parameter ends this call before the node's neighbours are walked,
                    // so that branch adds no segments.
                    Parameter pWeight = pElem.get_Parameter("Peso Relativo");
                    if (pWeight == null)
                    {
                        _MEPValidation.AddMessageValidation(new IDSMEPValidationResult("Parâmetro não encontrado.", ResultType.kMEPValidationResultWarning));
                        return false;
                    }
                    Parameter pFlow = pElem.get_Parameter("Vazão de projeto L/s");
                    if (pFlow == null)
                    {
                        _MEPValidation.AddMessageValidation(new IDSMEPValidationResult("Parâmetro não encontrado.", ResultType.kMEPValidationResultWarning));
                        return false;
                    }
                    double dWeight = pWeight.AsDouble();
                    double dFlow = pFlow.AsDouble();

                    objCurrentNode.FlowWeight = dWeight;
                    // Without simultaneous use, the flow comes from the weight: a weight of 4
                    // gives 0.3 × 2 = 0.6.
                    dFlow = _bEquipmentWithUseSimultaneous ? dFlow : 0.3 * Math.Sqrt(dWeight);
                    objCurrentNode.Flow = dFlow;
                }
                objCurrentNode.Segment = iSegment;
                // The list is copied because _lstSegmentObjects is cleared and reused; the copy
                // ends with this node, so no segment list is empty. iSegment only grows, so each
                // key is new.
                dictSegments.Add(iSegment, new List<IDSMEPConnectedObject>(_lstSegmentObjects));
                _lstSegmentObjects.Clear();
            }

            foreach (ElementId eid in objCurrentNode.IdsConnected)
            {
                if (_system.ContainsKey(eid))
                {
                    IDSMEPConnectedObject objNextNode = (IDSMEPConnectedObject)_system[eid];
                    // Skips the parent and any node already entered, so each node is walked at
                    // most once per run.
                    if (objNextNode != null && objNextNode != objLastNode && !_lstSegmentObjectIds.Contains(eid))
                    {
                        bFlag = DefineFlowBySegment(ref iSegment, ref dictSegments, objNextNode, iCountLevel, objCurrentNode);
                    }
                }
            }

            // Runs after the children return, so their FlowWeight and Flow are already set; the
            // sums cover every connected node in the system, the parent included, with whatever
            // value it holds at this point.
            if (!objCurrentNode.IsEquipment())
            {
                double dSumFlowWeight = SumFlowWeightConnectedObjects(objCurrentNode);
                objCurrentNode.FlowWeight = dSumFlowWeight;
                if (_bEquipmentWithUseSimultaneous)
                {
                    objCurrentNode.Flow = SumFlowConnectedObjects(objCurrentNode);
                }

                // Only closing nodes turn the summed weight into a flow; other fittings and pipes
                // keep the summed weight, and without simultaneous use their Flow is not changed
                // here.
                if (objCurrentNode.DefinesSegment())
                {
                    // In the simultaneous case the summed design flows of the neighbours are used
                    // as the flow.
                    double dFlow = _bEquipmentWithUseSimultaneous ? objCurrentNode.Flow : 0.3 * Math.Sqrt(dSumFlowWeight);
                    objCurrentNode.Flow = dFlow;
                }
            }
            return bFlag;
        }

        /// <summary>
        /// Sums FlowWeight over every connected node found in the system; a node with no such
        /// neighbours gets 0.
        /// </summary>
        private double SumFlowWeightConnectedObjects(IDSMEPConnectedObject objCurrentNode)
        {
            double dSumFlowWeights = 0.0;
            foreach (ElementId eid in objCurrentNode.IdsConnected)
            {
                if (_system.ContainsKey(eid))
                {
                    IDSMEPConnectedObject objNextNode = (IDSMEPConnectedObject)_system[eid];
                    if (objNextNode != null)
                    {
                        dSumFlowWeights += objNextNode.FlowWeight;
                    }
                }
            }
            return dSumFlowWeights;
        }
        /// <summary>
        /// Adds Flow over every connected node in the system. Nodes not in the system add nothing.
        /// </summary>
        private double SumFlowConnectedObjects(IDSMEPConnectedObject objCurrentNode)
        {
            double dSumFlows = 0.0;
            foreach (ElementId eid in objCurrentNode.IdsConnected)
            {
                if (_system.ContainsKey(eid))
                {
                    IDSMEPConnectedObject objNextNode = (IDSMEPConnectedObject)_system[eid];
                    if (objNextNode != null)
                    {
                        dSumFlows += objNextNode.Flow;
                    }
                }
            }
            return dSumFlows;
        }
        /// <summary>
        /// Shows the three prompts in order and stops at the first cancel, so the fields of later
        /// prompts keep their previous values.
        /// </summary>
        private bool GetPressureExtraInput(IDSMEPValidation MEPValidation)
        {
            CollectDataInput wnd = new CollectDataInput("Pressão de Montante na Caixa d'água (m.c.a)");
            System.Windows.Interop.WindowInteropHelper window = new System.Windows.Interop.WindowInteropHelper(wnd);
            // Making the Revit main window the owner keeps this modal WPF dialog in front of
            // Revit.
            window.Owner = PELRIMEXRevitInterfaceController.RevitHandle;
            wnd.ShowDialog();
            
            // The entered head is stored even when the dialog is cancelled; the false return then
            // stops Validate before the value is used.
            _dHydraulicHead = wnd.Value;
            // Goes on only when DialogResult is true; false and null both abort.
            if (!wnd.DialogResult.GetValueOrDefault() || !wnd.DialogResult.HasValue)
            {
                return false;
            }

            _kElevationAxis  = ShowTaskDialogElevation();
            if (_kElevationAxis == ElevationAxis.kNoneAxis)
            {
                return false;
            }

            string sEquipmentUseType = ShowTaskDialogEquipmentTypeUse();
            if (sEquipmentUseType.Equals(String.Empty))
            {
                return false;
            }
            // Any answer other than "Sim" turns simultaneous use off.
            if (sEquipmentUseType.Equals("Sim", StringComparison.InvariantCultureIgnoreCase))
            {
                _bEquipmentWithUseSimultaneous = true;
            }
            else
            {
                _bEquipmentWithUseSimultaneous = false;
            }

            return true;
        }
        /// <summary>
        /// Segments are taken in the order the dictionary enumerates them; a segment whose upstream
        /// segment is not yet in dictHydraulicHead starts from 0. Returns false only when a segment
        /// list is empty, which the walk does not produce.
        /// </summary>
        private bool ValidateSegment(ref Dictionary<int, IList<IDSMEPConnectedObject>> dictSegments)
        {
            double dScaleFootMtr = GetScaleFactorFoot(PELRIMEX.Core.Entities.ScaleUnitType.Foot);
            // 304.8 mm per foot, so an internal diameter of 0.082 ft becomes about 25 mm.
            double dScale = GetScaleFactorFoot(PELRIMEX.Core.Entities.ScaleUnitType.Millimeter);

            // Available pressure at the end of each segment, keyed by segment number, read by
            // segments that branch from it.
            Dictionary<int, double> dictHydraulicHead = new Dictionary<int, double>();
            double dRegAvailablePressure = 0.0;

            foreach (int i in dictSegments.Keys)
            {
                Dictionary<string, string> dictCalcResult = new Dictionary<string, string>();

                IList<IDSMEPConnectedObject> lstSegmentObj = dictSegments[i];
                // The naming is reversed here: "first" is the node that closed the segment (the
                // last entry), and "last" is the element just before it, or the closing node itself
                // when the list holds nothing else. That element supplies the diameter.
                IDSMEPConnectedObject firstSegmentObject = lstSegmentObj[lstSegmentObj.Count - 1];
                if (firstSegmentObject != null)
                {
                    IDSMEPConnectedObject lastSegmentObject = firstSegmentObject;
                    if (lstSegmentObj.Count >= 2)
                    {
                        lastSegmentObject = lstSegmentObj[lstSegmentObj.Count - 2];
                    }
                    if (firstSegmentObject != null)
                    {
                        Element pElem = _curDoc.GetElement(firstSegmentObject.GetElementID());

                        // Diameters come from the element before the closing node, while flow and
                        // weight come from the closing node itself.
                        double dInternalDiameter = lastSegmentObject.InternalDiameter * dScale;
                        double Q = firstSegmentObject.Flow;
                        double dw = firstSegmentObject.FlowWeight;

                        // Every result is stored as a string with two decimals.
                        string sCalcFlow = string.Format("{0:0.00}", Q);
                        dictCalcResult.Add(MEP_CALC_FLOW, sCalcFlow);

                        string sCalcWeight = string.Format("{0:0.00}", dw);
                        dictCalcResult.Add(MEP_CALC_SUM_WEIGHT, sCalcWeight);

                        #region CALCULO DE VELOCIDADE
                        // Calcular a velocidade de escoamente do trecho
                        // V = 4. Q.D^-2*pi^-1
                        double dVelocity = 4 * Math.Pow(10, 3) * Q * Math.Pow(PI, -1) * Math.Pow(dInternalDiameter, -2);

                        string sCalc_Nominal = string.Format("{0:0.00}", lastSegmentObject.GetDiameter() * dScale);
                        dictCalcResult.Add(MEP_CALC_NOMINAL_DIAMENTER, sCalc_Nominal);

                        string sCalc_Internal = string.Format("{0:0.00}", dInternalDiameter);
                        dictCalcResult.Add(MEP_CALC_INTERNAL_DIAMENTER, sCalc_Internal);

                        string sCalc_Velocity = string.Format("{0:0.00}", dVelocity);
                        dictCalcResult.Add(MEP_CALC_SPEED, sCalc_Velocity);

                        // With Q in L/s and D in mm, the factor 10^3 gives m/s: Q = 0.6 and D = 25
                        // give 4000 × 0.6 / (π × 625) ≈ 1.22, below MAX_SPEED. Going over the
                        // limit only adds an error, and the segment is still computed.
                        if (dVelocity > MAX_SPEED)
                        {
                            _MEPValidation.AddMessageValidation(new IDSMEPValidationResult(string.Format("Velocidade encontrada no trecho {0} está acima do valor estabelicido pela norma de {1} ms.", dVelocity, MAX_SPEED), ResultType.kMEPValidationResultError));
                        }
                        #endregion

                        #region CALCULO DE PERDA DE CARGA
                        if (lastSegmentObject.IsPipe())
                        {
                            Element pPipe = _curDoc.GetElement(lastSegmentObject.GetElementID());
                        }

                        // Perda de Carga na Tubulação
                        // Jt = 8,69*10^6 * Q^1,75 *D^-4,75
                        double dLoadLose = 8.69 * Math.Pow(10, 6) * Math.Pow(Q, 1.75) * Math.Pow(dInternalDiameter, -4.75);
                        // Jt is a loss per metre that is later multiplied by the segment length in
                        // metres; Q = 0.6 and D = 25 give 8.69e6 × 0.409 × 2.29e-7 ≈ 0.81.
                        string sCalcJt = string.Format("{0:0.00}", dLoadLose);
                        dictCalcResult.Add(MEP_CALC_J, sCalcJt);
                        #endregion

                        #region CALCULO DE PRESSÃO DISPONÍVEL NO TRECHO
                        if (lstSegmentObj.Count > 0)
                        {
		                    // Both heights are running sums since the same reset, so their
		                    // difference is the drop from the first entry to the closing node,
		                    // positive when the closing node sits lower.
		                    double dIntialElevation = lstSegmentObj[0].DiffHeight;
                            double dWeighDirtance = dIntialElevation - firstSegmentObject.DiffHeight;
                            string sCalcDiffHeight = string.Format("{0:0.00}", dWeighDirtance);
                            dictCalcResult.Add(MEP_CALC_DIFF_HEIGHT, sCalcDiffHeight);

                            dRegAvailablePressure = 0;
                            // Finds the segment this one branches from, so its available pressure
                            // can serve as the starting pressure.
                            int iCompSegment = GetComplSegment(firstSegmentObject.Segment, lstSegmentObj[0]);
                            if (dictHydraulicHead.ContainsKey(iCompSegment))
                            {
                                dRegAvailablePressure = dictHydraulicHead[iCompSegment];
                            }
                            // Both terms are scaled by 10, from metres of water to the kPa of the
                            // messages. The first enumerated segment starts from the user's head;
                            // the others start from the upstream available pressure, or 0.
                            // Example: a 3 m drop and a 5 m head give 30 + 50 = 80.
                            double dbPressioTotal = dWeighDirtance * 10 + (i == dictSegments.First().Key ? _dHydraulicHead * 10 : dRegAvailablePressure );
                            string sCalcTotalPressure = string.Format("{0:0.00}", dbPressioTotal);
                            dictCalcResult.Add(MEP_CALC_TOTAL_PRESSURE, sCalcTotalPressure);

                            double dPiptingLength = GetPipeLengthBySegment(lstSegmentObj);
                            // Tee losses are treated as extra length; the real-length entry holds
                            // pipes only, and the equivalent-length entry holds pipes plus tees.
                            double dEquivalentLength = GetEquivalentLengthBySegment(lstSegmentObj, false);

                            string sCalcTotalEquivalentLength = string.Format("{0:0.00}", dPiptingLength);
                            dictCalcResult.Add(MEP_CALC_REAL_LENGTH, sCalcTotalEquivalentLength);
                            string sCalcLengthTotal = string.Format("{0:0.00}", dPiptingLength + dEquivalentLength);
                            dictCalcResult.Add(MEP_CALC_EQUIVALENT_LENGTH, sCalcLengthTotal);

                            // Total length times the loss per metre: 12 m at 0.81 gives about 9.7.
                            double dHeadLossPiping = (dPiptingLength + dEquivalentLength) * dLoadLose;
                            string sCalcLengthDist = string.Format("{0:0.00}", dHeadLossPiping);
                            dictCalcResult.Add(MEP_CALC_HEAD_LOSS_PIPING, sCalcLengthDist);

                            #region CALCULO DE PERDA COM OS REGISTROS
                            // Calculo de Perda com os Registros e singularidades
                            double dRegHeadLoss = GetRegisterHeadLoss(lstSegmentObj);
                            // J = 8 * 10^6 * Kr * Q^2 * pi^-2 * Dint^-4
                            double dJ = 8 * Math.Pow(10, 6) * dRegHeadLoss * Math.Pow(Q, 2) * Math.Pow(PI, -2) * Math.Pow(dInternalDiameter, -4);

                            // Local losses use the segment's summed K: K = 2, Q = 0.6 and D = 25
                            // give 8e6 × 2 × 0.36 / (π² × 390625) ≈ 1.49.
                            string sCalcLoadLose = string.Format("{0:0.00}", dJ);
                            dictCalcResult.Add(MEP_CALC_HEAD_LOSS_OTHRES, sCalcLoadLose);

                            double dTotalHeadLoss = dHeadLossPiping + dJ;
                            string sCalcTLoadLossTotal = string.Format("{0:0.00}", dTotalHeadLoss);
                            dictCalcResult.Add(MEP_CALC_HEAD_LOSS_TOTAL, sCalcTLoadLossTotal);
                            #endregion

                            double dAvailablePressure = dbPressioTotal - dTotalHeadLoss; // Pressão Disponível
                            // Each segment number appears once, so this key is never added twice.
                            dictHydraulicHead.Add(i, dAvailablePressure);
                            string dictCalcAvailablePressure = string.Format("{0:0.00}", dAvailablePressure);
                            dictCalcResult.Add(MEP_CALC_AVAILABLE_PRESSURE, dictCalcAvailablePressure);

                            // The closing node supplies the minimum pressure that the result is
                            // checked against.
                            ValidatePressure(firstSegmentObject, dAvailablePressure, lstSegmentObj[0], dictCalcResult, iCompSegment);
                        }
                        else
                        {
                            _MEPValidation.AddMessageValidation(new IDSMEPValidationResult("Item não encontrado", ResultType.kMEPValidationResultError));
                            return false;
                        }
                        #endregion
                    }
                }
            }
            return true;
        }
        /// <summary>
        /// Returns the number of the first neighbour of the segment start that belongs to an
        /// earlier, nonzero segment, or -1 if there is none. The result depends on the order of
        /// IdsConnected.
        /// </summary>
        private int GetComplSegment(int iEntitySegment, IDSMEPConnectedObject pStartObject)
        {
            // For example, with iEntitySegment 4 and neighbours carrying segments 0, 3 and 2 in
            // that order, the result is 3: the first match, not the lowest.
            int iPriorSegment = -1;
            List<IDSMEPConnectedObject> lstSegment = new List<IDSMEPConnectedObject>();
            foreach (ElementId eid in pStartObject.IdsConnected)
            {
                if (_system.ContainsKey(eid))
                {
                    IDSMEPConnectedObject objConn = (IDSMEPConnectedObject)_system[eid];
                    if (objConn.Segment != 0 && objConn.Segment < iEntitySegment)
                    {
                        iPriorSegment = objConn.Segment;
                        break;
                    }
                }
            }

            return iPriorSegment;
        }
        /// <summary>
        /// Sums the lengths of pipes only, converting feet to metres, so 32.8084 ft of pipe gives
        /// 10 m.
        /// </summary>
        private double GetPipeLengthBySegment(IList<IDSMEPConnectedObject> lstSegment)
        {
            double dScale = GetScaleFactorFoot(PELRIMEX.Core.Entities.ScaleUnitType.Foot);
            double dPipeLength = 0;
            foreach (IDSMEPConnectedObject meo in lstSegment)
            {
                if (meo.IsPipe())
                {
                    // Recuperar o tamanho do conduto
                    dPipeLength = dPipeLength + (meo.Length/dScale);
                }
            }
            return dPipeLength;
        }
        /// <summary>
        /// The returned value is the sum, over tee fittings, of the "Perda de carga passagem
        /// lateral" parameter, read as an added length; a tee without that parameter adds 0.
        /// </summary>
        private double GetEquivalentLengthBySegment(IList<IDSMEPConnectedObject> lstSegment, bool bStartTransaction)
        {
            double dScale = GetScaleFactorFoot(PELRIMEX.Core.Entities.ScaleUnitType.Foot);
            double dFittleLength = 0;
            foreach (IDSMEPConnectedObject meo in lstSegment)
            {
                if (meo.IsFitting() && meo.GetConnections() <= 2) // Curva
                {
                    Double bbBoxLenght = meo.Length;
                    dFittleLength = dFittleLength + bbBoxLenght/dScale;
                }
            }

            double dRegisterFittleLength = 0;
            bool bSideConnetion;
            foreach (IDSMEPConnectedObject meo in lstSegment)
            {
                if (meo.PartType == IDSMEPValidation.TypeFitting.kTee)
                {
                    double dLoad = 0;
                    bSideConnetion = true;
                    Element pElem = _curDoc.GetElement(meo.GetElementID());
                    if (bSideConnetion)
                    {
                        Parameter pWeight = pElem.get_Parameter("Perda de carga passagem lateral");
                        if (pWeight != null)
                        {
                            dLoad = pWeight.AsDouble();
                        }
                        dRegisterFittleLength += dLoad;
                    }
                    else
                    {
                        Parameter pWeight = pElem.get_Parameter("Perda de carga passagem direta");
                        if (pWeight != null)
                        {
                            dLoad = pWeight.AsDouble();
                        }
                        dRegisterFittleLength += dLoad;
                    }
                }
            }
            return dRegisterFittleLength;
        }
        /// <summary>
        /// Searches the segment in order for the first connector of any element that is connected
        /// to objConnector, and hands it out through objConnectedSocket. Returns false at once when
        /// an element is missing or is neither a family instance nor an MEP curve, even if a later
        /// element would match.
        /// </summary>
        private bool FindConnectedSocket(IList<IDSMEPConnectedObject> lstSegment, out Connector objConnectedSocket, Connector objConnector)
        {
            bool bSearch = false;
            objConnectedSocket = null;

            for (int i = 0; i < lstSegment.Count; i++)
            {
                Element pSegment = _curDoc.GetElement(lstSegment[i].GetElementID());
                if (pSegment == null)
                {
                    return false;
                }

                FamilyInstance pFamilyInstance = pSegment as FamilyInstance;
                if (pFamilyInstance == null)
                {
                    Autodesk.Revit.DB.MEPCurve pMEPCurve = pSegment as Autodesk.Revit.DB.MEPCurve;
                    if (pMEPCurve == null)
                    {
                        return false;
                    }

                    foreach (Connector c in pMEPCurve.ConnectorManager.Connectors)
                    {
                        if (objConnector.IsConnectedTo(c))
                        {
                            objConnectedSocket = c;
                            bSearch = true;
                            break;
                        }
                    }
                }
                else
                {
                    // Family instances expose their connectors through MEPModel, while MEP curves
                    // have their own ConnectorManager.
                    foreach (Connector c in pFamilyInstance.MEPModel.ConnectorManager.Connectors)
                    {
                        if (objConnector.IsConnectedTo(c))
                        {
                            objConnectedSocket = c;
                            bSearch = true;
                            break;
                        }
                    }
                }

                if (bSearch)
                {
                    break;
                }
            }

            return bSearch;
        }
        /// <summary>
        /// Returns the sum of "Coeficiente K" over the elements in the list that have that
        /// parameter. If no element has it, the result is 0.
        /// </summary>
        private double GetRegisterHeadLoss(IList<IDSMEPConnectedObject> lstSegment)
        {
            double dFlow = lstSegment[lstSegment.Count - 1].Flow;
            double dRegisterHeadLoss = 0;

            // Every element of the segment is checked, pipes and the closing node included; two
            // valves with K = 0.5 each give 1.0.
            foreach (IDSMEPConnectedObject meo in lstSegment)
            {
                Element pElem = _curDoc.GetElement(meo.GetElementID());
                Parameter pWeight = pElem.get_Parameter("Coeficiente K");
                if (pWeight != null)
                {
                    dRegisterHeadLoss += pWeight.AsDouble();
                }
            }

            return dRegisterHeadLoss;
        }
        /// <summary>
        /// Revit stores lengths in feet: Millimeter gives 304.8, a multiplier from feet to
        /// millimetres, and Foot gives 3.28084, a divisor from feet to metres; any other unit gives
        /// 1.
        /// </summary>
        private double GetScaleFactorFoot(PELRIMEX.Core.Entities.ScaleUnitType unit)
        {
            double dScaleFactor = 1;

            switch (unit)
            {
                case PELRIMEX.Core.Entities.ScaleUnitType.Millimeter:
                    dScaleFactor = 304.8;
                    break;
                case PELRIMEX.Core.Entities.ScaleUnitType.Foot:
                    dScaleFactor = 3.28084;
                    break;
                default:
                    break;
            }

            return dScaleFactor;
        }
        /// <summary>
        /// Records the closing node's minimum pressure as the required value, labels the segment,
        /// and posts one message carrying the whole result dictionary: an error when the available
        /// pressure is below the minimum, a success otherwise. Always returns true.
        /// </summary>
        private bool ValidatePressure(IDSMEPConnectedObject pLastObject, double dAvailablePressure, IDSMEPConnectedObject pStartObject, Dictionary<string, string> dictCalcResult, int iComplSegment)
        {
            string sCalcRequiredPressure;
            double dPressure = dAvailablePressure;
            double dMinPressure = pLastObject.MinPressure;
            double dMaxPressure = pLastObject.MaxPressure;
             sCalcRequiredPressure = string.Format("{0:0.00}", dMinPressure);
            dictCalcResult.Add(MEP_CALC_REQUIRED_PRESSURE, sCalcRequiredPressure);
            
            // Without an upstream segment the label stays "1 -- 2"; with one it shows the previous
            // and current numbers, for example "4 -- 5" for segment 5.
            string sSegment = string.Format("1 -- 2");
            if (iComplSegment > 0)
            {
                sSegment = string.Format("{0} -- {1}", (pLastObject.Segment - 1).ToString(), (pLastObject.Segment).ToString());
            }
            dictCalcResult.Add(MEP_CALC_SEGMENT, sSegment);

            // A pressure exactly equal to the minimum counts as passing.
            if (dPressure < dMinPressure)
            {
                _MEPValidation.AddMessageValidation(new IDSMEPValidationResult(string.Format("Pressão encontrada no trecho {0} - {1:0.00} é inferior à mínima estabelecida pela norma de {2:0.0} KPa.", sSegment, dPressure, dMinPressure), ResultType.kMEPValidationResultError, dictCalcResult));
            }
            else
            {
                _MEPValidation.AddMessageValidation(new IDSMEPValidationResult(string.Format("Pressão encontrada no trecho {0} - {1:0.00} está de acordo com à mínima estabelecida pela norma de {2:0.0} KPa.", sSegment, dPressure, dMinPressure), ResultType.kMEPValidationResultSuccess, dictCalcResult));
            }

            return true;
        }

        private bool GetFlowVectors(out XYZ vec1, out XYZ vec2, out XYZ vec3, Element pFitting)
        {
            bool _bSearch = false;
            vec1 = XYZ.Zero; vec2 = XYZ.Zero; vec3 = XYZ.Zero;

            return _bSearch;
        }

        private bool GetFlowDirection(out XYZ vec)
        {
            vec = XYZ.Zero;
            return false;
        } 
        #endregion
    }
}
