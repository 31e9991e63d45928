/*
 * An Activity with solution, project and file names added, all freely settable.
 */
using System;

namespace OblaDex.Core.Model
{
    public class VisualStudioActivity : Activity
    {
        #region Constructors

        public VisualStudioActivity()
        { }

        #endregion

        #region Properties

        public String SolutionName { get; set; }
        public String ProjectName { get; set; }
        public String FileName { get; set; }

        #endregion
    }
}
