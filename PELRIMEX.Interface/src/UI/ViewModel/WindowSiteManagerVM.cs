/*
 * Drives a site manager window: a list of Site objects, a name and description form, and insert,
 * remove, apply and close commands. Sites are loaded and saved through SiteService hooks, and
 * closing saves the list before raising RequestClose. Apply sets SiteService.SelectingElements,
 * closes the window, and asks the OnApplySite hook for element ids to store on the selected site.
 * When the site already has elements, it asks for confirmation first, then saves again. The class
 * implements INotifyPropertyChanged itself instead of using a base class.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using PELRIMEX.Common.Interface.General.Command;
using PELRIMEX.Interface.Model;
using System.Collections.Generic;
using System.Windows;
using PELRIMEX.Interface.Services;

namespace PELRIMEX.Interface.UI.ViewModel
{
    public class WindowSiteManagerVM : INotifyPropertyChanged
    {
        #region Variables
        private string _sName;
        private string _sDescription;
        private ObservableCollection<Site> _lstSites;
        private Site _objSelectedSite;

        private RelayCommand _cmdRequestClose;
        private RelayCommand _cmdInsert;
        private RelayCommand _cmdRemove;
        private RelayCommand _cmdApply;

        #endregion Variables

        #region Constructors
        public WindowSiteManagerVM()
        {
            _sName = string.Empty;
            _sDescription = string.Empty;
            _lstSites = new ObservableCollection<Site>();
            _objSelectedSite = null;
            _cmdInsert = new RelayCommand(insert, canInsert);
            _cmdRemove = new RelayCommand(remove, canRemove);
            _cmdApply = new RelayCommand(apply, canApply);
            // The shared flag is reset to false whenever a view model is built; only apply sets it
            // to true.
            SiteService.SelectingElements = false;
        }
        #endregion Constructors

        #region Properties
        public string Name
        {
            get { return _sName; }
            set
            {
                _sName = value;
                OnPropertyChanged("Name");
            }
        }

        public string Description
        {
            get { return _sDescription; }
            set
            {
                _sDescription = value;
                OnPropertyChanged("Description");
            }
        }

        public ObservableCollection<Site> Sites
        {
            get { return _lstSites; }
            set
            {
                _lstSites = value;
                OnPropertyChanged("Sites");
            }
        }

        /// <summary>
        /// Setting a site copies its name and description into the form fields. The value must not
        /// be null because the setter reads its properties, which is why insert and remove clear
        /// _objSelectedSite directly instead.
        /// </summary>
        public Site SelectedSite
        {
            get { return _objSelectedSite; }
            set
            {
                _objSelectedSite = value;
                this.Name = _objSelectedSite.Name;
                this.Description = _objSelectedSite.Description;
                OnPropertyChanged("SelectedSite");
            }
        } 
        #endregion Properties

        #region Load Sites
        /// <summary>
        /// Replaces Sites with a new collection built from the hook's output; without a hook the
        /// list stays as it is.
        /// </summary>
        public void LoadSites()
        {
            if (SiteService.OnLoadExstensibleStorage != null)
            {
                IList<Site> lstSites = new List<Site>();

                SiteService.OnLoadExstensibleStorage(ref lstSites);

                Sites = new ObservableCollection<Site>(lstSites);
            }
        }
        #endregion Load Sites

        #region Close
        public event EventHandler RequestClose;

        public ICommand Close
        {
            get
            {
                return _cmdRequestClose
                    ?? (_cmdRequestClose = new RelayCommand(() =>
                    {
                        Cancel();
                    }));
            }
        }

        private void Cancel()
        {
            OnRequestClose();
        }

        private void OnRequestClose()
        {
            // As in the parameter dialog, the sites are saved even when the list is empty, so
            // removing every site is also stored.
            if (SiteService.OnSaveExstensibleStorage != null)
            {
                SiteService.OnSaveExstensibleStorage(_lstSites);
            }

            EventHandler handler = this.RequestClose;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
        #endregion CloseComand

        #region Insert
        public ICommand Insert
        {
            get { return _cmdInsert; }
        }

        /// <summary>
        /// The name must be non-empty and must not match an existing site under invariant-culture
        /// case-insensitive comparison; for example, "north" is refused when "North" exists.
        /// </summary>
        private Boolean canInsert()
        {
            IEnumerable<Site> lstFound = _lstSites.Where(objSite => objSite.Name.Equals(_sName, StringComparison.InvariantCultureIgnoreCase));

            return  !string.IsNullOrEmpty(Name) &&
                    lstFound.Count() == 0;
        }

        /// <summary>
        /// After adding, the form is cleared and the new site is selected. The SelectedSite setter
        /// then writes the new site's name and description back into the form, so it ends up
        /// showing the values just entered.
        /// </summary>
        private void insert()
        {
            if (canInsert())
            {
                Sites.Add(new Site(Name, Description));
                OnPropertyChanged("Sites");
                Name = string.Empty;
                Description = string.Empty;
                if (_lstSites.Count() > 0)
                {
                    SelectedSite = _lstSites.Last();
                }
                else
                {
                    _objSelectedSite = null;
                }
            }
        }
        #endregion Insert

        #region Remove
        public ICommand Remove
        {
            get { return _cmdRemove; }
        }

        private bool canRemove()
        {
            return SelectedSite != null;
        }

        /// <summary>
        /// After removal, the last remaining site becomes selected and fills the form. When none
        /// remain, the field is cleared directly and the form stays empty.
        /// </summary>
        private void remove()
        {
            if (canRemove())
            {
                _lstSites.Remove(SelectedSite);
                Name = string.Empty;
                Description = string.Empty;
                if (_lstSites.Count() > 0)
                {
                    SelectedSite = _lstSites.Last();
                }
                else
                {
                    _objSelectedSite = null;
                }
            }
        }
        #endregion Remove

        #region Apply
        public ICommand Apply
        {
            get { return _cmdApply; }
        }

        /// <summary>
        /// Apply needs a selected site.
        /// </summary>
        private bool canApply()
        {
            return _objSelectedSite != null;
        }

        /// <summary>
        /// Order matters: the flag is set and OnRequestClose saves the sites and raises
        /// RequestClose before the apply hook runs. If the site already has element ids, answering
        /// No leaves them unchanged. Otherwise its ids are replaced by the hook's list, and the
        /// sites are saved again so the new ids are stored.
        /// </summary>
        private void apply()
        {
            if (canApply())
            {
                SiteService.SelectingElements = true;
                OnRequestClose();
                if (SiteService.OnApplySite != null)
                {
                    bool bApply = false;
                    IList<object> lstObjectIds = new List<object>();
                    if (this.SelectedSite.ElementsIds.Count > 0)
                    {
                        if (MessageBox.Show(PELRIMEX.Interface.Properties.Resources.msgReplaceSite,
                                            PELRIMEX.Interface.Properties.Resources.msgSiteManagerReplaceTitle,
                                            MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                        {
                            bApply = true;
                        }
                    }
                    else
                    {
                        bApply = true;
                    }


                    if (bApply)
                    {
                        SiteService.OnApplySite(ref lstObjectIds);
                        SelectedSite.ElementsIds = lstObjectIds;

                        if (SiteService.OnSaveExstensibleStorage != null)
                        {
                            SiteService.OnSaveExstensibleStorage(_lstSites);
                        }
                    }
                }
            }
        }
        #endregion Apply

        #region Notifier
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged from a local copy of the handler; FirePropertyChanged below is
        /// the public way to do the same.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }

        public void FirePropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion Notifier
    }
}
