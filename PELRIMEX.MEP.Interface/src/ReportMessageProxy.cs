/*
 * Carries one report message with a description, a code and a numeric type. The message's icon is
 * derived from that type whenever the type is set through its property.
 */
using System;
using System.ComponentModel;

namespace PELRIMEX.MEP.Interface
{
    public class ReportMessageProxy : INotifyPropertyChanged
    {
        private string _sDescription;
        private string _sImage;
        private string _sCode;
        private int _iType;

        public ReportMessageProxy() { InitializeValues();}

        /// <summary>
        /// Writes the fields directly, so the Type of 0 set here does not run the setter's icon
        /// selection, and Image starts empty.
        /// </summary>
        private void InitializeValues()
        {
            _sDescription = string.Empty;
            _sImage = string.Empty;
            _sCode = string.Empty;
            _iType = 0;
        }

        public string Description
        {
            get { return _sDescription; }
            set { _sDescription = value; }
        }

        public string Image
        {
            get { return _sImage; }
            set { _sImage = value; }
        }

        public string Code
        {
            get { return _sCode; }
            set { _sCode = value; }
        }

        public int Type
        {
            get { return _iType; }
            // Storing the type also points Image at a WPF pack URI for an icon resource in this
            // assembly, one for each of the Info, Error and Warning members of
            // EnumReportMessageType. Any other number leaves Image as it was. For those three
            // types, setting Type after a manually assigned Image overwrites that Image.
            set
            {
                _iType = value;
                switch (_iType)
                {
                    case (int)EnumReportMessageType.Info:
                        Image = @"pack://application:,,,/PELRIMEX.MEP.Interface;component/Images/accept.png";
                        break;
                    case (int)EnumReportMessageType.Error:
                        Image = @"pack://application:,,,/PELRIMEX.MEP.Interface;component/Images/error.png";
                        break;
                    case (int)EnumReportMessageType.Warning:
                        Image = @"pack://application:,,,/PELRIMEX.MEP.Interface;component/Images/warning.png";
                        break;
                }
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
    }
}
