/*
 * Wraps one Revit element of a piping network as a node for the calculation. The constructor reads
 * the element once and caches its kind (fitting, equipment or pipe), a reference point, diameters,
 * length and pressure limits, along with the list of neighbouring element ids the caller passes
 * in. Fittings and equipment are recognised first, as family instances, and pipes only when the
 * element is not a family instance. Flow, flow weight, height difference, piping type and segment
 * start at zero and change afterwards only through their setters. The Is* queries and
 * DefinesSegment read the kind cached at construction and the neighbour count.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using PELRIMEX.PlugIn.Revit.MEP.Generic;
using PELRIMEX.PlugIn.Revit.MEP.Utils;
using System.Collections;

namespace PELRIMEX.PlugIn.Revit.MEP.Calculation.Standards
{
    /// <summary>
    /// One node of a traversed plumbing network: caches geometry, sizes and pressure limits of a
    /// single pipe, fitting or equipment element plus the ids of its neighbours.
    /// </summary>
    class IDSMEPConnectedObject
    {
        /// <summary>
        /// Default pressure limits for every node. The constructor overrides them only for
        /// equipment that carries the matching minimum or maximum parameter.
        /// </summary>
        public const double MEP_MIN_PRESSURE = 10;
        public const double MEP_MAX_PRESSURE = 15;

        //GERAL
        public const string MEP_PARAM_INTERNAL_DIAMETER = "Diâmetro interno";
        /// <summary>
        /// Parameter names looked up by name with get_Parameter, so they must match the parameter
        /// names in the model exactly. MEP_PARAM_LENGTH is the one read into the length of
        /// fittings.
        /// </summary>
        public const string MEP_PARAM_LENGTH = "Perda de carga";
        public const string MEP_PARAM_MAX_PRESSURE = "Pressão máxima kPa";
        public const string MEP_PARAM_MIN_PRESSURE = "Pressão mínima kPa";
        public const string MEP_PARAM_FLOW_WEIGHT = "Peso Relativo";
        public const string MEP_PARAM_FLOW = "Vazão de projeto L/s";
        public const string MEP_PARAM_K = "Coeficiente K";
        public const string MEP_PARAM_TE_LATERAL_PASS = "Perda de carga passagem lateral";
        public const string MEP_PARAM_TE_DIRECT_PASS = "Perda de carga passagem direta";
        public const string MEP_PARAM_SEGMENT = "Trecho";

        /// <summary>
        /// The caller's list of neighbour ids. GetConnections and DefinesSegment count it.
        /// </summary>
        ArrayList _arrIdsConnected;
        ElementId _elementId;
        Autodesk.Revit.DB.Document _curDoc;
        double _dDiameter;
        /// <summary>
        /// Kind chosen by the constructor. It stays kMEPSocketNone for an element that is not a
        /// recognised fitting, equipment or pipe, so all three Is* queries return false for it.
        /// </summary>
        SocketType _kCategory;
        double _dDiffHeight;
        PipingType _kPipingType;
        double _dFlowWeight;
        double _dFlow;
        int _iSegment;
        /// <summary>
        /// Reference point of the node: the location point of a fitting, a water connector origin
        /// for equipment, and the inflow connector origin for a pipe. It stays at the origin for
        /// anything else.
        /// </summary>
        XYZ _ptElevation;
        double _dLength;
        double _dInternalDiameter;
        double _dMaxPressure;
        double _dMinPressure;
        /// <summary>
        /// Stays -1 unless DefinePartType finds a MechanicalFitting model.
        /// </summary>
        int _nPartType;

        public IDSMEPConnectedObject(Autodesk.Revit.DB.Document currentDoc, ElementId ElemId, ArrayList listIdsConnected)
        {
            this._iSegment = 0;
            this._dFlow = 0.0;
            this._dFlowWeight = 0.0;
            this._dDiffHeight = 0.0;
            this._curDoc = currentDoc;
            this._elementId = ElemId;
            this._ptElevation = new XYZ(0, 0, 0);


            // The new list is replaced two lines later, so the node ends up holding the caller's
            // list object itself, not a copy. Adding to or removing from that list elsewhere
            // changes what GetConnections returns.
            this._arrIdsConnected = new ArrayList();
            this._arrIdsConnected.Clear();
            this._arrIdsConnected = listIdsConnected;

            this._dMinPressure = IDSMEPConnectedObject.MEP_MIN_PRESSURE;
            this._dMaxPressure = IDSMEPConnectedObject.MEP_MAX_PRESSURE;
            this._nPartType = -1;

            Autodesk.Revit.DB.Element ele = this._curDoc.GetElement(_elementId);
            this._dDiameter = 0.0;
            _kCategory = SocketType.kMEPSocketNone;


            // Every element that casts to FamilyInstance takes this branch and returns before the
            // pipe check, even when it is neither a fitting nor equipment.
            FamilyInstance objInstance = ele as FamilyInstance;
            if (objInstance != null)
            {
                if (IDSMEPUtils.IsFitting(ele))
                {
                    // Fitting length comes from the parameter named MEP_PARAM_LENGTH; if the
                    // family lacks it, _dLength keeps its default of 0.
                    Parameter ObjectpParam = ele.get_Parameter(IDSMEPConnectedObject.MEP_PARAM_LENGTH);
                    if (ObjectpParam != null)
                    {
                        _dLength = ObjectpParam.AsDouble();
                    }

                    LocationPoint point = ele.Location as LocationPoint;
                    _ptElevation = point.Point;
                    _dFlow = 0.0;

                    ObjectpParam = ele.get_Parameter(IDSMEPConnectedObject.MEP_PARAM_INTERNAL_DIAMETER);
                    if (ObjectpParam != null)
                    {
                        _dInternalDiameter = ObjectpParam.AsDouble();
                    }
                    _kCategory = SocketType.kMEPSocketFitting;
                }
                else if (IDSMEPUtils.IsEquipment(ele))
                {
                    // Equipment overrides the default 10/15 limits only for the parameters it has;
                    // a missing parameter leaves the constant in place.
                    Parameter ObjectpParam = ele.get_Parameter(IDSMEPConnectedObject.MEP_PARAM_MIN_PRESSURE);
                    if (ObjectpParam != null)
                    {
                        _dMinPressure = ObjectpParam.AsDouble();
                    }

                    ObjectpParam = ele.get_Parameter(IDSMEPConnectedObject.MEP_PARAM_MAX_PRESSURE);
                    if (ObjectpParam != null)
                    {
                        _dMaxPressure = ObjectpParam.AsDouble();
                    }

                    this._dDiameter = 0.0;
                    this._dLength = 0.0;
                    this._dFlow = 0.0;
                    LocationPoint point = ele.Location as LocationPoint;
                    _ptElevation = point.Point;

                    // The location point is only a fallback. The first piping connector on a
                    // domestic cold or hot water system replaces it, so the equipment's elevation
                    // is taken at its water connection.
                    ConnectorSet pConnectorSet = objInstance.MEPModel.ConnectorManager.Connectors;
                    foreach (Connector pConnector in pConnectorSet)
                    {
                        if (pConnector.Domain == Domain.DomainPiping && (pConnector.PipeSystemType == PipeSystemType.DomesticColdWater || pConnector.PipeSystemType == PipeSystemType.DomesticHotWater))
                        {
                            _ptElevation = pConnector.Origin;
                            break;
                        }
                    }

                    _kCategory = SocketType.kMEPSocketEquipment;
                }

                // Runs for every family instance, including ones that are neither fitting nor
                // equipment.
                this.DefinePartType(ele);

                return;
            }

            // Only reached for elements that are not family instances.
            if (IDSMEPUtils.IsPipe(ele))
            {
                _kCategory = SocketType.kMEPSocketPipe;

                Autodesk.Revit.DB.MEPCurve pMEPCurve = ele as Autodesk.Revit.DB.MEPCurve;
                if (pMEPCurve != null)
                {
                    Autodesk.Revit.DB.Plumbing.Pipe pPipe = pMEPCurve as Autodesk.Revit.DB.Plumbing.Pipe;

                    Autodesk.Revit.DB.LocationCurve curve = ele.Location as Autodesk.Revit.DB.LocationCurve;
                    // The curve start is the fallback. The first connector whose flow direction is
                    // In replaces it, so the pipe's reference point is its inflow end when the
                    // model defines directions.
                    _ptElevation = curve.Curve.GetEndPoint(0);

                    ConnectorSet pConnectorSet = pPipe.ConnectorManager.Connectors;
                    foreach (Connector pConnector in pConnectorSet)
                    {
                        if (pConnector.Direction == FlowDirectionType.In)
                        {
                            _ptElevation = pConnector.Origin;
                            break;
                        }
                    }

                    // Diameter is the MEPCurve value, while the inner diameter and length come
                    // from built-in parameters. AsDouble returns these in Revit internal units
                    // (feet).
                    this._dDiameter = pMEPCurve.Diameter;

                    Parameter param = pPipe.get_Parameter(BuiltInParameter.RBS_PIPE_INNER_DIAM_PARAM);
                    if (param != null)
                    {
                        _dInternalDiameter = param.AsDouble();
                    }
                    param = pPipe.get_Parameter(BuiltInParameter.CURVE_ELEM_LENGTH);
                    if (param != null)
                    {
                        _dLength = param.AsDouble();
                    }
                }
            }


        }

        /// <summary>
        /// Stores the fitting's PartType enum value as an int. It is only called for family
        /// instances, so the cast succeeds, and it leaves -1 when there is no MEPModel or the model
        /// is not a MechanicalFitting.
        /// </summary>
        private void DefinePartType(Autodesk.Revit.DB.Element objElement)
        {
            Autodesk.Revit.DB.FamilyInstance pInstance = objElement as Autodesk.Revit.DB.FamilyInstance;
            MEPModel mepModel = pInstance.MEPModel;
            if (mepModel != null)
            {
                MechanicalFitting mechanicalFitting = mepModel as MechanicalFitting;
                if (mechanicalFitting != null)
                {
                    _nPartType = (int)mechanicalFitting.PartType;
                }
            }
        }

        public ArrayList IdsConnected
        {
            get
            {
                return _arrIdsConnected;
            }
        }

        public ElementId GetElementID()
        {
            return _elementId;
        }

        public double GetDiameter()
        {
            return _dDiameter;
        }

        public double DiffHeight
        {
            get { return _dDiffHeight; }
            set { _dDiffHeight = value; }
        }

        public PipingType PipingType
        {
            get { return _kPipingType; }
            set { _kPipingType = value; }
        }

        public double FlowWeight
        {
            get { return _dFlowWeight; }
            set { _dFlowWeight = value; }
        }

        public double Flow
        {
            get { return _dFlow; }
            set { _dFlow = value; }
        }

        public int Segment
        {
            get { return _iSegment; }
            set { _iSegment = value; }
        }

        public XYZ Elevation
        {
            get { return _ptElevation; }
            set { _ptElevation = value; }
        }

        public double Length
        {
            get { return _dLength; }
            set { _dLength = value; }
        }

        public double InternalDiameter
        {
            get { return _dInternalDiameter; }
            set { _dInternalDiameter = value; }
        }

        //Max pressure suported
        public double MaxPressure
        {
            get { return _dMaxPressure; }
            set { _dMaxPressure = value; }
        }

        //Min pressure suported
        public double MinPressure
        {
            get { return _dMinPressure; }
            set { _dMinPressure = value; }
        }

        public int PartType
        {
            get { return _nPartType; }
            set { _nPartType = value; }
        }

        private bool Is(SocketType cat)
        {
            return _kCategory == cat;
        }

        public bool IsEquipment()
        {
            return Is(SocketType.kMEPSocketEquipment);
        }

        public bool IsPipe()
        {
            return Is(SocketType.kMEPSocketPipe);
        }

        public bool IsFitting()
        {
            return Is(SocketType.kMEPSocketFitting);
        }

        /// <summary>
        /// Picks one coordinate of the reference point; any other axis value falls through to 0.0.
        /// </summary>
        public double GetElevation(ElevationAxis axis)
        {
            switch (axis)
            {
                case ElevationAxis.kXAxis:
                    return _ptElevation.X;
                case ElevationAxis.kYAxis:
                    return _ptElevation.Y;
                case ElevationAxis.kZAxis:
                    return _ptElevation.Z;
            }

            return 0.0;
        }

        /// <summary>
        /// A node bounds a calculation segment when it is equipment, or a fitting with more than
        /// two neighbours. A tee with three ids returns true, a fitting with two returns false, and
        /// a pipe never does.
        /// </summary>
        public bool DefinesSegment()
        {
            return IsEquipment() || (IsFitting() && GetConnections() > 2);
        }

        /// <summary>
        /// Counts the caller's list as it stands at the time of the call.
        /// </summary>
        public int GetConnections()
        {
            return _arrIdsConnected.Count;
        }
    }
}
