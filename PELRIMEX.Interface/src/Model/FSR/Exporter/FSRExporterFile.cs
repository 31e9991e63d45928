/*
 * Abstract base that gives derived exporter file types a settable list of parameters to work from.
 */
using System.Collections.Generic;
using PELRIMEX.Interface.Model.FSR;
using PELRIMEX.Common.Interface.Classes;

namespace PELRIMEX.Interface.Model.FSR.Exporter
{
    public abstract class FSRExporterFile
    {
         
        #region Public Properties
        /// <summary>
        /// Null until Parameters is set; the property neither copies nor checks the list it is
        /// given.
        /// </summary>
        private List<ParameterModel> _lstParameters;

        /// <summary>
        /// Gets or sets the parameters.
        /// </summary>
        /// <value>
        /// The parameters.
        /// </value>
        public List<ParameterModel> Parameters
        {
            get { return this._lstParameters; }
            set { this._lstParameters = value; }
        }
        #endregion
    }
}
