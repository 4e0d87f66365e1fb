/*
 * Mirrors the membership of Active Directory groups into the project's groups of the same name.
 * All project users are first read into a list and into a dictionary keyed by lower-cased
 * username. Every group synchronized afterwards shares these two caches, which grow as new users
 * are added to the project. For each group, members that came from Active Directory but are no
 * longer in the directory group are removed. Directory members missing from the project group are
 * added, and the project user is created first when no user has that username. Project must be set
 * before any synchronization.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using Elnenor.MAM.Services;
using Elnenor.Win32.Network;

namespace Elnenor.Library
{
    public class MtsActiveDirectorySynchronizer
    {
        public MLProject Project { get; set; }
        public string DefaultDomainName { get; set; }
        public bool IncludeSubGroupUsers { get; set; }

        /// <summary>
        /// Filled by prepareAllUsersList and reused across groups; users added to the project
        /// during one sync are appended to this list and to m_AllUsersDict.
        /// </summary>
        private List<CasUser> m_AllUsers;
        /// <summary>
        /// Holds the groups flagged IsFromActiveDirectory, as read by the last SyncAllGroupsUsers
        /// call.
        /// </summary>
        private List<CasGroup> m_ProjectADGroups;
        /// <summary>
        /// Holds the same users as m_AllUsers keyed by lower-cased username, so lookups ignore
        /// case; it must stay in step with m_AllUsers.
        /// </summary>
        private Dictionary<string, CasUser> m_AllUsersDict;

        /// <summary>
        /// Needs m_AllUsers to be filled by a synchronization call first, otherwise it throws
        /// NullReferenceException. A line break precedes each user line, so the file starts with an
        /// empty line, and an existing file in the application data folder is overwritten.
        /// </summary>
        public void ExportAllUsers()
        {
            StringBuilder sb = new StringBuilder();

            for (int i = 0; i < m_AllUsers.Count; i++)
            {
                CasUser user = m_AllUsers[i];
                sb.AppendLine();
                sb.Append(string.Format("FullName: {0}, ID:{1}, Username:{2}", user.FullName, user.UserID, user.Username));
            }

            System.IO.File.WriteAllText(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\MAM Users.txt", sb.ToString());
        }

        /// <summary>
        /// The file name is built from the group name, and Index is the user's position in
        /// GroupUsers at the time of the export.
        /// </summary>
        public void ExportGroupUsers(CasGroup group)
        {
            StringBuilder sb = new StringBuilder();

            for (int i = 0; i < group.GroupUsers.Count; i++)
            {
                CasUser user = group.GroupUsers[i];
                sb.AppendLine();
                sb.Append(string.Format("FullName: {0}, ID:{1}, Username:{2}, Index: {3}", user.FullName, user.UserID, user.Username, i));
            }

            System.IO.File.WriteAllText(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\" + group.GroupName + "_Group Users.txt", sb.ToString());
        }

        /// <summary>
        /// Reloads the user caches from the database on every call, then synchronizes each
        /// directory-backed group in turn. A failing group is logged inside SyncGroupUsers and the
        /// loop moves on, but errors while filling the caches are not caught here.
        /// </summary>
        public void SyncAllGroupsUsers()
        {
            prepareAllUsersList();

            m_ProjectADGroups = getProjectADGroups();
            for (int i = 0; i < m_ProjectADGroups.Count; i++)
                syncGroupUsers(m_ProjectADGroups[i]);
        }

        private List<CasUser> getProjectUsers()
        {
            var users = new CasUserCollection();
            // get all users from DATABASE 
            Project.Database.UsersGetAll(users);

            var casUsers = new List<CasUser>(users.Count);
            for (int i = 0; i < users.Count; i++)
            {
                casUsers.Add(users[i]);
            }

            return casUsers;
        }

        private List<CasGroup> getProjectADGroups()
        {
            // get all groups from DATABASE
            var groups = new CasGroupCollection();
            Project.Database.GroupsGetAll(groups, false);

            var groupsList = new List<CasGroup>(groups.Count);
            for (int i = 0; i < groups.Count; i++)
            {
                // Only groups marked IsFromActiveDirectory are returned, so SyncAllGroupsUsers
                // never changes other groups.
                if (groups[i].IsFromActiveDirectory)
                    groupsList.Add(groups[i]);
            }

            return groupsList;
        }

        private void prepareAllUsersList()
        {
            m_AllUsers = getProjectUsers();
            m_AllUsersDict = new Dictionary<string, CasUser>(m_AllUsers.Count);
            for (int i = 0; i < m_AllUsers.Count; i++)
            {
                var current = m_AllUsers[i];
                // Dictionary.Add throws ArgumentException when two project users have usernames
                // that differ only by case; a null Username also throws.
                m_AllUsersDict.Add(current.Username.ToLowerInvariant(), current);
            }
        }

        /// <summary>
        /// The error and the boolean result are discarded, so failures show only in the log.
        /// </summary>
        private void syncGroupUsers(CasGroup grp)
        {
            Exception err = null;
            this.SyncGroupUsers(grp, null, null, CancellationToken.None, out err);
        }

        /// <summary>
        /// Returns true once the group has been compared and updated, and false on any exception,
        /// which is also set in error and logged. Cancellation is checked between steps and on
        /// every loop pass. It throws OperationCanceledException, which the catch turns into false,
        /// and all removals and additions made so far stay in place. addedUsers and removedUsers
        /// are optional and receive the users whose membership changed.
        /// </summary>
        public bool SyncGroupUsers(CasGroup grp, List<CasUser> addedUsers, List<CasUser> removedUsers, CancellationToken cancellation, out Exception error)
        {
            error = null;
            string domainName = null;

            try
            {
                // A direct caller may get here before SyncAllGroupsUsers, so the user caches are
                // filled lazily; caches already present are not refreshed.
                if (m_AllUsers == null)
                    prepareAllUsersList();

                cancellation.ThrowIfCancellationRequested();

                // Membership is read and changed on the project group loaded by name; grp supplies
                // only the name and domain.
                var projectGrp = Project.Database.GetGroupByName(grp.GroupName);

                domainName = string.IsNullOrEmpty(grp.DomainName) ?
                    DefaultDomainName : grp.DomainName;

                cancellation.ThrowIfCancellationRequested();

                List<CasUser> adGroupUsers = null;
                DomainInfo domain = Project.GetDomainInfo(domainName);
                cancellation.ThrowIfCancellationRequested();
                // When the project has no details for the domain, the directory is queried with a
                // DomainInfo holding just the name.
                if (domain == null)
                {
                    domain = new DomainInfo() { DomainName = domainName };
                }

                adGroupUsers = MtsActiveDirectory.GetUsersFromADGroup(grp.GroupName, domain, IncludeSubGroupUsers);
                cancellation.ThrowIfCancellationRequested();
                // get all project group users
                // this list is for faster comparison " Users who are from AD"
                var projectGroupUsers = new Dictionary<string, CasUser>(projectGrp.GroupUsers.Count);
                // Only members marked as coming from Active Directory go into this dictionary. The
                // removal pass skips the others as well, so they are never removed. A
                // case-insensitive duplicate username among these members makes Add throw, and the
                // whole sync returns false.
                for (int i = 0; i < projectGrp.GroupUsers.Count; i++)
                {
                    cancellation.ThrowIfCancellationRequested();
                    var user = projectGrp.GroupUsers[i];
                    if (user.IsFromActiveDirectory == false)
                        continue;
                    projectGroupUsers.Add(user.Username.ToLowerInvariant(), user);
                }

                // convert AD group users to dictionary where username is key
                // so the compare is faster
                var adUsers = new Dictionary<string, CasUser>(adGroupUsers.Count);
                for (int i = 0; i < adGroupUsers.Count; i++)
                {
                    cancellation.ThrowIfCancellationRequested();
                    var user = adGroupUsers[i];
                    string uname = user.Username.ToLowerInvariant();
                    // A username the directory reports more than once is kept once, and the first
                    // entry wins.
                    if (adUsers.ContainsKey(uname) == false)
                        adUsers.Add(uname, user);
                }

                // remove from group users who are not member of current AD Group
                for (int i = 0; i < projectGrp.GroupUsers.Count; i++)
                {
                    cancellation.ThrowIfCancellationRequested();
                    CasUser projectGrpUser = projectGrp.GroupUsers[i];
                    if (projectGrpUser.IsFromActiveDirectory == false)
                        continue;

                    if (adUsers.ContainsKey(projectGrpUser.Username.ToLowerInvariant()) == false)
                    {
                        // On success removeUserFromGroup also takes the user out of GroupUsers,
                        // shifting later members left. i therefore steps back to revisit the same
                        // index: with [A, B, C] and A removed, i goes to -1 and then 0, which is
                        // now B. A failed removal keeps the user and moves on.
                        if (removeUserFromGroup(projectGrpUser, projectGrp))
                        {
                            i--;

                            if (removedUsers != null)
                                removedUsers.Add(projectGrpUser);
                        }
                    }
                }

                // add non project users to AD group
                for (int i = 0; i < adGroupUsers.Count; i++)
                {
                    cancellation.ThrowIfCancellationRequested();
                    CasUser adUser = adGroupUsers[i];
                    // Users already in the project group are skipped. For the rest, an existing
                    // project user with the same username is reused, so its database UserID is the
                    // one added to the group.
                    if (projectGroupUsers.ContainsKey(adUser.Username.ToLowerInvariant()) == false)
                    {
                        CasUser projUser = null;
                        if (m_AllUsersDict.ContainsKey(adUser.Username.ToLowerInvariant()))
                        {
                            projUser = m_AllUsersDict[adUser.Username.ToLowerInvariant()];
                        }
                        else
                        {
                            // A new project user is created from the directory entry, and the user
                            // is skipped for this group if the database refuses it. On success the
                            // entry goes into both caches, so later groups reuse it instead of
                            // adding it again.
                            if (addADUserToProject(adUser) == false)
                                continue;

                            projUser = adUser;
                            m_AllUsers.Add(adUser);
                            m_AllUsersDict.Add(adUser.Username.ToLowerInvariant(), adUser);
                        }


                        // addedUsers receives the user whatever addUserToGroup returns; a failure
                        // there only shows in the log.
                        addUserToGroup(projUser, projectGrp);

                        if (addedUsers != null)
                            addedUsers.Add(projUser);
                    }

                }
            }
            catch (Exception ex)
            {
                error = ex;
                ServiceLocator.GetService<IApplicationInformer>().WriteLog("MtsActiveDirectorySynchronizer.syncGroupUsers error:" + ex.ToString());
                return false;
            }

            return true;
        }

        /// <summary>
        /// Logs the attempt and stores the directory user as a new project user, logging its
        /// details again when the database returns false.
        /// </summary>
        private bool addADUserToProject(CasUser user)
        {
            ServiceLocator.GetService<IApplicationInformer>().WriteLog("MtsActiveDirectorySynchronizer.addADUserToProject info:" + user.FullName);
            bool result = Project.Database.UserAdd(user);
            if (result == false)
            {
                ServiceLocator.GetService<IApplicationInformer>().WriteLog(
                    string.Format("MtsActiveDirectorySynchronizer.addADUserToProject failed.. Full name:{0},  User ID:{1}, UserName:{2}"
                    , user.FullName, user.UserID, user.Username));
            }
            return result;
        }

        /// <summary>
        /// The in-memory GroupUsers list changes only after the database call succeeds, keeping it
        /// in line with the stored membership.
        /// </summary>
        private bool addUserToGroup(CasUser user, CasGroup grp)
        {
            ServiceLocator.GetService<IApplicationInformer>().WriteLog("MtsActiveDirectorySynchronizer.addUserToGroup info:" + user.FullName);
            bool result = Project.Database.GroupAddUser(user.UserID, grp.GroupID);

            if (result)
                grp.GroupUsers.Add(user);
            else
            {
                ServiceLocator.GetService<IApplicationInformer>().WriteLog(
                    string.Format("MtsActiveDirectorySynchronizer.addUserToGroup failed. User name:{0}, Group Name: {1}"
                    , user.Username, grp.GroupName));
            }

            return result;
        }

        /// <summary>
        /// Works like addUserToGroup: the user leaves GroupUsers only when the database removal
        /// succeeds, and the index step in SyncGroupUsers relies on that.
        /// </summary>
        private bool removeUserFromGroup(CasUser user, CasGroup grp)
        {
            ServiceLocator.GetService<IApplicationInformer>().WriteLog("MtsActiveDirectorySynchronizer.removeUserFromGroup info:" + user.FullName);
            bool result = Project.Database.GroupRemoveUser(user.UserID, grp.GroupID);
            if (result)
                grp.GroupUsers.Remove(user);
            else
            {
                ServiceLocator.GetService<IApplicationInformer>().WriteLog(
                    string.Format("MtsActiveDirectorySynchronizer.removeUserFromGroup failed.. User name:{0}, Group Name: {1}"
                    , user.FullName, grp.GroupName));
            }

            return result;
        }
    }
}
