/*
 * Holds one local typical's number, name, description, thumbnail, project and owning group, and
 * reports every attempted change to the attached observers. Name, Description, Thumbnail and
 * Project setters first check the new value with the matching static IsValid method. If the check
 * fails, every observer gets an error callback and the field stays the same. If it passes, the
 * field is replaced and every observer is told, with the old value passed along. Name changes also
 * need every observer's approval first. Observers are held in a plain list and called in the order
 * they were attached.
 */
using System;
using System.Collections.Generic;

using PELRIMEX.Core.Observers;
using PELRIMEX.Requirements;

namespace PELRIMEX.Core.Entities
{
    public abstract class ALocalTypical : ITypical, IIDSEntity, R0027, R0009, R0002, R0004, R0005, R0010, R0013
    {
        /// <summary>
        /// Names may be at most 250 characters, counted on the untrimmed string.
        /// </summary>
        public const uint CONST_I_NAME_CHAR_LIMIT = 250;
        /// <summary>
        /// Descriptions may be at most 5000 characters; a null description is allowed.
        /// </summary>
        public const uint CONST_I_DESCRIPTION_CHAR_LIMIT = 5000;

        private string _sDescription = null;
        private string _sName = null;
        private string _sNumber = null;
        private IThumbnail _objThumbnail = null;
        private IProject _objProject = null;
        private ALocalTypicalGroup _objGroup = null;

        /// <summary>
        /// Observers are kept in attach order, which is the order they are consulted and notified
        /// in.
        /// </summary>
        private List<ILocalTypicalObserver> _lstTypicalObserver = new List<ILocalTypicalObserver>();

        /// <summary>
        /// Nothing is checked here, so limits enforced by the setters are not applied to the
        /// initial values.
        /// </summary>
        public ALocalTypical(ALocalTypicalGroup objGroup, string sNumber, string sName, string sDescription, IThumbnail objThumb, IProject objProject)
        {
            this._sName = sName;
            this._sDescription = sDescription;
            this._objThumbnail = objThumb;
            this._objProject = objProject;
            this._sNumber = sNumber;
            this._objGroup = objGroup;
        }

        /// <summary>
        /// Contains keeps an observer from being attached twice, so it is never notified twice for
        /// one change.
        /// </summary>
        public void AttachObserver(ILocalTypicalObserver objObserver)
        {
            if (!_lstTypicalObserver.Contains(objObserver))
            {
                _lstTypicalObserver.Add(objObserver);
            }
        }

        /// <summary>
        /// Detaching an observer that was never attached does nothing.
        /// </summary>
        public void DetachObserver(ILocalTypicalObserver objObserver)
        {
            if (_lstTypicalObserver.Contains(objObserver))
            {
                _lstTypicalObserver.Remove(objObserver);
            }
        }

        /// <summary>
        /// Whitespace-only names are rejected because of the Trim check. For example, "   " gives
        /// false, and a 251-character name gives false even if it has trailing spaces.
        /// </summary>
        public static bool IsValidName(string sName)
        {
            if (sName == null || sName.Trim().Length == 0 || sName.Length > CONST_I_NAME_CHAR_LIMIT)
            {
                return false;
            }

            return true;
        }

        public static bool IsValidDescription(string sDescription)
        {
            if (sDescription != null && sDescription.Length > CONST_I_DESCRIPTION_CHAR_LIMIT)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// IsValid is called on the value itself, so the value passed in must be non-null.
        /// </summary>
        public static bool IsValidThumbnail(IThumbnail objThumbnail)
        {
            return objThumbnail.IsValid();
        }

        /// <summary>
        /// Accepts every value, so the Project setter always takes its success branch.
        /// </summary>
        public static bool IsValidProject(IProject objProject)
        {
            return true;
        }
        #region ITYPICAL METHODS

        public ALocalTypicalGroup Group
        {
            get
            {
                return _objGroup;
            }
            // Internal, so only code in this assembly can move a typical to another group.
            internal set
            {
                _objGroup = value;
            }
        }

        public string Number
        {
            get
            {
                return _sNumber;
            }
        }

        public string Name
        {
            get
            {
                return _sName;
            }
            // _sName is dereferenced first, so the current name must be non-null. The comparison
            // ignores case, so renaming "Pump" to "PUMP" counts as no change: nothing happens and
            // no observer is called.
            set
            {
                if (!_sName.Equals(value, StringComparison.InvariantCultureIgnoreCase))
                {
                    if (IsValidName(value))
                    {
                        bool bOK = true;
                        foreach (ILocalTypicalObserver objObserver in _lstTypicalObserver)
                        {
                            // The && short-circuits, so once one observer refuses, the observers
                            // after it are not asked.
                            bOK = bOK && objObserver.CanChangeName(this, value);
                        }

                        if (bOK)
                        {
                            string sOldName = _sName;
                            _sName = value;

                            foreach (ILocalTypicalObserver objObserver in _lstTypicalObserver)
                            {
                                // Observers receive the old name; the new one is already readable
                                // through Name.
                                objObserver.NameChanged(this, sOldName);
                            }
                        }
                        else
                        {
                            foreach (ILocalTypicalObserver objObserver in _lstTypicalObserver)
                            {
                                // Any refusal is reported as a duplicate name, whichever observer
                                // refused.
                                objObserver.ErrorTypicalNameAlreadyExists(this, value);
                            }
                        }
                    }
                    else
                    {
                        foreach (ILocalTypicalObserver objObserver in _lstTypicalObserver)
                        {
                            objObserver.ErrorInvalidTypicalNewName(this, value);
                        }
                    }
                }
            }
        }

        public string Description
        {
            get
            {
                return _sDescription;
            }
            // Unlike Name, there is no equality check, so setting the same description again still
            // notifies observers.
            set
            {
                if (IsValidDescription(value))
                {
                    string sOldDescription = _sDescription;
                    _sDescription = value;

                    foreach (ILocalTypicalObserver objObserver in _lstTypicalObserver)
                    {
                        objObserver.DescriptionChanged(this, sOldDescription);
                    }
                }
                else
                {
                    foreach (ILocalTypicalObserver objObserver in _lstTypicalObserver)
                    {
                        objObserver.ErrorInvalidTypicalNewDescription(this, value);
                    }
                }
            }
        }

        /// <summary>
        /// Observers are notified on every successful set, even if the same thumbnail is assigned
        /// again.
        /// </summary>
        public IThumbnail Thumbnail
        {
            get
            {
                return _objThumbnail;
            }
            set
            {
                if (IsValidThumbnail(value))
                {
                    IThumbnail objOldThumbnail = _objThumbnail;
                    _objThumbnail = value;

                    foreach (ILocalTypicalObserver objObserver in _lstTypicalObserver)
                    {
                        objObserver.ThumbnailChanged(this, objOldThumbnail);
                    }
                }
                else
                {
                    foreach (ILocalTypicalObserver objObserver in _lstTypicalObserver)
                    {
                        objObserver.ErrorInvalidTypicalNewThumbnail(this, value);
                    }
                }
            }
        }

        public IProject Project
        {
            get
            {
                return _objProject;
            }
            set
            {
                if (IsValidProject(value))
                {
                    IProject objOldProject = _objProject;
                    _objProject = value;

                    foreach (ILocalTypicalObserver objObserver in _lstTypicalObserver)
                    {
                        objObserver.ProjectChanged(this, objOldProject);
                    }
                }
                else
                {
                    foreach (ILocalTypicalObserver objObserver in _lstTypicalObserver)
                    {
                        objObserver.ErrorInvalidTypicalNewProject(this, value);
                    }
                }
            }
        }
        #endregion
    }
}
