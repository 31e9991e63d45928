using System;
using JaldeFen.Utilities;

namespace JaldeFen.Windows.Proxy
{
    /// <summary>
    /// This class represents an exception that is related to some problems
    /// connected with the internet connection.
    /// </summary>
    public class BRAVAFENProxyException : BRAVAFENInvalidInterneConnectionException
    {
        /// <summary>
        /// Creates a new BRAVAFENProxyException with the specified details.
        /// This constructor is intended to be used internaly from this API.
        /// </summary>
        /// <param name="sTitle">The threade title for the exception.</param>
        /// <param name="sMessage">The message for the exception.</param>
        internal BRAVAFENProxyException(string sTitle, string sMessage)
            : base(sTitle, sMessage)
        {
        }

        /// <summary>
        /// Creates a new BRAVAFENProxyException with the specified details.
        /// This constructor is intended to be used internaly from this API.
        /// </summary>
        /// <param name="sTitle">The threade title for the exception.</param>
        /// <param name="sMessage">The message for the exception.</param>
        /// <param name="excInnerError">The inner exception from which this one was raised.</param>
        internal BRAVAFENProxyException(string sTitle, string sMessage, Exception excInnerError)
            : base(sTitle, sMessage, excInnerError)
        {
        }
    }
}
