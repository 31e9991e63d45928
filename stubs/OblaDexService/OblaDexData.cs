// Stands in for the OblaDex web service's database: users (one per session key), the work periods they upload,
// groups and group invitations, e-mail invitations, preferences and notifications, all in memory.
// Rules the answers are computed by:
// - A period is stored once per user, file and start time, so a file sent twice counts once.
// - Ticks: 1 tick per full 15 minutes worked. Times are whole minutes. "Last week" is the 7 days up to now,
//   "max week" the best calendar week (Monday to Sunday) by start date, "total" everything.
// - Stats: worked time and activity count (one activity per file), the activity type with most time, tags 0
//   (no tags are ever posted). Activity reports: one per file, with its time.
// - Friends: registered users the caller has not invited yet. Ranking: the caller, the registered users the caller
//   invited and the members of the caller's group, by last-week ticks, highest first.
// - Notifications: written when an upload earns ticks, when someone invites the user by e-mail and when the user
//   is invited to a group; GetNewNotifications returns those written after the last check.
using System;
using System.Collections.Generic;
using System.Linq;
using OblaDex.Core.Model;

namespace OblaDexWCF
{
    public sealed class OblaDexData
    {
        private const int CONST_I_MINUTES_PER_TICK = 15;

        private sealed class WorkPeriod
        {
            public string ClientName, FileName;
            public ActivityType Type;
            public DateTime Start, End;
        }

        private sealed class User
        {
            public int ID, GroupID;
            public string SessionKey, Name, Email;
            public readonly List<WorkPeriod> Periods = new List<WorkPeriod>();
            public readonly List<string> InvitedEmails = new List<string>();
            public readonly List<GroupRequest> GroupRequests = new List<GroupRequest>();
            public readonly List<KeyValuePair<DateTime, GenericNotification>> Notifications = new List<KeyValuePair<DateTime, GenericNotification>>();
        }

        private readonly object _objLock = new object();
        private readonly List<User> _lstUsers = new List<User>();
        private readonly List<Group> _lstGroups = new List<Group>();

        #region Set-up (what the real service got from its web site)

        /// <summary>Names a user; a session key never registered is a user named "user&lt;ID&gt;" with no e-mail.</summary>
        public int AddUser(string sSessionKey, string sName, string sEmail)
        {
            lock (_objLock)
            {
                User objUser = GetUser(sSessionKey);
                objUser.Name = sName;
                objUser.Email = sEmail;
                return objUser.ID;
            }
        }

        public int AddGroup(string sName)
        {
            lock (_objLock)
            {
                var objGroup = new Group { ID = _lstGroups.Count + 1, Name = sName, CreatedDate = DateTime.Now, ChangedDate = DateTime.Now, ExpirationDate = DateTime.Now.AddYears(1), Active = true };
                _lstGroups.Add(objGroup);
                return objGroup.ID;
            }
        }

        public void InviteToGroup(string sSessionKey, int iGroupID)
        {
            lock (_objLock)
            {
                User objUser = GetUser(sSessionKey);
                Group objGroup = _lstGroups.First(g => g.ID == iGroupID);
                objUser.GroupRequests.Add(new GroupRequest { UserID = objUser.ID, Group = objGroup, CreatedDate = DateTime.Now, Active = true });
                Notify(objUser, "Group invitation", string.Format("You were invited to the group {0}.", objGroup.Name));
            }
        }

        #endregion

        #region Operations

        public bool SaveClient(string sSessionKey, IDictionary<string, object> mapClient, string sSessionsName)
        {
            lock (_objLock)
            {
                if (!mapClient.ContainsKey(sSessionsName)) return false;
                User objUser = GetUser(sSessionKey);
                int iTicksBefore = Ticks(objUser.Periods);

                foreach (IDictionary<string, object> mapActivity in (object[])mapClient[sSessionsName])
                {
                    string sFileName = (string)mapActivity["FileName"];
                    foreach (IDictionary<string, object> mapPeriod in (object[])mapActivity["Periods"])
                    {
                        DateTime dtStart = Clock(mapPeriod["StartDate"]);
                        if (objUser.Periods.Any(p => p.FileName == sFileName && p.Start == dtStart)) continue;
                        objUser.Periods.Add(new WorkPeriod
                        {
                            ClientName = (string)mapClient["ClientName"], FileName = sFileName,
                            Type = (ActivityType)(int)mapActivity["ActivityType"], Start = dtStart, End = Clock(mapPeriod["EndDate"])
                        });
                    }
                }

                int iEarned = Ticks(objUser.Periods) - iTicksBefore;
                if (iEarned > 0) Notify(objUser, "Ticks", string.Format("You earned {0} ticks.", iEarned));
                return true;
            }
        }

        public Group[] LoadAllGroups()
        {
            lock (_objLock) return _lstGroups.Where(g => g.Active).ToArray();
        }

        public UserPreferences LoadUserPreferences(string sSessionKey)
        {
            lock (_objLock) return new UserPreferences { GroupID = GetUser(sSessionKey).GroupID };
        }

        /// <summary>0 means no group; any other ID must be a known group.</summary>
        public bool SaveUserPreferences(string sSessionKey, int iGroupID)
        {
            lock (_objLock)
            {
                if (iGroupID != 0 && !_lstGroups.Any(g => g.ID == iGroupID)) return false;
                GetUser(sSessionKey).GroupID = iGroupID;
                return true;
            }
        }

        /// <summary>The oldest invitation not yet seen nor answered, or null.</summary>
        public GroupRequest LoadGroupRequest(string sSessionKey)
        {
            lock (_objLock) return GetUser(sSessionKey).GroupRequests.FirstOrDefault(r => r.Active && !r.Viewed);
        }

        public bool MarkGroupRequestAsViewed(string sSessionKey, int iGroupID)
        {
            lock (_objLock)
            {
                var lstRequests = GetUser(sSessionKey).GroupRequests.Where(r => r.Group.ID == iGroupID).ToList();
                lstRequests.ForEach(r => r.Viewed = true);
                return lstRequests.Count > 0;
            }
        }

        /// <summary>Closes the open invitation to that group; accepting makes it the user's group.</summary>
        public bool ResponseInvitedGroup(string sSessionKey, int iGroupID, bool bAccept)
        {
            lock (_objLock)
            {
                User objUser = GetUser(sSessionKey);
                GroupRequest objRequest = objUser.GroupRequests.FirstOrDefault(r => r.Active && r.Group.ID == iGroupID);
                if (objRequest == null) return false;
                objRequest.Active = false;
                objRequest.Viewed = true;
                if (bAccept)
                {
                    objRequest.AcceptDate = DateTime.Now;
                    objUser.GroupID = iGroupID;
                }
                return true;
            }
        }

        public Tick GetUserTicks(string sSessionKey)
        {
            lock (_objLock)
            {
                List<WorkPeriod> lstPeriods = GetUser(sSessionKey).Periods;
                var lstLastWeek = lstPeriods.Where(p => p.Start >= DateTime.Now.AddDays(-7)).ToList();
                var lstMaxWeek = lstPeriods.GroupBy(p => p.Start.Date.AddDays(-(((int)p.Start.DayOfWeek + 6) % 7)))
                    .OrderByDescending(w => Minutes(w)).FirstOrDefault();
                var lstBest = lstMaxWeek == null ? new List<WorkPeriod>() : lstMaxWeek.ToList();
                return new Tick
                {
                    LastWeekTime = Minutes(lstLastWeek), LastWeekTicks = Ticks(lstLastWeek),
                    MaxWeekTime = Minutes(lstBest), MaxWeekTicks = Ticks(lstBest),
                    TotalTime = Minutes(lstPeriods), TotalTicks = Ticks(lstPeriods)
                };
            }
        }

        public Stats GetUserStats(string sSessionKey)
        {
            lock (_objLock)
            {
                List<WorkPeriod> lstPeriods = GetUser(sSessionKey).Periods;
                var objMostUsed = lstPeriods.GroupBy(p => p.Type).OrderByDescending(t => Minutes(t)).FirstOrDefault();
                return new Stats
                {
                    WorkedTime = Worked(lstPeriods), WorkedTimeValue = Minutes(lstPeriods),
                    TotalActivities = lstPeriods.Select(p => p.FileName).Distinct().Count(),
                    TotalTags = 0, MostUsedActivity = objMostUsed == null ? null : objMostUsed.Key.ToString()
                };
            }
        }

        public ActivityReport[] GetActivityReports(string sSessionKey)
        {
            lock (_objLock)
            {
                User objUser = GetUser(sSessionKey);
                var lstClients = objUser.Periods.Select(p => p.ClientName).Distinct().ToList();
                return objUser.Periods.GroupBy(p => p.FileName).Select((f, i) =>
                {
                    TimeSpan objWorked = Worked(f);
                    return new ActivityReport
                    {
                        ID = i + 1, UserID = objUser.ID, ClientVersionID = lstClients.IndexOf(f.First().ClientName) + 1,
                        ActivityType = f.First().Type, Name = f.Key, GroupID = objUser.GroupID, Active = true,
                        CreatedDate = f.Min(p => p.Start), LastModifiedDate = f.Max(p => p.End),
                        WorkedTime = objWorked, WorkedTimeValue = Minutes(f),
                        TotalTimeText = string.Format("{0:00}:{1:00}", (int)objWorked.TotalHours, objWorked.Minutes)
                    };
                }).ToArray();
            }
        }

        /// <summary>False for a text that is not an e-mail address; an invited registered user is notified.</summary>
        public bool InviteFriendsByEmail(string sSessionKey, string sEmail)
        {
            lock (_objLock)
            {
                if (string.IsNullOrEmpty(sEmail) || sEmail.IndexOf('@') < 1) return false;
                User objUser = GetUser(sSessionKey);
                if (!objUser.InvitedEmails.Contains(sEmail, StringComparer.OrdinalIgnoreCase)) objUser.InvitedEmails.Add(sEmail);
                foreach (User objInvited in _lstUsers.Where(u => string.Equals(u.Email, sEmail, StringComparison.OrdinalIgnoreCase)))
                {
                    Notify(objInvited, "Friend invitation", string.Format("{0} invited you to OblaDex.", objUser.Name));
                }
                return true;
            }
        }

        public SocialUser[] ListAvailableFacebookFriends(string sSessionKey)
        {
            lock (_objLock)
            {
                User objUser = GetUser(sSessionKey);
                return _lstUsers.Where(u => u != objUser && !string.IsNullOrEmpty(u.Email) && !objUser.InvitedEmails.Contains(u.Email, StringComparer.OrdinalIgnoreCase))
                    .Select(u => new SocialUser { UserID = u.ID, Name = u.Name, Email = u.Email }).ToArray();
            }
        }

        public GenericNotification[] GetNewNotifications(string sSessionKey, DateTime dtLastCheck)
        {
            lock (_objLock) return GetUser(sSessionKey).Notifications.Where(n => n.Key > dtLastCheck).Select(n => n.Value).ToArray();
        }

        /// <summary>Rows as 012's RankingItem: RankingID is the place, CurrentTicks the last-week ticks.</summary>
        public object[] GetMinimalRankingItems(string sSessionKey)
        {
            lock (_objLock)
            {
                User objUser = GetUser(sSessionKey);
                return _lstUsers.Where(u => u == objUser
                        || objUser.InvitedEmails.Contains(u.Email ?? string.Empty, StringComparer.OrdinalIgnoreCase)
                        || (objUser.GroupID != 0 && u.GroupID == objUser.GroupID))
                    .Select(u => new { User = u, Ticks = GetUserTicks(u.SessionKey) })
                    .OrderByDescending(r => r.Ticks.LastWeekTicks)
                    .Select((r, i) => (object)new
                    {
                        RankingID = i + 1, User = new { r.User.ID, r.User.Name, r.User.Email },
                        CurrentTicks = r.Ticks.LastWeekTicks, r.Ticks.MaxWeekTicks, r.Ticks.TotalTicks
                    }).ToArray();
            }
        }

        #endregion

        private User GetUser(string sSessionKey)
        {
            User objUser = _lstUsers.FirstOrDefault(u => u.SessionKey == sSessionKey);
            if (objUser == null)
            {
                objUser = new User { ID = _lstUsers.Count + 1, SessionKey = sSessionKey };
                objUser.Name = "user" + objUser.ID;
                _lstUsers.Add(objUser);
            }
            return objUser;
        }

        private static void Notify(User objUser, string sTitle, string sMessage)
        {
            objUser.Notifications.Add(new KeyValuePair<DateTime, GenericNotification>(DateTime.Now, new GenericNotification { Title = sTitle, Message = sMessage }));
        }

        /// <summary>012 writes its local clock labelled UTC; it is kept as that clock.</summary>
        private static DateTime Clock(object objDate)
        {
            return DateTime.SpecifyKind((DateTime)objDate, DateTimeKind.Unspecified);
        }

        private static TimeSpan Worked(IEnumerable<WorkPeriod> lstPeriods)
        {
            return TimeSpan.FromTicks(lstPeriods.Sum(p => (p.End - p.Start).Ticks));
        }

        private static int Minutes(IEnumerable<WorkPeriod> lstPeriods)
        {
            return (int)Worked(lstPeriods).TotalMinutes;
        }

        private static int Ticks(IEnumerable<WorkPeriod> lstPeriods)
        {
            return Minutes(lstPeriods) / CONST_I_MINUTES_PER_TICK;
        }
    }
}
