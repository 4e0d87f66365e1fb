/*
 * Exercises ObmenoQCManager and ObmenoSecurityProvider against a PgProject database. OpenProjects
 * replaces all ServiceLocator registrations with a project-manager mock that reports the given
 * project as open and selected, plus an application-informer mock. The permission test registers
 * its event-hub and language mocks after that call, since OpenProjects would clear them. The QC
 * test hands in SizeCheckLibrary, which finishes each task on a thread of its own and raises
 * TaskCompleted; the manager then writes the outcome into the asset's metadata and properties.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Elnenor.Library;
using Elnenor.Library.Enums;
using Elnenor.MAM.Localization;
using Elnenor.MAM.Plugins;
using Elnenor.MAM.QC;
using Elnenor.MAM.Security;
using Elnenor.MAM.Services;
using Moq;
using Xunit;

namespace Elnenor.Tests
{
    /// <summary>
    /// 009's MAM services on a PostgreSQL project (PgProject), with the test as the host: it
    /// registers the project manager, event hub and language services and hands in the QC library.
    /// </summary>
    public class MamServicesTests : IDisposable
    {
        public void Dispose()
        {
            ServiceLocator.ClearAll();
        }

        /// <summary>
        /// The QC library a host plug-in hands in: a file passes when it exists and is not empty; each
        /// task completes on a thread of its own.
        /// </summary>
        private class SizeCheckLibrary : IQCLibrary, IQCLibraryExtension
        {
            /// <summary>
            /// Worker threads write this and GetReport reads it, hence the lock on every access.
            /// </summary>
            private readonly Dictionary<string, QCReport> m_Reports = new Dictionary<string, QCReport>();

            public event QCLibraryTaskHandler TaskCompleted;
            public string Name { get { return "SizeCheck"; } }
            public bool IsRunning { get; private set; }
            public void Initialize() { }
            public void Start() { IsRunning = true; }
            public void Stop() { IsRunning = false; }
            public bool CancelTask(string taskId) { return false; }
            public QCTaskInfo GetTaskInfo(string taskId) { return null; }
            public Elnenor.MAM.UI.IProjectPropertiesPage CreateSettingsPage() { return null; }
            /// <summary>
            /// Every project gets this same instance, so its reports and event are shared across
            /// projects.
            /// </summary>
            public IQCLibrary CreateLibrary(object project) { return this; }
            public void Dispose() { }

            public string AddTask(string filePath)
            {
                string id = Guid.NewGuid().ToString();
                new Thread(() =>
                {
                    // A missing or zero-length file fails with one error; any other file passes
                    // with none.
                    bool passed = File.Exists(filePath) && new FileInfo(filePath).Length > 0;
                    // The report is stored before TaskCompleted is raised, so a handler calling
                    // GetReport for this id finds it.
                    lock (m_Reports)
                        m_Reports[id] = new QCReport { IsPassed = passed, ErrorCount = passed ? 0 : 1, RawData = passed ? "size ok" : "empty or missing" };
                    // TaskCompleted is raised on the worker thread, not on the thread that called
                    // AddTask.
                    TaskCompleted(this, id);
                }).Start();
                return id;
            }

            public QCReport GetReport(string taskId)
            {
                // An unknown id makes the dictionary throw KeyNotFoundException.
                lock (m_Reports)
                    return m_Reports[taskId];
            }
        }

        private static Mock<IMLManagerBasic> OpenProjects(MLProject project)
        {
            Mock<IMLManagerBasic> manager = new Mock<IMLManagerBasic>();
            // Only calls with this project's GUID are set up; for any other GUID, Moq returns
            // false and null.
            manager.Setup(m => m.IsProjectOpen(project.GUID)).Returns(true);
            manager.Setup(m => m.GetOpenProject(project.GUID)).Returns(project);
            manager.Setup(m => m.SelectedProject).Returns(project);
            // Clearing first makes the registrations below replace, rather than add to, whatever
            // an earlier test left.
            ServiceLocator.ClearAll();
            ServiceLocator.RegisterService<IMLManagerBasic>(manager.Object);
            ServiceLocator.RegisterService<IApplicationInformer>(new Mock<IApplicationInformer>().Object);
            return manager;
        }

        [Fact]
        public void RunAQCTaskThroughTheQCManager()
        {
            using (PgProject p = new PgProject())
            {
                OpenProjects(p.Project);
                CasObject asset = p.Add("Clip", CasObjectType.Asset);
                // GetTempFileName creates an empty file, so the written text is what lets the size
                // check pass.
                string file = Path.GetTempFileName();
                File.WriteAllText(file, "essence");
                QCTaskParams job = new QCTaskParams { AssetID = asset.ObjectID, ProjectGUID = p.Project.GUID, FilePath = file };

                ObmenoQCManager qc = new ObmenoQCManager(new Mock<IPluginHost>().Object);
                // The library's Name, "SizeCheck", is what SelectedQCLibraryName picks below.
                qc.RegisterExtension(new SizeCheckLibrary());
                // QC is off until the project's settings turn it on and name the library
                Assert.Null(qc.AddTask(job));
                qc.SaveSettings(new ObmenoQCSettings { EnableQC = true, SelectedQCLibraryName = "SizeCheck", SaveReportData = true }, p.Project);

                IQCTask completed = null;
                ManualResetEventSlim done = new ManualResetEventSlim();
                // The handler is subscribed before AddTask because the library may finish on its
                // thread before AddTask returns.
                qc.TaskCompleted += (manager, task) => { completed = task; done.Set(); };
                IQCTask added = qc.AddTask(job);
                Assert.NotNull(added);
                // Wait returns false after 10 s, failing the test instead of hanging it.
                Assert.True(done.Wait(10000));
                Assert.Same(added, completed);

                Assert.Equal("Passed", p.Db.MetadataGet(asset.ObjectID, CFields.Elnenor_QC_Result).Value);
                Assert.Equal("0", p.Db.MetadataGet(asset.ObjectID, CFields.Elnenor_QC_ErrorCount).Value.ToString());
                // With SaveReportData on, the library's raw text "size ok" is kept as an object
                // property under QCRawResultKey.
                Assert.Equal("size ok", p.Db.ObjectPropertiesGet(asset.GUID, ObmenoQCManager.QCRawResultKey));
                File.Delete(file);
            }
        }

        [Fact]
        public void GrantAndCheckAnOperationPermission()
        {
            using (PgProject p = new PgProject())
            {
                OpenProjects(p.Project);
                Mock<IEventHub> events = new Mock<IEventHub>();
                ServiceLocator.RegisterService<IEventHub>(events.Object);
                Mock<ILanguageProvider> language = new Mock<ILanguageProvider>();
                // For any key in the OperationNames group, the mock returns the key itself as the
                // operation's display name.
                language.Setup(l => l.GetStatement("OperationNames", It.IsAny<string>())).Returns((string group, string key) => key);
                ServiceLocator.RegisterService<ILanguageProvider>(language.Object);
                Mock<IPluginHost> host = new Mock<IPluginHost>();
                // Returns evaluates its argument once, so every read of ServiceLocator yields this
                // same MtsServiceLocator.
                host.Setup(h => h.ServiceLocator).Returns(new MtsServiceLocator());

                CasUser archivist = new CasUser { Username = "archivist", Password = "a", SecurityLevel = CasSecurityLevel.User };
                CasUser guest = new CasUser { Username = "guest", Password = "g", SecurityLevel = CasSecurityLevel.User };
                Assert.True(p.Db.UserAdd(archivist));
                Assert.True(p.Db.UserAdd(guest));
                CasGroup archivists = new CasGroup { GroupName = "Archivists" };
                archivists.GroupUsers.Add(archivist);
                Assert.True(p.Db.GroupAddWithUsers(archivists));

                const string restore = "Archive.RestoreFromTape";
                ObmenoSecurityProvider security = new ObmenoSecurityProvider(host.Object);
                // With Deny as the default, an operation with no record for the user or the user's
                // groups is refused.
                Assert.True(security.SetSettings(p.Project, new SecurityProviderSettings { DefaultBehaviour = OperationPermissionType.Deny }));
                p.Project.CurrentUser = archivist;
                // nothing granted yet: the project's default refuses, and the refusal is published
                Assert.False(security.CheckPermissionForActionAndPulishError(null, null, restore));
                // Times.Once requires exactly one published refusal, carrying the operation and
                // the current user's name.
                events.Verify(e => e.Publish(It.Is<SecurityCheckError>(x => x.OperationId == restore && x.UserName == "archivist")), Times.Once());

                security.SetGroupPermissions(p.Project, archivists.GroupID, new List<OperationPermissionRecord>
                {
                    new OperationPermissionRecord { OperationID = restore, PrincipalID = archivists.GroupID, PermissionType = OperationPermissionType.Allow }
                });
                // The archivist is allowed through the group grant; the guest, outside the group,
                // falls back to the Deny default.
                Assert.True(security.CheckPermissionForActionAndPulishError(null, null, restore));
                p.Project.CurrentUser = guest;
                Assert.False(security.CheckPermissionForActionAndPulishError(null, null, restore));

                // a user's own Deny and the group's Allow: the settings' precedence (Deny) wins,
                // also when an administrator asks about that user
                p.Project.CurrentUser = new CasUser { Username = "admin", SecurityLevel = CasSecurityLevel.Administrator };
                security.SetUserPermissions(p.Project, archivist.UserID, new List<OperationPermissionRecord>
                {
                    new OperationPermissionRecord { OperationID = restore, PrincipalID = archivist.UserID, PermissionType = OperationPermissionType.Deny }
                });
                // Asked explicitly by user ID, the archivist's own Deny outranks the group's
                // Allow.
                Assert.Equal(OperationPermissionType.Deny, security.GetPermissionForAction(p.Project, archivist.UserID, restore));
                // The check names no user, so it concerns the current user, the administrator, and
                // passes.
                Assert.True(security.CheckPermissionForActionAndPulishError(null, null, restore));
            }
        }
    }
}
