/*
 * Signals a smart search name that is too long; the message is fixed.
 */
using System;

namespace PELRIMEX.Core.Errors
{
    public class InvalidSmartSearchNameException : Exception
    {
        public InvalidSmartSearchNameException() : base("The smart search name is too long.") { }
    }
}
