/*
 * Signals a location that can't be written to; the message is fixed.
 */
using System;

namespace PELRIMEX.Core.Errors
{
    public class InvalidLocationException : Exception
    {
        public InvalidLocationException() : base("The location can't be written to.") { }
    }
}
