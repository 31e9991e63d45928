/*
 * Signals an item added to a folder that already holds it.
 */
using System;

namespace PELRIMEX.Core.Errors
{
    public class ItemAlreadyAddedToFolderException : Exception
    {
        public ItemAlreadyAddedToFolderException() : base("The item is already in the folder.") { }
    }
}
