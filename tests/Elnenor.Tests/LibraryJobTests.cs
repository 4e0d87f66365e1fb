using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using Elnenor.Library;
using Elnenor.Library.Enums;
using Elnenor.Library.Tasks;
using System.Windows.Forms;
using Elnenor.MAM.Services;
using Moq;
using Xunit;

namespace Elnenor.Tests
{
    /// <summary>The jobs of the Library above the database, on a PostgreSQL project (PgProject).</summary>
    public class LibraryJobTests
    {
        /// <summary>
        /// Adds a field under the project's root field. Names[0] is the field's first name, and
        /// FieldAdd must succeed.
        /// </summary>
        static CasField AddField(PgProject p, string name, CasFieldType type)
        {
            CasField field = new CasField { GUID = Guid.NewGuid().ToString(), ParentFieldID = p.Project.RootField.ID, Type = type };
            field.Names[0] = name;
            Assert.True(p.Db.FieldAdd(field));
            return field;
        }

        /// <summary>Starts a stand-in server of stubs/ on a free port of 127.0.0.1 (its first argument).</summary>
        static System.Diagnostics.Process StartServer(string exe, string arguments, out int port)
        {
            // Port 0 makes the system pick a free port. The listener is stopped again so the
            // server can bind that port.
            System.Net.Sockets.TcpListener free = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            free.Start();
            port = ((System.Net.IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            // Runs the executable from the test output folder under mono, with the port as its
            // first argument and the given arguments after it.
            System.Diagnostics.Process server = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("mono",
                "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, exe) + "\" " + port + " " + arguments) { UseShellExecute = false, RedirectStandardOutput = true });
            // ReadLine blocks until the server prints its first line. Anything but "listening",
            // including null when the process exits, kills it and fails the test.
            string first = server.StandardOutput.ReadLine();
            if (first != "listening")
            {
                server.Kill();
                throw new InvalidOperationException(exe + " did not start: " + first);
            }
            return server;
        }

        [Fact]
        public void MetadataOfEachValueTypeListFieldsAndAutoNumbers()
        {
            using (PgProject p = new PgProject())
            {
                CasField text = AddField(p, "Summary", CasFieldType.Text);
                CasField number = AddField(p, "Takes", CasFieldType.Number);
                CasField money = AddField(p, "Cost", CasFieldType.Decimal);
                CasField flag = AddField(p, "Approved", CasFieldType.Boolean);
                CasField date = AddField(p, "Shot on", CasFieldType.Date);
                CasField time = AddField(p, "Length", CasFieldType.Time);
                CasField auto = AddField(p, "Tape number", CasFieldType.AutoNumber);
                CasField who = AddField(p, "Person", CasFieldType.String);
                CasField role = AddField(p, "Role", CasFieldType.String);
                CasField credits = AddField(p, "Credits", CasFieldType.List);
                // The list field's columns are named by a comma-separated list of field IDs: the
                // person, then the role.
                p.Db.FieldPropertiesSet(credits.ID, MtsProjectPropertyKeys.ListTypeFieldColums, who.ID + "," + role.ID);
                // Reloads the project's fields so that the ones just added through Db can be found
                // with FindField.
                p.Project.LoadProjectFields();
                // The auto number starts at 100 and steps by 5, so the first saved asset gets 100
                // and the second 105.
                Assert.NotNull(p.Db.AutoNumberCreate(auto.ID, 100, 5));

                CasObject first = p.Add("Clip 1", CasObjectType.Asset);
                CasObject second = p.Add("Clip 2", CasObjectType.Asset);
                first.Metadata.AddItem(text.ID, "harbour at night");
                first.Metadata.AddItem(number.ID, 3);
                first.Metadata.AddItem(money.ID, 12.5m);
                first.Metadata.AddItem(flag.ID, true);
                first.Metadata.AddItem(date.ID, new DateTime(2020, 5, 17));
                first.Metadata.AddItem(time.ID, new CasTimeCode("00:01:02.00"));
                // The value is null because the number is given on save, in the order the objects
                // are saved.
                first.Metadata.AddItem(auto.ID, null);
                second.Metadata.AddItem(auto.ID, null);
                DataTable rows = MtsListFieldhelper.CreateDataTableFromListField(p.Project, p.Project.FindField(credits.ID));
                // Each row holds a row index first, then the person and the role columns.
                rows.Rows.Add(0, "Ann", "camera");
                rows.Rows.Add(1, "Bob", "sound");
                first.Metadata.AddItem(credits.ID, rows);
                Assert.True(first.Save());
                Assert.True(second.Save());

                CasMetadata read = p.Reload(first.ObjectID).Metadata;
                Assert.Equal("harbour at night", read.GetString(text.ID));
                Assert.Equal(3, read.GetInt(number.ID));
                // The decimal 12.5m is read back as the double 12.5.
                Assert.Equal(12.5, read.GetDouble(money.ID));
                Assert.True(read.GetBool(flag.ID));
                Assert.Equal(new DateTime(2020, 5, 17), read.GetDateTime(date.ID).Date);
                // 00:01:02.00 is 1 min 2 s = 62 s.
                Assert.Equal(62, (int)read.GetTimeCode(time.ID).TotalSeconds);
                Assert.Equal(100, read.GetLong(auto.ID));
                Assert.Equal(105, p.Reload(second.ObjectID).Metadata.GetLong(auto.ID));
                DataTable credit = (DataTable)read.GetObject(credits.ID);
                Assert.Equal(2, credit.Rows.Count);
                // The columns of the list table are named by field ID as text.
                Assert.Equal("sound", credit.Rows[1][role.ID.ToString()]);
            }
        }

        [Fact]
        public void SearchByCriteriaAndByText()
        {
            using (PgProject p = new PgProject())
            {
                CasField place = AddField(p, "Place", CasFieldType.String);
                CasField takes = AddField(p, "Takes", CasFieldType.Number);
                p.Project.LoadProjectFields();
                CasObject harbour = p.Add("Harbour", CasObjectType.Asset);
                CasObject market = p.Add("Market", CasObjectType.Asset);
                harbour.Metadata.AddItem(place.ID, "north pier");
                harbour.Metadata.AddItem(takes.ID, 7);
                market.Metadata.AddItem(place.ID, "north square");
                market.Metadata.AddItem(takes.ID, 2);
                harbour.AssetType = market.AssetType = CasObjectType.Video;
                harbour.Save();
                market.Save();

                CasSearch advanced = new CasSearch { SearchType = CasSearchType.Advanced, ProjectsToSearch = new CasObjectCollection { p.Project } };
                // Both criteria must hold. "north" matches both assets, and takes > 5 leaves only
                // Harbour (7 against 2).
                advanced.AddCriteria(p.Project.FindField(place.ID), null, CasCriteriaType.StartWith, "north", null);
                advanced.AddCriteria(p.Project.FindField(takes.ID), null, CasCriteriaType.Greater, 5, null);
                advanced.Search();
                Assert.Equal(new[] { harbour.ObjectID }, advanced.ResultList.Cast<CasObject>().Select(o => o.ObjectID));

                // the text search covers only the fields the project's simple-search settings name
                MtsSimpleSearchSettings settings = new MtsSimpleSearchSettings(p.Project);
                settings.SearchFields.Add(p.Project.FindField(place.ID));
                // Forces the full-text path even for short or plain input.
                settings.AlwaysForceFullTextSearch = true;
                settings.Save();
                CasSearch text = new CasSearch { InputText = "square", CriteriaList = new System.Collections.ArrayList(), ProjectsToSearch = new CasObjectCollection { p.Project } };
                text.Search();
                Assert.Equal(new[] { market.ObjectID }, text.ResultList.Cast<CasObject>().Select(o => o.ObjectID));
                // "market" appears only in the object name, which is not one of the search fields,
                // so nothing is found.
                text.InputText = "market";
                text.Search();
                Assert.Empty(text.ResultList);
            }
        }

        [Fact]
        public void ImportAProject3To3()
        {
            using (PgProject source = new PgProject())
            using (PgProject target = new PgProject())
            {
                CasField place = AddField(source, "Place", CasFieldType.String);
                source.Project.LoadProjectFields();
                CasCategory news = new CasCategory { ParentCategory = source.Project.ProjectRootCategory };
                news.Names[0] = "News";
                Assert.True(source.Db.CategoryAdd(news));
                Assert.True(source.Db.UserAdd(new CasUser { Username = "editor", Password = "secret", SecurityLevel = CasSecurityLevel.User }));
                CasObject bin = source.Add("Bin", CasObjectType.Bin);
                CasObject clip = source.Add("Clip", CasObjectType.Asset, bin);
                clip.Metadata.AddItem(place.ID, "north pier");
                Assert.True(clip.Save());

                // The importer reads the source from a 3.0 project file that holds the connection
                // string and the GUID. The finally block deletes the file even when the import
                // throws.
                string file = Path.Combine(Path.GetTempPath(), source.Name + ".mlp");
                CasAppOptions projectFile = new CasAppOptions(file);
                projectFile.SetValue(MtsProjectPropertyKeys.Version, "3.0");
                projectFile.SetValue(MtsProjectPropertyKeys.DbConnStr, source.Database.ConnectionString);
                projectFile.SetValue(MtsProjectPropertyKeys.GUID, source.Project.GUID);
                Assert.True(projectFile.Save());
                try
                {
                    MtsProjectImporter importer = MtsProjectImporter.CreateImporter(new ImportProjectParams
                    {
                        SourceProjectPath = file, TargetProject = target.Project, Progress = new MtsProgressArg(),
                        ImportSections = ImportableProjectSections.UsersAndGroups | ImportableProjectSections.Fields
                            | ImportableProjectSections.Categories | ImportableProjectSections.ProjectItems
                    });
                    importer.StartTransfer();
                    importer.Dispose();
                }
                finally
                {
                    File.Delete(file);
                }

                Assert.NotNull(target.Db.UserGetByUserName("editor"));
                Assert.Contains(target.Project.ProjectRootCategory.ChildCategories, c => c.Names[0] == "News");
                // The target is searched by GUID because the imported field may get another ID in
                // the target database.
                CasField imported = target.Project.FindField(place.GUID);
                // Objects are matched across projects by GUID.
                CasObject copy = target.Reload(target.Db.ObjectGet(clip.GUID).ObjectID);
                Assert.Equal("Clip", copy.ObjectName);
                Assert.Equal("north pier", copy.Metadata.GetString(imported.ID));
                // The copy's parent is the imported bin, which keeps the source bin's GUID.
                Assert.Equal(bin.GUID, target.Db.ObjectGet(target.Db.ObjectGetParentID(copy.ObjectID)).GUID);
            }
        }

        [Fact]
        public void ImportATemplate()
        {
            using (PgProject template = new PgProject())
            using (PgProject target = new PgProject())
            {
                CasField genre = AddField(template, "Genre", CasFieldType.String);
                template.Project.LoadProjectFields();
                CasObject bin = new CasObject(template.Project) { ObjectName = "Templates", ObjectType = CasObjectType.Bin, ObjectSubType = CasObjectType.TemplateBin };
                Assert.True(bin.Save());
                CasObject news = new CasObject(bin) { ObjectName = "News item", ObjectType = CasObjectType.Template };
                news.Metadata.AddItem(genre.ID, "news");
                Assert.True(news.Save());

                ObmenoTemplateImporter importer = new ObmenoTemplateImporter(new ImportProjectParams
                {
                    SourceProject = template.Project, TargetProject = target.Project, Progress = new MtsProgressArg(),
                    ImportSections = ImportableProjectSections.Fields | ImportableProjectSections.ProjectItems
                });
                importer.TransferFromTemplate();

                CasField imported = target.Project.FindField(genre.GUID);
                CasObject copy = target.Reload(target.Db.ObjectGet(news.GUID).ObjectID);
                Assert.Equal("News item", copy.ObjectName);
                Assert.Equal("news", copy.Metadata.GetString(imported.ID));
                // The template bin keeps its TemplateBin subtype in the target.
                Assert.Equal(CasObjectType.TemplateBin, target.Db.ObjectGet(bin.GUID).ObjectSubType);
            }
        }

        [Fact]
        public void ExportABin()
        {
            string folder = Path.Combine(Path.GetTempPath(), "binexport_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                using (PgProject p = new PgProject())
                {
                    p.Project.CurrentUser = new CasUser { Username = "editor", SecurityLevel = CasSecurityLevel.User };
                    string media = Path.Combine(folder, "source.mov");
                    File.WriteAllText(media, "movie");
                    CasObject bin = p.Add("Evening", CasObjectType.Bin);
                    CasObject clip = p.Add("Harbour", CasObjectType.Asset, bin);
                    clip.Metadata.AddItem(1034, media);
                    clip.Metadata.AddItem(AddField(p, "Note", CasFieldType.String).ID, "calm sea");
                    Assert.True(clip.Save());
                    // a value of a field the project doesn't define is not exported
                    Assert.True(p.Db.MetadataAdd(new CasMetadataItem(new CasField { ID = 99999, Type = CasFieldType.String }, "stray") { ObjectID = clip.ObjectID }));

                    MtsBinExporter exporter = new MtsBinExporter(bin, Path.Combine(folder, "out"), true) { CanExportFile = true, CanExportMetadata = true };
                    exporter.Export();

                    Assert.Equal(Elnenor.MAM.Enums.MtsOperationResult.Succeded, exporter.ExportResult);
                    Assert.Equal("movie", File.ReadAllText(Path.Combine(folder, "out", "Evening", "Harbour.mov")));
                    string metadata = File.ReadAllText(Path.Combine(folder, "out", "Evening", "Harbour.mov.xml"));
                    Assert.Contains("Harbour", metadata);
                    Assert.Contains("calm sea", metadata);
                    Assert.DoesNotContain("stray", metadata);

                    // export templates are kept with the project: settings, code and required files
                    MtsExportTemplateManager templates = new MtsExportTemplateManager(p.Project);
                    templates.Save(new MtsExportTemplate("Playout list", new Dictionary<string, string> { { "main.tt", "<list/>" } },
                        new Dictionary<string, byte[]> { { "logo.png", new byte[] { 1, 2 } } }) { DisallowedCharactersInFileNames = "/:", RunsForEachAsset = true });
                    MtsExportTemplate stored = templates.GetAll().Single();
                    Assert.Equal("Playout list", stored.Name);
                    Assert.Equal("/:", stored.DisallowedCharactersInFileNames);
                    Assert.True(stored.RunsForEachAsset);
                    Assert.Equal("<list/>", stored.CodeFileContents["main.tt"]);
                    Assert.Equal(new byte[] { 1, 2 }, stored.RequiredFileContents["logo.png"]);
                    templates.Remove(stored.GUID);
                    Assert.Empty(templates.GetAll());
                }
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void CreateAssignAndCompleteATask()
        {
            using (PgProject p = new PgProject())
            {
                p.Project.CurrentUser = new CasUser { UserID = "editor", Username = "editor" };
                Assert.True(p.Db.TasksAddNew(new ObmenoProjectTask { CreatorID = "boss", Title = "Cut", TaskContent = "Cut the trailer", Priority = CasTaskPriority.High, CreatedDate = DateTime.Now, DueDate = DateTime.Now.AddDays(1) }));
                // The project is new, so the task just added is the only one.
                int taskID = p.Db.TasksGetAll()[0].TaskID;
                Assert.True(p.Db.TasksAssignTask(taskID, "editor", "boss"));

                // the task manager alerts the project's user of the new task once
                List<ObmenoUserTask> alerted = null;
                // NewTaskAlert is static and may fire for other registered projects, so only
                // alerts for this project are kept.
                ObmenoNewUserTaskAlertHandler onAlert = e => { if (e.Project == p.Project) alerted = e.TaskList; };
                ObmenoTaskManager.NewTaskAlert += onAlert;
                ObmenoTaskManager.RegisterProject(p.Project);
                ObmenoTaskManager.CheckNow();
                try
                {
                    // Polls for up to 100 * 100 ms = 10 s until the task carries the AlertShown
                    // flag.
                    for (int i = 0; i < 100 && p.Db.TasksGetUserTasksByFlag("editor", MtsTaskTrackFlags.AlertShown).Count == 0; i++)
                        System.Threading.Thread.Sleep(100);
                }
                finally
                {
                    // Unregistering and unsubscribing in finally keep the static manager from
                    // holding this project or handler after the test.
                    ObmenoTaskManager.UnregisterProject(p.Project);
                    ObmenoTaskManager.NewTaskAlert -= onAlert;
                }
                Assert.Equal(taskID, alerted.Single().TaskID);
                // Once alerted, none of the editor's tasks is left with the flag None.
                Assert.Empty(p.Db.TasksGetUserTasksByFlag("editor", MtsTaskTrackFlags.None));

                Assert.True(p.Db.TasksSetTaskCompleted("editor", taskID));
                Assert.Equal(CasTaskStatus.Completed, p.Db.TasksGetAllUserTasks("editor").Single().Status);
            }
        }

        [Fact]
        public void RaiseAnswerAndCloseARequest()
        {
            Mock<IApplicationInformer> informer = new Mock<IApplicationInformer>();
            // The callback's four parameters must match RequestQuestion. It answers the dialog
            // with OK and a comment that the request then carries.
            informer.Setup(i => i.RequestQuestion(It.IsAny<object>(), It.IsAny<MtsRequestQuestionParams>(), It.IsAny<string>(), It.IsAny<string>()))
                .Callback((object sender, MtsRequestQuestionParams answer, string caption, string text) => { answer.Comment = "old footage"; answer.DialogueResult = DialogResult.OK; });
            ServiceLocator.ClearAll();
            ServiceLocator.RegisterService<IApplicationInformer>(informer.Object);
            try
            {
                using (PgProject p = new PgProject())
                {
                    CasUser editor = new CasUser { Username = "editor", Password = "x", SecurityLevel = CasSecurityLevel.User };
                    Assert.True(p.Db.UserAdd(editor));
                    CasObject asset = p.Add("Clip", CasObjectType.Asset);
                    Assert.True(p.Db.AddPermission(new CasPermission(asset.ObjectID, editor.UserID, false, true, false, false, false, false, true, false)));

                    // an editor who may not delete the clip raises a delete request instead
                    p.Project.CurrentUser = editor;
                    // With no request given, an editor's delete leaves the object in place and
                    // marks it Requested.
                    p.Project.ArchiveProject.Delete(p.Reload(asset.ObjectID), null, false);
                    Assert.NotNull(p.Db.ObjectGet(asset.ObjectID));
                    Assert.True(p.Db.ObjectGet(asset.ObjectID).StatusContains(CasObjectStatus.Requested));

                    // an administrator approves it and carries it out
                    p.Project.CurrentUser = new CasUser { Username = "admin", SecurityLevel = CasSecurityLevel.Administrator };
                    MtsRequestManager requests = new MtsRequestManager(p.Project);
                    requests.Load();
                    MtsRequest request = requests.ChildRequests.Single();
                    Assert.Equal(RequestType.Delete, request.RequestType);
                    Assert.Equal(editor.UserID, request.UserID);
                    Assert.Equal("old footage", request.Comment);
                    requests.SetStatus(request, RequestStatus.Approved);
                    // Passing the approved request with true deletes the object itself, and the
                    // request keeps its Approved status.
                    p.Project.ArchiveProject.Delete(p.Reload(asset.ObjectID), request, true);
                    Assert.Null(p.Db.ObjectGet(asset.ObjectID));
                    Assert.Equal(RequestStatus.Approved, p.Db.RequestGetByGuid(request.GUID).Status);

                    // and closes it
                    Assert.True(request.Delete());
                    requests.Load();
                    Assert.Empty(requests.ChildRequests);
                }
            }
            finally
            {
                ServiceLocator.ClearAll();
            }
        }

        [Fact]
        public void WatchAFolderAsADynamicBin()
        {
            string folder = Path.Combine(Path.GetTempPath(), "dynbin_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            ServiceLocator.ClearAll();
            ServiceLocator.RegisterService<IApplicationInformer>(new Mock<IApplicationInformer>().Object);
            ServiceLocator.RegisterService<IDynamicBinWatcherFactory>(new DefaultDynamicBinWatcherFactory());
            try
            {
                using (PgProject p = new PgProject())
                {
                    // This file exists before watching starts. The check at the end requires it to
                    // be placed in the bin too.
                    string before = Path.Combine(folder, "before.txt");
                    File.WriteAllText(before, "found by the first scan");
                    Directory.CreateDirectory(Path.Combine(folder, "news"));
                    CasObject bin = p.Add("Incoming", CasObjectType.Bin);
                    bin.ObjectSubType = CasObjectType.DynamicBin;
                    Assert.True(bin.Save());
                    p.Db.ObjectPropertiesSet(bin.GUID, "DynamicBinPath", folder);
                    // The flag is stored as a bool property of the bin.
                    p.Db.ObjectPropertiesSet(bin.GUID, "ScanOnProjectLoaded", true);

                    IDynamicBinWatcherManager watchers = p.Project.DynamicBinMngr;
                    try
                    {
                        watchers.Add(bin, folder, true);
                        watchers.StartWatching(bin);
                        string later = Path.Combine(folder, "news", "later.txt");
                        File.WriteAllText(later, "written while watched");

                        CasObject asset = null;
                        // Polls for up to 300 * 100 ms = 30 s. The assignment in the condition
                        // keeps the last lookup for the assert.
                        for (int i = 0; i < 300 && (asset = p.Db.ObjectGetByPath(later)) == null; i++)
                            System.Threading.Thread.Sleep(100);
                        Assert.NotNull(asset);
                        // The subfolder becomes an object of its own, named after the folder,
                        // between the bin and the asset.
                        CasObject news = p.Reload(p.Db.ObjectGetParentID(asset.ObjectID));
                        Assert.Equal("news", news.ObjectName);
                        Assert.Equal(bin.ObjectID, p.Db.ObjectGetParentID(news.ObjectID));
                        Assert.Equal(bin.ObjectID, p.Db.ObjectGetParentID(p.Db.ObjectGetByPath(before).ObjectID));
                    }
                    finally
                    {
                        // The watchers are disposed before the folder is deleted in the outer
                        // finally.
                        watchers.Dispose();
                    }
                }
            }
            finally
            {
                ServiceLocator.ClearAll();
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void WatchAFolderThroughTheDynamicBinService()
        {
            string folder = Path.Combine(Path.GetTempPath(), "dynbin_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            int port;
            // The service's arguments are the user and the password that the project settings
            // below give for it. It is killed in the finally block even when the test fails.
            System.Diagnostics.Process service = StartServer("DynamicBinServer.exe", "watcher secret", out port);
            ServiceLocator.ClearAll();
            ServiceLocator.RegisterService<IApplicationInformer>(new Mock<IApplicationInformer>().Object);
            ServiceLocator.RegisterService<IEventHub>(new Mock<IEventHub>().Object);
            ServiceLocator.RegisterService<IDynamicBinWatcherFactory>(new DefaultDynamicBinWatcherFactory());
            try
            {
                using (PgProject p = new PgProject())
                {
                    CasUser watcherUser = new CasUser { Username = "watcher", Password = "x", SecurityLevel = CasSecurityLevel.User };
                    Assert.True(p.Db.UserAdd(watcherUser));
                    // With RunDynamicBinsAtService set in this JSON property, the project's
                    // DynamicBinMngr is a RemoteDynamicBinWatcherManager, as asserted below.
                    p.Db.ObjectPropertiesSet(p.Project.GUID, "ProjectDynamicBinSettings", Newtonsoft.Json.JsonConvert.SerializeObject(new MtsProjectDynamicBinSettings
                        { RunDynamicBinsAtService = true, DynamicBinServiceAddress = "http://127.0.0.1:" + port, DynamicBinServiceUser = "watcher", DynamicBinServicePassword = "secret" }));
                    CasObject bin = p.Add("Incoming", CasObjectType.Bin);
                    p.Db.ObjectPropertiesSet(bin.GUID, "DynamicBinPath", folder);

                    RemoteDynamicBinWatcherManager watchers = Assert.IsType<RemoteDynamicBinWatcherManager>(p.Project.DynamicBinMngr);
                    watchers.AddProject(watcherUser);
                    Assert.True(watchers.IsProjectRegistered());
                    watchers.Add(bin, folder, true);
                    watchers.StartWatching(bin);
                    Assert.True(((IDynamicBinWatcher)watchers.AllWatchers[bin.ObjectID]).IsWatching);
                    string clip = Path.Combine(folder, "clip.txt");
                    File.WriteAllText(clip, "written while watched");

                    CasObject asset = null;
                    for (int i = 0; i < 300 && (asset = p.Db.ObjectGetByPath(clip)) == null; i++)
                        System.Threading.Thread.Sleep(100);
                    Assert.NotNull(asset);
                    Assert.Equal(bin.ObjectID, p.Db.ObjectGetParentID(asset.ObjectID));
                    // the service indexes the file once its asset is saved
                    string signature = ObmenoFileHasher.ComputeMD5Hash(clip);
                    bool indexed = false;
                    for (int i = 0; i < 100 && !(indexed = watchers.IndexFileExists(signature)); i++)
                        System.Threading.Thread.Sleep(100);
                    Assert.True(indexed);

                    // The bin is removed before the project is unregistered, and disposing comes
                    // last.
                    watchers.Remove(bin);
                    Assert.Empty(watchers.AllWatchers);
                    watchers.RemoveProject();
                    Assert.False(watchers.IsProjectRegistered());
                    watchers.Dispose();
                }
            }
            finally
            {
                service.Kill();
                ServiceLocator.ClearAll();
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void SynchronizeAnAssetFromARemoteProject()
        {
            string folder = Path.Combine(Path.GetTempPath(), "synch_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(folder, "downloads"));
            ServiceLocator.ClearAll();
            ServiceLocator.RegisterService<IApplicationInformer>(new Mock<IApplicationInformer>().Object);
            try
            {
                using (PgProject remote = new PgProject())
                using (PgProject local = new PgProject())
                {
                    // both projects come from one template, so they share their fields
                    var fields = new[] { Tuple.Create(CFields.Elnenor_Name, CasFieldType.String), Tuple.Create(CFields.Elnenor_File_LocalPath, CasFieldType.String),
                        Tuple.Create(CFields.Elnenor_Synch_Date, CasFieldType.Date), Tuple.Create(CFields.Elnenor_Synch_File_Size, CasFieldType.Number), Tuple.Create(5000, CasFieldType.String) };
                    foreach (PgProject p in new[] { remote, local })
                    {
                        foreach (var f in fields)
                            Assert.True(p.Db.FieldAddWithID(new CasField(f.Item1) { GUID = "template-field-" + f.Item1, ParentFieldID = p.Project.RootField.ID, Type = f.Item2 }));
                        p.Project.LoadProjectFields();
                    }
                    Assert.True(remote.Db.UserAdd(new CasUser { Username = "syncer", Password = "secret", SecurityLevel = CasSecurityLevel.User }));
                    string media = Path.Combine(folder, "harbour.mov");
                    File.WriteAllText(media, "movie");
                    CasObject source = remote.Add("Harbour", CasObjectType.Asset);
                    source.Metadata.AddItem(CFields.Elnenor_File_LocalPath, media);
                    source.Metadata.AddItem(CFields.Elnenor_Synch_File_Size, 5);
                    source.Metadata.AddItem(5000, "north pier");
                    Assert.True(source.Save());
                    CasObject bin = local.Add("From the harbour", CasObjectType.Bin);
                    // This local object carries the remote asset's GUID. The test reads its
                    // metadata back after synchronizing.
                    CasObject placeholder = new CasObject(bin) { GUID = source.GUID, ObjectName = "Harbour" };
                    Assert.True(placeholder.Save());

                    int port;
                    // The connection string goes as one quoted argument, with its own quotes
                    // escaped.
                    System.Diagnostics.Process server = StartServer("ElnenorRemoteServer.exe", "\"" + remote.Database.ConnectionString.Replace("\"", "\\\"") + "\"", out port);
                    try
                    {
                        SynchronizeBinProperties properties = new SynchronizeBinProperties
                        {
                            WebServiceURL = "http://127.0.0.1:" + port + "/Service.asmx", UserName = "syncer", Password = "secret",
                            LocalProjectGUID = local.Project.GUID, TempDirectory = Path.Combine(folder, "downloads"), SelectedBin = bin
                        };
                        properties.Parameters.RemoteProjectGUID = remote.Project.GUID;
                        using (MtsBinSynchronizer synchronizer = new MtsBinSynchronizer(properties))
                        {
                            synchronizer.Synchronize(new CasObjectCollection { local.Reload(placeholder.ObjectID) }, CasSynchParts.Metadata | CasSynchParts.SourceFile);
                            // Polls for up to 30 s while the status is Synching. Any status left
                            // at the end other than Finished fails.
                            for (int i = 0; i < 300 && synchronizer.AssetSynchronizer.SynchStatus == CasSynchStatus.Synching; i++)
                                System.Threading.Thread.Sleep(100);
                            Assert.Equal(CasSynchStatus.Finished, synchronizer.AssetSynchronizer.SynchStatus);
                        }
                    }
                    finally
                    {
                        // The remote server is killed even when synchronizing fails.
                        server.Kill();
                    }

                    CasMetadata read = local.Reload(placeholder.ObjectID).Metadata;
                    Assert.Equal("north pier", read.GetString(5000));
                    string downloaded = read.GetString(CFields.Elnenor_File_LocalPath);
                    // The source file is downloaded into TempDirectory, and the local path field
                    // points there.
                    Assert.Equal(Path.Combine(folder, "downloads"), Path.GetDirectoryName(downloaded));
                    Assert.Equal("movie", File.ReadAllText(downloaded));
                    Assert.NotEqual(DateTime.MinValue, read.GetDateTime(CFields.Elnenor_Synch_Date));
                }
            }
            finally
            {
                ServiceLocator.ClearAll();
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void ComputeFileSignatures()
        {
            string folder = Path.Combine(Path.GetTempPath(), "hash_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                using (PgProject p = new PgProject())
                {
                    string small = Path.Combine(folder, "small.mov");
                    File.WriteAllText(small, "movie");
                    CasObject clip = p.Add("Clip", CasObjectType.Asset);
                    MtsFileSignatureJob job = new MtsFileSignatureJob(clip.ObjectID, small, p.Project, "Clip");
                    // The worker is set on the project and disposed at the end of the using block.
                    using (p.Project.FileSignatureWorker = new MtsFileSignatureWorker()) // as the archive server does
                    using (System.Threading.ManualResetEvent done = new System.Threading.ManualResetEvent(false))
                    {
                        p.Project.FileSignatureWorker.JobCompleted += (s, j) => done.Set();
                        p.Project.FileSignatureWorker.AddJob(job);
                        // Waits for up to 10 s for JobCompleted.
                        Assert.True(done.WaitOne(10000));
                    }
                    // a file below 10 MB gets the plain MD5 of its bytes
                    using (System.Security.Cryptography.MD5 md5 = System.Security.Cryptography.MD5.Create())
                        Assert.Equal(BitConverter.ToString(md5.ComputeHash(File.ReadAllBytes(small))).Replace("-", ""), job.FileSignature);
                    // The signature is stored in the database for the clip's object.
                    Assert.Equal(clip.ObjectID, p.Db.ObjectFileSignatureExistsWithoutMetadata(job.FileSignature).ObjectID);
                }

                // a larger file is known by its length, its first and its last 5 MB
                byte[] data = new byte[12000000];
                // The fixed seed gives the same bytes on every run.
                new Random(1).NextBytes(data);
                string large = Path.Combine(folder, "large.mov");
                File.WriteAllBytes(large, data);
                string signature = ObmenoFileHasher.ComputeMD5Hash(large);
                // Byte 6,000,000 lies past the first 5 MB and before the last 5 MB under either
                // size of MB, so the signature stays the same.
                data[6000000] ^= 1;
                File.WriteAllBytes(large, data);
                Assert.Equal(signature, ObmenoFileHasher.ComputeMD5Hash(large));
                // The last byte lies within the last 5 MB, so changing it changes the signature.
                data[11999999] ^= 1;
                File.WriteAllBytes(large, data);
                string tailChanged = ObmenoFileHasher.ComputeMD5Hash(large);
                // The first byte lies within the first 5 MB, which gives a third, different
                // signature.
                data[0] ^= 1;
                File.WriteAllBytes(large, data);
                Assert.Equal(3, new[] { signature, tailChanged, ObmenoFileHasher.ComputeMD5Hash(large) }.Distinct().Count());
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }
    }
}
