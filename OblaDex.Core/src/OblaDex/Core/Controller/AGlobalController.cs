/*
 * Base controller that connects the host application's document events to activity tracking, login
 * and a web service. Initialize logs in, or waits for the network to return and retries. It then
 * starts background loads of ticks and group requests, a 30-minute timer and the keyboard/mouse
 * monitor. PausePeriod and ResumePeriod compare the monitor's idle minutes with a threshold to
 * stop and restart periods on the abstract Client. Each timer tick refreshes the registry tick
 * count, saves Client through the file DAO, uploads the saved JSON clients and checks for group
 * requests. The service and session keys held here go with every web service call.
 */
namespace OblaDex.Core.Controller
{
    using PELRIMEX.Common.Interface;
    using PELRIMEX.Common.Interface.Services;
    using JaldeFen.NET.Client;
    using JaldeFen.NET.Client.NetWS;
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using System.Windows.Forms;
    using OblaDex.Core.Model;
    using OblaDex.Core.XmlDAO;
    using OblaDex.Core.XmlDAO.Interface;
    using OblaDex.Interface;
    using OblaDex.Interface.Services;
    using System.Web;
    using System.Collections;
    using OblaDex.Core.Requirements;


    public abstract class AGlobalController : IGlobalController, Requirement_2013_001, Requirement_2013_002, Requirement_2013_006, Requirement_2013_007, Requirement_2013_008, IUserDataLoader, Requirement_2013_000, Requirement_2013_003, Requirement_2013_005, Requirement_2013_009
    {

        /// <summary>
        /// Extra permission list passed to every login dialog call. GetFacebookExtraPermissions
        /// returns this same array instance.
        /// </summary>
        private readonly string[] CONST_S_FACEBOOK_EXTRA_PERMISSION = new string[]{ ",publish_stream" };

        /// <summary>
        /// Base addresses of the home and ranking pages. GetHomePageUrl and GetTicksUrl append the
        /// encoded session key as an sk query parameter when one is known.
        /// </summary>
        private const string CONST_S_HOME_URL = "http://www.app-host.example/OblaDex/Login.aspx";
        private const string CONST_S_TICKS_URL = "http://www.app-host.example/OblaDex/Ranking.aspx";

        /// <summary>
        /// Format strings for the avatar address, one with a session key and one without.
        /// GetAvatarUrlFormat picks between them.
        /// </summary>
        private const string CONST_S_AVATAR_URL_FORMAT_WITH_SESSION = "http://www.app-host.example/Access/UserAvatar.ashx?sk={0}&width={1}&height={2}";
        private const string CONST_S_AVATAR_URL_FORMAT_ANONYMOUS = "http://www.app-host.example/Access/UserAvatar.ashx?width={0}&height={1}";

        /// <summary>
        /// Used both as the first delay and as the period of _objSaveTimer, so the first save and
        /// upload happen 30 minutes after Initialize.
        /// </summary>
        private const int CONST_I_TIMER_MIN = 30;

        /// <summary>
        /// Substituted by CheckFileName for a null or empty document name.
        /// </summary>
        protected const string CONST_S_NEWFILENAME = "NewDocument";        

        public abstract void SoftwareOpened(string sClientName);

        /// <summary>
        /// Kept in a field so the timer stays referenced; a System.Threading.Timer with no live
        /// reference can be garbage collected and stop firing.
        /// </summary>
        private System.Threading.Timer _objSaveTimer;

        /// <summary>
        /// Service key from Initialize, sent as the first argument of every web service call.
        /// </summary>
        private string _sServiecKey;        
        /// <summary>
        /// Set only after a successful login, and re-read after the preferences dialog. It can be
        /// null, which makes the URL builders omit sk and makes SendClientToServer skip the upload.
        /// </summary>
        private string _sSessionKey;

        /// <summary>
        /// Owner window for the login dialog and for notifications.
        /// </summary>
        private IWin32Window _iMainWindowHandle;
        
        protected IFileDAOClient _objFileDAO;
        protected IWebServiceController _objWebServiceController;
        
        /// <summary>
        /// Separate locks for local saving and for uploading. Timer callbacks run on thread-pool
        /// threads and can overlap, so these locks keep the saves and uploads from running at the
        /// same time.
        /// </summary>
        private object _objSaveLocalLocker = new Object();
        private object _objSendToServerLocker = new Object();

        /// <summary>
        /// Pending notification stored by CreateInfoNotification and shown later by
        /// ShowPreNotification.
        /// </summary>
        private string _sTitle;
        private string _sMessage;
        private string _sImageUrl;
        private string _sNavigateUrl;

        /// <summary>
        /// Holding the instance keeps the shared low-level keyboard hook installed. The monitor's
        /// finalizer removes the hook only when the last instance is collected.
        /// </summary>
        private MonitorKeyboardMouse _objMonitorUser;

        /// <summary>
        /// The handle and key are stored before DoLogin, which needs the handle. The two
        /// BeginInvoke calls run SetTicksRegistry and CheckGroupRequest on pool threads with
        /// whatever session key exists at that moment, possibly null. This class never assigns
        /// _objWebServiceController or _objFileDAO, so both must be set before this runs.
        /// </summary>
        public virtual void Initialize(string sSourcePath, string sServiceKey, IWin32Window iMainWindowHandle)
        {
            _iMainWindowHandle = iMainWindowHandle;
            _sServiecKey = sServiceKey;

            if (IsLoggedIn() || DoLogin())
            {
                _sSessionKey = ((BRAVAFENSessionKey)NETClientController.Current.SessionInfo).Key;
            }

            AsyncSetTicksRegistryCaller eveAsyncSetTicksRegistryCaller = new AsyncSetTicksRegistryCaller(SetTicksRegistry);
            eveAsyncSetTicksRegistryCaller.BeginInvoke(null, null);

            AsyncCheckGroupRequestCaller eveAsyncCheckGroupRequestCaller = new AsyncCheckGroupRequestCaller(CheckGroupRequest);
            eveAsyncCheckGroupRequestCaller.BeginInvoke(null, null);

            _objSaveTimer = new System.Threading.Timer(new TimerCallback(OnTimerCallBack), null, new TimeSpan(0, CONST_I_TIMER_MIN, 0), new TimeSpan(0, CONST_I_TIMER_MIN, 0));
            // The idle threshold in minutes is read from the registry here and again on every
            // timer tick. Until then the field default of 5 applies.
            _iTimeIdle = ServiceRegistry.GetMinimumIdleTime();

            _objMonitorUser = new MonitorKeyboardMouse();
        }

        /// <summary>
        /// An unpaused client still has an open activity, so it is closed first and the local save
        /// then includes it. Nothing is uploaded here; uploading happens only in the timer
        /// callback.
        /// </summary>
        public void SoftwareClosed(string sClientName)
        {
            if (!Client.IsPaused)
            {                
                Client.CloseActivity();
            }
            
            SaveClientToLocal();
        }

        /// <summary>
        /// Creating and opening a document both start a new activity session in the same way.
        /// </summary>
        public virtual void ActivityCreated(string sFileName, IActivityParameter objActivityParameter)
        {
            DoNewActivitySession(sFileName, objActivityParameter);
        }

        public virtual void ActivityOpened(string sFileName, IActivityParameter objActivityParameter)
        {
            DoNewActivitySession(sFileName, objActivityParameter);
        }

        public void ActivityClosed(string sFileName)
        {
            Client.CloseActivity(sFileName);
        }

        public void ActivitySaving(string sFileName)
        {
            Client.ActivitySave(sFileName);
        }

        /// <summary>
        /// The name used to look up the session is normalised from the old file name, so an empty
        /// old name becomes "NewDocument". The new name is passed through unchanged.
        /// </summary>
        public void ActivitySavingAs(string sFileName, string sNewFileName, IActivityParameter objActivityParameter)
        {
            string sParsedNewFileName = CheckFileName(sFileName, objActivityParameter);

            Client.ActivitySavingAs(sParsedNewFileName, sNewFileName);
        }

        /// <summary>
        /// MouseMonitor runs first so that a mouse move made just now updates the last-input time.
        /// Pausing stops the current period if there is a session, and it does nothing when the
        /// client is already paused.
        /// </summary>
        public void PausePeriod()
        {
             MonitorKeyboardMouse.MouseMonitor();
             if (!Client.IsPaused)
             {
                 if (Client.CurrentActivitySession != null)
                 {
                     Client.CurrentActivitySession.CurrentPeriod.Stop();
                 }
                 Client.IsPaused = true;
             }
        }

        /// <summary>
        /// When paused, resuming happens only if input occurred within the idle threshold. When not
        /// paused, the same check can instead trigger a pause. Example with _iTimeIdle 5: last
        /// input 7 minutes ago and not paused leads to PausePeriod; last input 2 minutes ago while
        /// paused adds a period if needed and clears IsPaused.
        /// </summary>
        public void ResumePeriod()
        {
            MonitorKeyboardMouse.MouseMonitor();
            if (Client.IsPaused)
            {
                if (MonitorKeyboardMouse.GetLastIterationInMinutes() < _iTimeIdle)
                {
                    // A file opened or saved while paused already runs a period of its own.
                    if (Client.CurrentActivitySession != null && !Client.CurrentActivitySession.CurrentPeriod.IsActive)
                    {
                        Client.CurrentActivitySession.AddNewPeriod();
                    }
                    Client.IsPaused = false;
                }
            }
            else
            {
                if (MonitorKeyboardMouse.GetLastIterationInMinutes() >= _iTimeIdle)
                {
                    PausePeriod();
                }
            }
        }

        /// <summary>
        /// Uses the same threshold as ResumePeriod. With _iTimeIdle 5, 4.9 idle minutes give false
        /// and 5.0 give true.
        /// </summary>
        public bool UserIsAFK()
        {
            if (MonitorKeyboardMouse.GetLastIterationInMinutes() >= _iTimeIdle)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Passes the page address, including the session key when known, to Process.Start, which
        /// opens it in the system's default handler.
        /// </summary>
        public void ShowReport()
        {
            System.Diagnostics.Process.Start(GetHomePageUrl());            
        }

        public void ShowFriends() 
        {
            System.Diagnostics.Process.Start(GetTicksUrl());
        }

        /// <summary>
        /// The session info is read again after the dialog, and the key is cleared if the session
        /// is gone. Only the chosen group ID is saved, and only when the dialog returns
        /// preferences. Any exception, including web service failures, is logged and not rethrown.
        /// </summary>
        public void Preferences(IntPtr Handle)
        {
            try
            {
                IGroup[] arrGroups = _objWebServiceController.LoadAllGroups(_sServiecKey, _sSessionKey);
                IUserPreferences objUserPrerefences = _objWebServiceController.LoadUserPreferences(_sServiecKey, _sSessionKey);

                objUserPrerefences = WindowOblaDexController.RunPreferences(Handle, arrGroups, objUserPrerefences);

                if (NETClientController.Current.SessionInfo == null)
                    _sSessionKey = null;
                else
                    _sSessionKey = ((BRAVAFENSessionKey)NETClientController.Current.SessionInfo).Key;

                if (objUserPrerefences != null)
                {
                    _objWebServiceController.SaveUserPreferences(_sServiecKey, _sSessionKey, objUserPrerefences.GroupID);
                }
            }
            catch (Exception excError)
            {
                ServiceLogger.LogError(excError);
            }
        }

        /// <summary>
        /// Stored ticks are refreshed before the window opens. The four static service events are
        /// wired to this instance only while RunTicks runs, and are detached afterwards so no
        /// handler stays attached for a later caller.
        /// </summary>
        public void ShowTicks(IntPtr Handle)
        {
            UpdateUserTicks();

            WindowInviteFriendsService.GetFacebookFriendsWithoutOblaDexFriendship eveFacebookFriendsWithoutOblaDexFriendship = GetFacebookFriendsWithoutOblaDexFriendship;
            WindowInviteFriendsService.OnGetFacebookFriendsWithoutOblaDexFriendship += eveFacebookFriendsWithoutOblaDexFriendship;

            WindowInviteFriendsService.AddEmail eveAddEmail = InviteFriendsByEmail;
            WindowInviteFriendsService.OnAddEmail += eveAddEmail;

            WindowInviteFriendsService.GetFacebookExtraPermissions eveGetFacebookExtraPermissions = GetFacebookExtraPermissions;
            WindowInviteFriendsService.OnGetFacebookExtraPermissions += eveGetFacebookExtraPermissions;

            WindowInviteFriendsService.GetSessionKey eveGetSessionKey = GetEncodedSessionKey;
            WindowInviteFriendsService.OnGetSessionKey += eveGetSessionKey;

            WindowOblaDexController.RunTicks(Handle, this, GetTicksUrl(), GetHomePageUrl(), GetAvatarUrlFormat());

            WindowInviteFriendsService.OnGetFacebookFriendsWithoutOblaDexFriendship -= eveFacebookFriendsWithoutOblaDexFriendship;
            WindowInviteFriendsService.OnAddEmail -= eveAddEmail;
            WindowInviteFriendsService.OnGetFacebookExtraPermissions -= eveGetFacebookExtraPermissions;
            WindowInviteFriendsService.OnGetSessionKey -= eveGetSessionKey;
        }

        /// <summary>
        /// These members forward to the web service controller with the current service and session
        /// keys. They add no caching or checks of their own.
        /// </summary>
        public bool InviteFriendsByEmail(string sEmail)
        {
            return _objWebServiceController.InviteFriendsByEmail(_sServiecKey, _sSessionKey, sEmail);
        }

        public ISocialUser[] GetFacebookFriendsWithoutOblaDexFriendship()
        {
            return _objWebServiceController.GetFacebookFriendsWithoutOblaDexFriendship(_sServiecKey, _sSessionKey);
        }

        public INotification[] GetNewNotifications(DateTime dtLastCheck, int iImageWidth, int iImageHeight)
        {
            return _objWebServiceController.GetNewNotifications(_sServiecKey, _sSessionKey, dtLastCheck, iImageWidth, iImageHeight);
        }

        public IRankingItem[] GetMinimalRankingItems()
        {
            return _objWebServiceController.GetMinimalRankingItems(_sServiecKey, _sSessionKey);
        }

        public void ShowNotification(string sTitle, string sMessage, string sImageUrl, string sNavigateUrl)
        {
            WindowOblaDexController.RunNotification(sTitle, sMessage, sImageUrl, sNavigateUrl, _iMainWindowHandle);
        }

        /// <summary>
        /// Shows whatever CreateInfoNotification stored last. Before that call the fields are null.
        /// </summary>
        public void ShowPreNotification()
        {
            WindowOblaDexController.RunNotification(_sTitle, _sMessage, _sImageUrl, _sNavigateUrl, _iMainWindowHandle);
        }

        /// <summary>
        /// The sNavigateUrl argument is not stored; the home page URL with the current session key
        /// is saved in its place.
        /// </summary>
        public void CreateInfoNotification(string sTitle, string sMessage, string sImageUrl, string sNavigateUrl)
        {            
            this._sTitle = sTitle;
            this._sMessage = sMessage;
            this._sImageUrl = sImageUrl;
            this._sNavigateUrl = GetHomePageUrl();
        }

        /// <summary>
        /// There are three failure paths, and each one subscribes the NetworkOnline retry handler.
        /// With no connection the counter is left alone, so from -1 the first NetworkOnline event
        /// raises it to 0 and retries at once. A failed dialog or a missing session raises the
        /// counter to 0 first, so later events skip retries until the counter cycles back.
        /// </summary>
        private bool DoLogin()
        {
            if (!InternetConnectivityListener.HasConnection())
            {
                InternetConnectivityListener.NetworkOnline += new Action(InternetConnectivityListener_NetworkOnline);                
                return false;
            }
            if (NETInterfaceController.DoLogin(_iMainWindowHandle, CONST_S_FACEBOOK_EXTRA_PERMISSION) != DialogResult.OK)
            {
                _iTryLogginCount++;
                InternetConnectivityListener.NetworkOnline += new Action(InternetConnectivityListener_NetworkOnline);
                return false;

            }

            if (!IsLoggedIn())
            {
                _iTryLogginCount++;
                InternetConnectivityListener.NetworkOnline += new Action(InternetConnectivityListener_NetworkOnline);
                return false;
            }

            return true;
        }

        /// <summary>
        /// The counter is incremented before the test. A login is attempted only when the result is
        /// still 0 or less. Once the counter reaches 5 it goes back to -1, so a later event tries
        /// again.
        /// </summary>
        private void InternetConnectivityListener_NetworkOnline()
        {
            
            // Trace after a failed dialog, with the counter at 0: events raise it to 1, 2, 3, 4
            // and skip. At 5 the counter is set to -1 and that event also skips. The next event
            // brings it to 0 and a login is attempted.
            _iTryLogginCount++;
            if (_iTryLogginCount > 0)
            {
                if (_iTryLogginCount >= 5)
                {
                    _iTryLogginCount = -1;
                }
                return;
            }


            // On success the session key is captured, this handler is detached and the listener is
            // stopped. On failure the counter stays at 0 or below, so the same cycle of skipped
            // events starts again.
            if (NETInterfaceController.DoLogin(_iMainWindowHandle, CONST_S_FACEBOOK_EXTRA_PERMISSION) == DialogResult.OK &&
                IsLoggedIn())
            {
                _sSessionKey = ((BRAVAFENSessionKey)NETClientController.Current.SessionInfo).Key;

                InternetConnectivityListener.NetworkOnline -= new Action(InternetConnectivityListener_NetworkOnline);                
                InternetConnectivityListener.Stop();
                return;
            }
            else
            {
                if (_iTryLogginCount == 5)
                {
                    _iTryLogginCount = 0;
                }
            }
                        
        }

        /// <summary>
        /// True only when a current client controller exists and holds session info.
        /// </summary>
        private bool IsLoggedIn()
        {
            return NETClientController.Current != null &&
                   NETClientController.Current.SessionInfo != null;
        }

        /// <summary>
        /// Override point that lets derived classes use the activity parameter. The base version
        /// ignores it.
        /// </summary>
        protected virtual string CheckFileName(string sFileName, IActivityParameter objDocParameter)
        {
            return CheckFileName(sFileName);
        }

        /// <summary>
        /// Only null or "" are replaced by "NewDocument"; a whitespace-only name is kept as it is.
        /// </summary>
        private string CheckFileName(string sFileName)
        {
            string sParsedFileName = sFileName;
            if (String.IsNullOrEmpty(sFileName))
            {
                sParsedFileName = CONST_S_NEWFILENAME;
            }

            return sParsedFileName;
        }
        
        /// <summary>
        /// The parameter is validated first, then the name is normalised, and only then does the
        /// derived class create the session.
        /// </summary>
        private void DoNewActivitySession(string sFileName, IActivityParameter objActivityParameter)
        {   
            CheckActivityParameter(objActivityParameter);
            string sParsedFileName = CheckFileName(sFileName, objActivityParameter);

            AddNewActivitySession(sParsedFileName, objActivityParameter);
        }

        protected abstract void CheckActivityParameter(IActivityParameter objActivityParameter);

        protected abstract void AddNewActivitySession(string sFileName, IActivityParameter objActivityParameter);

        private void CloseCurrentActivity()
        {
            Client.CloseActivity();
        }

        /// <summary>
        /// Runs under the save lock. After a successful save, periods flagged safe to remove are
        /// dropped from memory. After a failed save, every flag is cleared so the periods that were
        /// not saved stay in memory.
        /// </summary>
        private void SaveClientToLocal()
        {
            bool bSaved;
            lock (_objSaveLocalLocker) 
            {
                bSaved = _objFileDAO.SaveClient(Client);
                if (bSaved)
                {
                    CleanMemoryInfo();
                }
                else
                {
                    MarkPeriodsIsNotSafeToRemove();
                }
            }
        }

        /// <summary>
        /// Removals are gathered first and applied after the inner loop, because removing from
        /// Periods while enumerating it would change the collection mid-loop. The list is reused
        /// and cleared for each session.
        /// </summary>
        private void CleanMemoryInfo()
        {
            IList<IPeriod> arrPeriodsToRemove = new List<IPeriod>();
            foreach (IActivitySession objActivitySession in Client.ActivitiesSessions.Values)
            {   
                arrPeriodsToRemove.Clear();
                foreach(IPeriod objPeriod in objActivitySession.Periods)
                {
                    if (objPeriod.IsSafeToRemove)
                    {
                        arrPeriodsToRemove.Add(objPeriod);
                    }
                }
                foreach (IPeriod objPeriodToRemove in arrPeriodsToRemove)
                {
                    objActivitySession.Periods.Remove(objPeriodToRemove);
                }
            }
        }

        /// <summary>
        /// After this runs, CleanMemoryInfo removes no period until something sets IsSafeToRemove
        /// again.
        /// </summary>
        private void MarkPeriodsIsNotSafeToRemove()
        {
            foreach (IActivitySession objActivitySession in Client.ActivitiesSessions.Values)
            {
                foreach (IPeriod objPeriod in objActivitySession.Periods)
                {
                    objPeriod.IsSafeToRemove = false;
                }
            }
        }

        /// <summary>
        /// An upload needs all three of the following: a connection, a non-empty session key, and a
        /// lock file that can be created. If any is missing, nothing is sent and the lock file is
        /// left alone. A backup is taken before sending. Each client that is sent has its backup
        /// cleaned, and each failure restores that client's backup. The lock file is then removed.
        /// </summary>
        private void SendClientToServer()
        {
            IList<JsonClient> arrGroupedClients;
            bool bSent;
            lock (_objSendToServerLocker)
            {
                if (InternetConnectivityListener.HasConnection() &&
                    !String.IsNullOrEmpty(_sSessionKey) &&
                    _objFileDAO.CreateLockFile())
                {
                    arrGroupedClients = _objFileDAO.LoadJsonClients();
                    _objFileDAO.CreateBackUp();
                    foreach (JsonClient objClient in arrGroupedClients)
                    {   
                        bSent = _objWebServiceController.SendClient(_sServiecKey, _sSessionKey, objClient.Json);
                        if (bSent)
                        {
                            _objFileDAO.CleanBackUp(objClient.FileName);
                        }
                        else
                        {
                            _objFileDAO.RecoverBackUp(objClient.FileName);
                        
                        }
    
                    }
                    _objFileDAO.RemoveLockFile();
                }
            }
        }
        
        public delegate void AsyncCheckGroupRequestCaller();
        public delegate void AsyncSetTicksRegistryCaller();

        /// <summary>
        /// Runs the window on a new STA thread because Windows Forms windows need a single-threaded
        /// apartment. Join blocks the caller, either a pool thread or the timer, until the window
        /// closes.
        /// </summary>
        private void CheckGroupRequest()
        {
            IGroupRequest objGroupRequest = _objWebServiceController.LoadGroupRequest(_sServiecKey, _sSessionKey);

            if (objGroupRequest != null)
            {
                Thread trdShowGroupRequest = new Thread(new ThreadStart(ShowGroupRequest));                
                trdShowGroupRequest.SetApartmentState(ApartmentState.STA);
                trdShowGroupRequest.Start();
                trdShowGroupRequest.Join();
            }  
        }

        /// <summary>
        /// The STA apartment comes from SetApartmentState in CheckGroupRequest. The request is
        /// loaded again here rather than passed in. Clicking any button marks the request as
        /// viewed. An accepted invitation is answered and also saved as the user's group
        /// preference.
        /// </summary>
        [STAThread()]
        private void ShowGroupRequest()
        {
            IGroupRequest objGroupRequest = _objWebServiceController.LoadGroupRequest(_sServiecKey, _sSessionKey);

            bool bUserWasInvited = WindowOblaDexController.ShowGroupRequest(objGroupRequest);
            bool bButtonClicked = WindowOblaDexController.AnyButtonClickedOnWindowShowGroupRequest();
            if (bButtonClicked)
            {
                _objWebServiceController.MarkGroupRequestAsViewed(_sServiecKey, _sSessionKey, objGroupRequest.Group.ID);
            }
            if (bUserWasInvited)
            {
                _objWebServiceController.ResponseInvitedGroup(_sServiecKey, _sSessionKey, objGroupRequest.Group.ID, bUserWasInvited);

                _objWebServiceController.SaveUserPreferences(_sServiecKey, _sSessionKey, objGroupRequest.Group.ID);
            } 
        }

        /// <summary>
        /// Also writes the loaded ticks to local storage through the file DAO, unlike GetUserTicks,
        /// which only returns the total.
        /// </summary>
        private void UpdateUserTicks()
        {
            ITick objUserTicks = _objWebServiceController.LoadUserTicks(_sServiecKey, _sSessionKey);
            _objFileDAO.SaveTicks(objUserTicks);
        }

        public int GetUserTicks()
        {
            ITick objUserTicks = _objWebServiceController.LoadUserTicks(_sServiecKey, _sSessionKey);
            return objUserTicks.TotalTicks;
        }

        /// <summary>
        /// Runs every 30 minutes on a pool thread. Ticks are refreshed first, the client is saved
        /// locally before the upload, and the idle threshold is reloaded last so later idle checks
        /// use the new value.
        /// </summary>
        private void OnTimerCallBack(object o)
        {
            SetTicksRegistry();

            SaveClientToLocal();

            SendClientToServer();

            CheckGroupRequest();

            _iTimeIdle = ServiceRegistry.GetMinimumIdleTime();
        }

        /// <summary>
        /// Stores the server's tick total in the registry through ServiceRegistry.
        /// </summary>
        private void SetTicksRegistry()
        {
            ServiceRegistry.SetNumberTicks(GetUserTicks());
        }

        /// <summary>
        /// Example: session key "a b" gives the home address followed by "?sk=a+b". With no key,
        /// the bare address is returned.
        /// </summary>
        private string GetHomePageUrl()
        {
            string sUrl = CONST_S_HOME_URL;
            if (!String.IsNullOrEmpty(_sSessionKey))
            {
                sUrl += string.Format("?sk={0}", HttpUtility.UrlEncode(_sSessionKey));
            }

            return sUrl;
        }

        private string GetTicksUrl()
        {
            string sUrl = CONST_S_TICKS_URL;
            if (!String.IsNullOrEmpty(_sSessionKey))
            {
                sUrl += string.Format("?sk={0}", HttpUtility.UrlEncode(_sSessionKey));
            }

            return sUrl;
        }

        /// <summary>
        /// The result is still a format string in both cases. With a key, the sk value is filled
        /// in, and "{0}" and "{1}" are put back for width and height. UrlEncode turns any braces in
        /// the key into percent escapes, so a later string.Format sees only those two placeholders.
        /// </summary>
        private string GetAvatarUrlFormat()
        {
            string sUrl = CONST_S_AVATAR_URL_FORMAT_ANONYMOUS;
            if (!String.IsNullOrEmpty(_sSessionKey))
            {
                sUrl = string.Format(CONST_S_AVATAR_URL_FORMAT_WITH_SESSION, 
                    HttpUtility.UrlEncode(_sSessionKey), "{0}", "{1}");
            }

            return sUrl;
        }

        public String[] GetFacebookExtraPermissions()
        {
            return CONST_S_FACEBOOK_EXTRA_PERMISSION;
        }

        #region IUserDataLoader Members

        /// <summary>
        /// Subscribers first get the cached stats right away, if any exist, and then the async load
        /// runs. This pattern is shared by the three Begin methods.
        /// </summary>
        void IUserDataLoader.BeginLoadStats()
        {
            if (_objCurrentStats != null && OnStatsLoaded != null)
            {
                OnStatsLoaded(_objCurrentStats);
            }
            LoadAsyncWithServiceAndSession<IStats>(_objWebServiceController.LoadUserStats, OnStatsLoaded, 
                objNewValue => _objCurrentStats = objNewValue);            
        }

        void IUserDataLoader.BeginLoadTicks()
        {
            if (_objCurrentTicks != null && OnTicksLoaded != null)
            {
                OnTicksLoaded(_objCurrentTicks);
            }
            LoadAsyncWithServiceAndSession<ITick>(_objWebServiceController.LoadUserTicks, OnTicksLoaded,
                objNewValue => _objCurrentTicks = objNewValue);
        }

        void IUserDataLoader.BeginLoadActivityReports()
        {
            if (_arrCurrentActivityReports != null && OnActivityReportsLoaded != null)
            {
                OnActivityReportsLoaded(_arrCurrentActivityReports);
            }
            LoadAsyncWithServiceAndSession<IActivityReport[]>(_objWebServiceController.LoadActivityReports, OnActivityReportsLoaded,
                objNewValue => _arrCurrentActivityReports = objNewValue);
        }

        /// <summary>
        /// The keys are read when BeginInvoke is called. The completion callback runs on a pool
        /// thread. A non-null result replaces the cache. The event is raised even when the result
        /// is null, so handlers must accept null and marshal to the UI thread themselves.
        /// </summary>
        private void LoadAsyncWithServiceAndSession<T>(Func<string, string, T> evLoader, Action<T> evLoaded, Action<T> evSetNewValue) 
        {
            Func<string, string, T> eveLoad = new Func<string, string, T>(evLoader);
            eveLoad.BeginInvoke(_sServiecKey, _sSessionKey, delegate(IAsyncResult objResult)
            {
                if (objResult.IsCompleted)
                {
                    T objNewData = eveLoad.EndInvoke(objResult);
                    if (objNewData != null)
                    {
                        evSetNewValue(objNewData);
                        
                    }
                    
                    if (evLoaded != null)
                    {
                        evLoaded(objNewData);
                    }
                }
            }, null);

        }

        /// <summary>
        /// Private backing delegates for the explicitly implemented IUserDataLoader events. The add
        /// and remove accessors below combine handlers into these fields.
        /// </summary>
        private Action<IStats> OnStatsLoaded;
        private Action<ITick> OnTicksLoaded;
        private Action<IActivityReport[]> OnActivityReportsLoaded;

        /// <summary>
        /// Last non-null results, replayed to subscribers at the start of each Begin call.
        /// </summary>
        private IStats _objCurrentStats;
        private ITick _objCurrentTicks;
        private IActivityReport[] _arrCurrentActivityReports;
        

        event Action<IStats> IUserDataLoader.StatsLoaded
        {
            add
            {
                this.OnStatsLoaded += value;
            }

            remove
            {
                this.OnStatsLoaded -= value;
            }
        }

        event Action<ITick> IUserDataLoader.TicksLoaded
        {
            add
            {
                this.OnTicksLoaded += value;
            }

            remove
            {
                this.OnTicksLoaded -= value;
            }
        }

        event Action<IActivityReport[]> IUserDataLoader.ActivityReportsLoaded
        {
            add
            {
                this.OnActivityReportsLoaded += value;
            }

            remove
            {
                this.OnActivityReportsLoaded -= value;
            }

        }

        #endregion

        /// <summary>
        /// The same encoding as the sk parameter in the page URLs, handed to the invite window
        /// through OnGetSessionKey.
        /// </summary>
        public string GetEncodedSessionKey()
        {
            return HttpUtility.UrlEncode(_sSessionKey);
        }

        /// <summary>
        /// Derived classes supply the tracked client. Every activity, pause and save operation in
        /// this class goes through it.
        /// </summary>
        public abstract ISoftware Client { get; }        

        /// <summary>
        /// -1 means the next NetworkOnline event attempts a login. Positive values count down the
        /// skipped events described above.
        /// </summary>
        private int _iTryLogginCount = -1;
        /// <summary>
        /// Idle threshold in minutes, compared with the monitor's minutes since the last input.
        /// </summary>
        private int _iTimeIdle = 5;               
    }
}
