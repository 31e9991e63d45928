/*
 * Signals a shared folder name that is too long; the message is fixed.
 */
using System;

namespace PELRIMEX.Core.Errors
{
    public class InvalidSharedFolderNameException : Exception
    {
        public InvalidSharedFolderNameException() : base("The shared folder name is too long.") { }
    }
}
