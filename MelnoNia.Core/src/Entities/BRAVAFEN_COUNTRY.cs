/*
 * Country entity holding a name, a description and a culture name. Clear resets all three, with
 * the culture defaulting to en-US. Copy extends the base copy with these fields. Posting requires
 * a non-blank name, while loading has no check. Each setter stores the value returned by
 * ChangedProperty.
 */
using System;
using JaldeFen.Basics.Entities;
using MelnoNia.Core.Error;
using JaldeFen.Exception;

namespace MelnoNia.Core.Entities
{
    public class BRAVAFEN_COUNTRY : OFCNETBasicEntity
    {
        #region Fields

        private string _sName;
        private string _sDescription;
        private string _sCultureName;

        #endregion

        public BRAVAFEN_COUNTRY()
        { }

        protected override void InitializeObjects()
        { }

        protected override void Clear()
        {
            this._sName = "";
            this._sDescription = "";
            // A cleared country defaults to the en-US culture rather than an empty string.
            this._sCultureName = "en-US";
        }

        /// <summary>
        /// The new modifier hides the base Copy, so only calls through a BRAVAFEN_COUNTRY reference
        /// copy the three fields; a call through a base-typed reference runs the base method.
        /// </summary>
        public new BRAVAFEN_COUNTRY Copy()
        {
            BRAVAFEN_COUNTRY objCopy = (BRAVAFEN_COUNTRY)base.Copy();

            objCopy._sName = this._sName;
            objCopy._sDescription = this._sDescription;
            objCopy._sCultureName = this._sCultureName;

            return objCopy;
        }

        protected override void CheckForLoad(BRAVAFENSessionKey objKey)
        { }

        protected override void CheckForPost(Basics.Entities.BRAVAFENSessionKey objKey)
        {
            // Whitespace counts as empty: a name of "   " trims to length 0 and is rejected.
            if (this._sName.Trim().Length == 0)
            {
                throw new BRAVAFENInvalidNameException();
            }
        }

        #region Properties

        public string Name
        {
            get { return this._sName; }
            set { this._sName = ChangedProperty(this._sName, value); }
        }

        public string Description
        {
            get { return this._sDescription; }
            set { this._sDescription = ChangedProperty(this._sDescription, value); }
        }

        public string CultureName
        {
            get { return this._sCultureName; }
            set { this._sCultureName = ChangedProperty(this._sCultureName, value); }
        }

        #endregion
    }
}
