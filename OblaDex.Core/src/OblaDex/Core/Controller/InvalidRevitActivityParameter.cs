/*
 * Exception RevitController throws when the activity parameter is null or of another type; Message
 * always returns the same fixed text.
 */
using System;

namespace OblaDex.Core.Controller
{ 
    #region ENUM
    #endregion

    #region ABSTRACT_CLASS
    #endregion

    #region CLASSES
    public class InvalidRevitActivityParameter : Exception
    {
        private const string CONST_S_INVALID_PARAMETER_MESSAGE = "IActivityParameter is invalid or empty";

        public override string Message { get { return CONST_S_INVALID_PARAMETER_MESSAGE; } }
    }
    #endregion
}
