/*
 * Holds a numbered, named group of local typicals whose member list is loaded lazily through an
 * ITypicalGroupChildrenLoader. The list is created the first time Typicals, AddTypical or
 * ReloadTypicals is used, and the loader then fills it. Callers only ever see a read-only wrapper
 * over that same observable list, so they see later additions and removals. Renames are checked by
 * validation and observer approval, in the same way as a typical's name. The loader must be set
 * with SetTypicalChildrenLoader before anything triggers a load.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using PELRIMEX.Core.Observers;
using PELRIMEX.Requirements;

namespace PELRIMEX.Core.Entities
{
    public abstract class ALocalTypicalGroup : R0001, R0004, R0005, R0006, IEnumerable<ALocalTypical>, R0011, R0012, R0013
    {
        public const uint CONST_I_NAME_CHAR_LIMIT = 250;

        private string _sNumber = null;
        private string _sName = null;
        private ITypicalGroupChildrenLoader _objChildrenLoader = null;
        /// <summary>
        /// Null until first needed; the null check is what triggers initialization and the first
        /// load.
        /// </summary>
        private ObservableCollection<ALocalTypical> _lstTypicals = null;
        /// <summary>
        /// Wraps _lstTypicals, so it reflects changes to the inner list but cannot be modified by
        /// callers.
        /// </summary>
        private ReadOnlyObservableCollection<ALocalTypical> _lstReadTypicals = null;

        private List<ILocalTypicalGroupObserver> _lstObservers = new List<ILocalTypicalGroupObserver>();

        public ALocalTypicalGroup(string sNumber, string sName)
        {
            _sNumber = sNumber;
            _sName = sName;
        }

        /// <summary>
        /// Recreating the lists drops the old collection, so anyone holding the previous read-only
        /// wrapper stops seeing updates.
        /// </summary>
        internal void InitializeTypicalList()
        {
            _lstTypicals = new ObservableCollection<ALocalTypical>();
            _lstReadTypicals = new ReadOnlyObservableCollection<ALocalTypical>(_lstTypicals);
        }

        public static bool IsValidName(string sName)
        {
            if (sName == null || sName.Trim().Length == 0 || sName.Length > CONST_I_NAME_CHAR_LIMIT)
            {
                return false;
            }

            return true;
        }
        #region ITYPICALGROUP METHODS

        public void AttachObserver(ILocalTypicalGroupObserver objObserver)
        {
            if (!_lstObservers.Contains(objObserver))
            {
                _lstObservers.Add(objObserver);
            }
        }

        public void DetachObserver(ILocalTypicalGroupObserver objObserver)
        {
            if (_lstObservers.Contains(objObserver))
            {
                _lstObservers.Remove(objObserver);
            }
        }

        /// <summary>
        /// Goes through Typicals, so checking an unloaded group triggers its first load.
        /// </summary>
        public bool HasTypicals()
        {
            return Typicals.Count > 0;
        }

        public void SetTypicalChildrenLoader(ITypicalGroupChildrenLoader objChildrenLoader)
        {
            _objChildrenLoader = objChildrenLoader;
        }

        public void ReloadTypicals()
        {
            ReloadTypicals(true);
        }

        /// <summary>
        /// Unlike AddTypical and the Typicals getter, this does not reload right after creating the
        /// list; DoReloadTypicals below does the single load.
        /// </summary>
        public void ReloadTypicals(bool bUseCache)
        {
            if (_lstTypicals == null)
            {
                InitializeTypicalList();
            }

            DoReloadTypicals(bUseCache);
        }

        protected void DoReloadTypicals()
        {
            DoReloadTypicals(true);
        }

        /// <summary>
        /// Clears first, so the list is momentarily empty and observers of the collection see a
        /// reset before the loader adds items. Uses the loader directly, which therefore must not
        /// be null.
        /// </summary>
        protected void DoReloadTypicals(bool bUseCache)
        {
            _lstTypicals.Clear();
            _objChildrenLoader.LoadLocalTypicals(this, _lstTypicals, bUseCache);
        }

        /// <summary>
        /// An unloaded group is loaded before the new typical is appended. This keeps the added
        /// item from being the only member until the next reload.
        /// </summary>
        internal void AddTypical(ALocalTypical objTypical)
        {
            if (_lstTypicals == null)
            {
                InitializeTypicalList();
                DoReloadTypicals();
            }

            _lstTypicals.Add(objTypical);
        }

        /// <summary>
        /// If the list was never loaded, there is nothing to remove and the call does nothing.
        /// </summary>
        internal void RemoveTypical(ALocalTypical objTypical)
        {
            if (_lstTypicals != null)
                _lstTypicals.Remove(objTypical);
        }

        public string Name
        {
            get
            {
                return _sName;
            }
            // There is no check against the current name, so assigning the same name again still
            // asks observers for approval and notifies them.
            set
            {
                if (IsValidName(value))
                {
                    bool bOK = true;
                    foreach (ILocalTypicalGroupObserver objObserver in _lstObservers)
                    {
                        bOK = bOK && objObserver.CanChangeName(this, value);
                    }

                    if (bOK)
                    {
                        string sOldName = _sName;
                        _sName = value;

                        foreach (ILocalTypicalGroupObserver objObserver in _lstObservers)
                        {
                            objObserver.NameChanged(this, sOldName);
                        }
                    }
                    else
                    {
                        foreach (ILocalTypicalGroupObserver objObserver in _lstObservers)
                        {
                            objObserver.ErrorGroupNameAlreadyExists(this, value);
                        }
                    }
                }
                else
                {
                    foreach (ILocalTypicalGroupObserver objObserver in _lstObservers)
                    {
                        objObserver.ErrorInvalidGroupNewName(this, value);
                    }
                }
            }
        }

        public string Number
        {
            get
            {
                return _sNumber;
            }
        }

        /// <summary>
        /// The first access creates the list and loads it with caching enabled; later accesses
        /// return the same wrapper without reloading.
        /// </summary>
        public ReadOnlyObservableCollection<ALocalTypical> Typicals
        {
            get
            {
                if (_lstTypicals == null)
                {
                    InitializeTypicalList();
                    DoReloadTypicals();
                }

                return _lstReadTypicals;
            }
        }
        #endregion

        #region IENUMERABLE IMPLEMENTATION
        /// <summary>
        /// Enumerating an unloaded group triggers its first load through Typicals.
        /// </summary>
        public IEnumerator<ALocalTypical> GetEnumerator()
        {
            return Typicals.GetEnumerator();
        }
        #endregion

        #region IEnumerable Members

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return Typicals.GetEnumerator();
        }
        #endregion
    }
}
