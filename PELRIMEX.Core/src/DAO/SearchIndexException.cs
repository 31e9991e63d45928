/*
 * An exception that carries only a caller-supplied message, passed to the base Exception.
 */
using System;

namespace PELRIMEX.Core.DAO
{
    public class SearchIndexException : Exception
    {
        public SearchIndexException(string sMessage)
            : base(sMessage)
        {
        }
    }
}
