/*
 * An Activity with a file name, a family flag and a view name added, all freely settable.
 */
using System;

namespace OblaDex.Core.Model
{
    public class RevitActivity : Activity
    {
        #region Constructors

        public RevitActivity()
        { }

        #endregion

        #region Properties

        public String FileName { get; set; }
        public Boolean IsFamily { get; set; }
        public String ViewName { get; set; }

        #endregion
    }
}
