using System;

namespace JaldeFen.Windows.Proxy
{
    /// <summary>
    /// Thrown when the internet cannot be reached with the given connection settings. The title
    /// and the message are meant to be shown to the user.
    /// </summary>
    public class BRAVAFENInvalidInterneConnectionException : Exception
    {
        private string _sTitle;

        public BRAVAFENInvalidInterneConnectionException(string sTitle, string sMessage)
            : base(sMessage)
        {
            _sTitle = sTitle;
        }

        public BRAVAFENInvalidInterneConnectionException(string sTitle, string sMessage, Exception excInnerError)
            : base(sMessage, excInnerError)
        {
            _sTitle = sTitle;
        }

        public string Title
        {
            get { return _sTitle; }
        }
    }
}
