/*
 * Describes one connection point of a product: its diameter, thickness, flow and type codes, and
 * two points given as coordinate arrays. Clone makes a shallow copy, which ProductProxy.Clone uses
 * for each socket of a cloned product.
 */
using System;
using System.ComponentModel;

namespace PELRIMEX.MEP.Interface
{
    public class SocketProxy : INotifyPropertyChanged, ICloneable
    {
        #region Variable Declaration

        private double _dDiameter;
        private int _iFlow;
        private int _iSysType;
        private int _iType;
        private int _iExtremityType;
        private double[] _arrPt1;
        private double[] _arrPt2;
        private string _sDiameterMask;
        private double _dThickness;

        #endregion

        #region Constructor(s)

        public SocketProxy() { InitializeValues();}

        /// <summary>
        /// Pt1 and Pt2 start as three-element arrays of zeros, and DiameterMask is left null.
        /// </summary>
        private void InitializeValues()
        {
            Pt1 = new double[3];
            Pt2 = new double[3];
            Diameter = 0;
            SysType = 0;
            Flow = 0;
            Type = 0;
            ExtremityType = 0;
            _dThickness = 0;
        }

        #endregion

        #region Property Definitions

        public double Diameter
        {
            get { return _dDiameter; }
            set { _dDiameter = value; }
        }

        public int Flow
        {
            get { return _iFlow; }
            set { _iFlow = value; }
        }

        public int SysType
        {
            get { return _iSysType; }
            set { _iSysType = value; }
        }

        public int Type
        {
            get { return _iType; }
            set { _iType = value; }
        }

        public int ExtremityType
        {
            get { return _iExtremityType; }
            set { _iExtremityType = value; }
        }

        /// <summary>
        /// The array is handed out by reference, so writing Pt1[0] changes this socket's point
        /// directly.
        /// </summary>
        public double[] Pt1
        {
            get { return _arrPt1; }
            set { _arrPt1 = value; }
        }

        public double[] Pt2
        {
            get { return _arrPt2; }
            set { _arrPt2 = value; }
        }

        public string DiameterMask
        {
            get { return _sDiameterMask; }
            set { _sDiameterMask = value; }
        }

        public double Thickness
        {
            get { return _dThickness; }
            set { _dThickness = value; }
        }
        #endregion

        #region Public Events

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void FirePropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Clones the current instance of SocketProxy
        /// </summary>
        /// <returns>Returns a cloned SocketProxy</returns>
        public object Clone()
        {
            // MemberwiseClone copies the values and the array references, so the clone shares Pt1
            // and Pt2 with the original. Writing clone.Pt1[2] also moves the original's point,
            // while assigning a new array to clone.Pt1 does not. Event subscribers are copied as
            // well.
            return this.MemberwiseClone();
        }
        #endregion
    }
}
