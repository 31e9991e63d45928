/*
 * Signals an item asked of a folder that doesn't hold it.
 */
using System;

namespace PELRIMEX.Core.Errors
{
    public class ItemDoesNotExistsInFolderException : Exception
    {
        public ItemDoesNotExistsInFolderException() : base("The item is not in the folder.") { }
    }
}
