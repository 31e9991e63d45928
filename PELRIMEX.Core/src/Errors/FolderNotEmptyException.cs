/*
 * Signals that a folder still holds content; the message is fixed.
 */
using System;

namespace PELRIMEX.Core.Errors
{
    public class FolderNotEmptyException : Exception
    {
        public FolderNotEmptyException() : base("The folder is not empty.") { }
    }
}
