/*
 * Exception whose message is the name of its OFCNETExceptionCode value, for example
 * "CountryNotFilled". Subclasses choose the code through the internal constructor, and SetCode
 * lets derived types replace it.
 */
using System;
using JaldeFen.Exception;

namespace MelnoNia.Core.Error
{
    public class OFCNETBasicException : BRAVAFENBasicException
    {
        internal OFCNETBasicException(OFCNETExceptionCode enumErrorType)
        {
            SetCode(enumErrorType);
        }

        protected void SetCode(OFCNETExceptionCode enumErrorType)
        {
            this._sErrorMessage = Enum.GetName(typeof(OFCNETExceptionCode), enumErrorType);
        }

        public override string Message
        {
            get { return _sErrorMessage; }
        }
    }
}
