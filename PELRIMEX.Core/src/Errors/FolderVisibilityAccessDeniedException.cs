/*
 * Signals a visibility change asked for on a folder that isn't a root folder; the message is
 * fixed.
 */
using System;

namespace PELRIMEX.Core.Errors
{
    public class FolderVisibilityAccessDeniedException : Exception
    {
        public FolderVisibilityAccessDeniedException() : base("Only a root folder's visibility can be changed.") { }
    }
}
