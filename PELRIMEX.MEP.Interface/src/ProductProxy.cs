/*
 * Represents a catalogue product for binding: its identifying strings, its connection sockets and
 * a map of named calculation values. GetDWG looks the product up in ServiceCache and, when neither
 * drawing is on disk, triggers the graphic's own handling. While it does,
 * GraphicDWG2D3D_PropertyChanged relays the graphic's download percent into DWGDownloadPercent
 * through FirePropertyChanged. Clone gives the copy its own socket list of cloned sockets.
 */
using PELRIMEX.Common.Interface.Models;
using PELRIMEX.Common.Interface.Services;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace PELRIMEX.MEP.Interface
{
    public class ProductProxy : INotifyPropertyChanged, ICloneable
    {
        private string _sPartNumber;
        private string _sDescription;
        private string _sName;
        private string _sType;
        private string _sCategory;
        private string _sImagePath;
        private string _sBlockName;
        private List<SocketProxy> _lstSockets;
        private int _iEnumType;
        private int _iDWGDownloadPercent;
        private bool _bHasProgressBar;
        private Dictionary<string, double> _dictCalculationValues;

        public ProductProxy()
        {
            InitializeValues();
        }

        /// <summary>
        /// Sets every string to empty, Sockets and CalculationValues to fresh empty containers and
        /// DWGDownloadPercent to 0; only the parameterless constructor calls it.
        /// </summary>
        private void InitializeValues()
        {
            PartNumber = string.Empty;
            Description = string.Empty;
            Name = string.Empty;
            Type = string.Empty;
            Category = string.Empty;
            Image = string.Empty;
            BlockName = string.Empty;
            Sockets = new List<SocketProxy>();
            EnumType = 0;
			DWGDownloadPercent = 0;
            CalculationValues = new Dictionary<string, double>();
        }

        public string PartNumber
        {
            get { return _sPartNumber; }
            set { _sPartNumber = value; }
        }

        public string Description
        {
            get { return _sDescription; }
            set { _sDescription = value; }
        }

        public string Name
        {
            get { return _sName; }
            set { _sName = value; }
        }

        /// <summary>
        /// Skips InitializeValues, so Sockets, CalculationValues and every string but Name stay
        /// null; Sockets must be assigned before Clone is called on such an instance.
        /// </summary>
        public ProductProxy(string name)
        {
            Name = name;
        }

        public string Type
        {
            get { return _sType; }
            set { _sType = value; }
        }

        public string Category
        {
            get { return _sCategory; }
            set { _sCategory = value; }
        }

        public string Image
        {
            get { return _sImagePath; }
            set { _sImagePath = value; }
        }

        public string BlockName
        {
            get { return _sBlockName; }
            set { _sBlockName = value; }
        }

        public List<SocketProxy> Sockets
        {
            get { return _lstSockets; }
            set { _lstSockets = value; }
        }

        public Dictionary<string, double> CalculationValues
        {
            get { return _dictCalculationValues; }
            set { _dictCalculationValues = value; }
        }

        public int EnumType
        {
            get { return _iEnumType; }
            set { _iEnumType = value; }
        }

        public int DWGDownloadPercent
        {
            get { return _iDWGDownloadPercent; }
            set { _iDWGDownloadPercent = value; }
        }

        public bool HasProgressBar
        {
            get { return _bHasProgressBar; }
            set { _bHasProgressBar = value; }
        }

        /// <summary>
        /// Built on each get from Name, a space, the Ø sign and the NominalDiameter of the style
        /// StyleService currently exposes, so Name "Tee" with a diameter of "110" gives "Tee Ø110".
        /// </summary>
        public string NameWithDiameter
        {
            get { return Name + " Ø" + StyleService.CurrentStyleView.CurrentStyle.NominalDiameter; }
        }

        /// <summary>
        /// Returns early when the part number is not found in the given library, or when the
        /// product has neither a 2D nor a 3D DWG graphic. Files are sought as
        /// &lt;location&gt;\&lt;supplier&gt;\&lt;library&gt;\Graphics\&lt;part&gt;_2D.dwg and
        /// _3D.dwg. If either file exists, nothing is triggered.
        /// </summary>
        public void GetDWG(string sLibraryNumber, string sSupplierNumber)
        {
            ModelProduct objProduct = ServiceCache.SearchProduct(sLibraryNumber, PartNumber);

            if (objProduct == null) 
                return;

            if (!objProduct.HasGraphicDWG2D && !objProduct.HasGraphicDWG3D) 
                return;

            string sPath2 = objProduct.Location.Path + @"\" + sSupplierNumber + @"\" + sLibraryNumber + @"\Graphics\" + PartNumber + "_2D.dwg";
            string sPath3 = objProduct.Location.Path + @"\" + sSupplierNumber + @"\" + sLibraryNumber + @"\Graphics\" + PartNumber + "_3D.dwg";

            // Subscribed before the existence check so that any change notification the graphic
            // raises during the calls below reaches this proxy. When a file already exists, the
            // handler stays attached.
            objProduct.GraphicDWG2D3D.PropertyChanged += new PropertyChangedEventHandler(
                GraphicDWG2D3D_PropertyChanged);

            if (!System.IO.File.Exists(sPath2) && !System.IO.File.Exists(sPath3))
            {
                HasProgressBar = true;
                // The HasProgressBar setter raises nothing, so the change is announced here
                // explicitly.
                FirePropertyChanged("HasProgressBar");
                objProduct.GraphicDWG2D3D.CheckGraphicFilename();
                objProduct.GraphicDWG2D3D.TryLoggingContentUseAsync("MEP-API-UI");
                // Removing a newly built delegate works because delegates compare equal by target
                // and method. After this, progress changes on the graphic no longer update
                // DWGDownloadPercent.
                objProduct.GraphicDWG2D3D.PropertyChanged -= new PropertyChangedEventHandler(
                    GraphicDWG2D3D_PropertyChanged);
            }
        }

        /// <summary>
        /// Reacts only to GraphicDownloadPercent, matched case-insensitively. The sender's percent
        /// is copied and then announced, so a report of 40 on the graphic shows as 40 here.
        /// </summary>
        void GraphicDWG2D3D_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals("GraphicDownloadPercent", StringComparison.InvariantCultureIgnoreCase))
            {
                DWGDownloadPercent = (sender as AModelProductGraphic).GraphicDownloadPercent;
                FirePropertyChanged("DWGDownloadPercent");
            }
        }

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
        /// Clones the current instance of ProductProxy
        /// </summary>
        /// <returns>Returns a cloned ProductProxy</returns>
        public object Clone()
        {
            // MemberwiseClone copies every field, so the copy shares the original's
            // CalculationValues dictionary and also carries its PropertyChanged subscribers. Only
            // Sockets is replaced, with a new list of cloned sockets.
            ProductProxy objCopiedProductProxy = (ProductProxy)this.MemberwiseClone();
            objCopiedProductProxy.Sockets = new List<SocketProxy>();
            foreach (SocketProxy objSocketProxy in this.Sockets)
            {
                objCopiedProductProxy.Sockets.Add((SocketProxy)objSocketProxy.Clone());
            }
            return objCopiedProductProxy;
        }
        #endregion
    }
}
