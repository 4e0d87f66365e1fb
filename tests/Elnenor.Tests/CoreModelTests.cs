using System;
using System.Collections.Generic;
using System.Linq;
using Elnenor.Library;
using Elnenor.Library.Enums;
using Xunit;

namespace Elnenor.Tests
{
    /// <summary>
    /// The rules of 009's core model that hold without a database: the object tree and its
    /// collections, the field tree with units and field security, the category tree, users,
    /// groups and object permissions.
    /// </summary>
    public class CoreModelTests
    {
        private static CasObject Bin(string name, int id = 0)
        {
            CasObject o = id > 0 ? new CasObject(id) : new CasObject();
            o.ObjectName = name;
            o.ObjectType = CasObjectType.Bin;
            o.ChildObjects = new CasObjectCollection(o);
            return o;
        }

        private static CasObject Asset(string name, int id = 0)
        {
            CasObject o = id > 0 ? new CasObject(id) : new CasObject();
            o.ObjectName = name;
            o.ObjectType = CasObjectType.Asset;
            return o;
        }

        #region object tree

        [Fact]
        public void ObjectTree_AttachMoveDetach()
        {
            MLProject project = new MLProject();
            CasObject root = Bin("root");
            root.OwnerProject = project;
            CasObject a = Bin("a");
            CasObject b = Bin("b");
            CasObject clip = Asset("clip");

            root.AttachChild(a);
            root.AttachChild(b);
            a.AttachChild(clip);

            Assert.Same(root, a.ParentObject);
            Assert.Same(project, clip.OwnerProject);
            Assert.True(clip.IsDescendantOf(root));
            Assert.Equal(2, root.ChildObjects.Count);

            // a new object is moved in memory only
            Assert.True(clip.MoveTo(b));
            Assert.Same(b, clip.ParentObject);
            Assert.DoesNotContain(clip, a.ChildObjects);
            Assert.Contains(clip, b.ChildObjects);

            // never under itself or its own descendants
            Assert.False(root.MoveTo(b));
            Assert.False(b.MoveTo(b));
            Assert.Throws<ArgumentException>(() => clip.AttachChild(b));

            Assert.True(b.DetachChild(clip));
            Assert.Null(clip.ParentObject);
            Assert.False(b.DetachChild(clip));
        }

        [Fact]
        public void ObjectTree_StoredObjectNeedsTheDatabaseToMove()
        {
            CasObject a = Bin("a", 10);
            CasObject b = Bin("b", 11);
            CasObject stored = Asset("stored", 12);
            a.AttachChild(stored);

            // no project database: the stored object stays where it is
            Assert.False(stored.MoveTo(b));
            Assert.Same(a, stored.ParentObject);
        }

        [Fact]
        public void ObjectTree_FindAndCount()
        {
            CasObject root = Bin("root", 1);
            CasObject a = Bin("a", 2);
            CasObject b = Bin("b", 3);
            root.AttachChild(a);
            root.AttachChild(b);
            a.AttachChild(Asset("x", 4));
            a.AttachChild(Asset("y", 5));
            b.AttachChild(Asset("z", 6));

            Assert.Same(a, root.FindInTree(2));
            Assert.Equal("z", root.FindInTree(6).ObjectName);
            Assert.Null(root.FindInTree(99));
            Assert.Equal(2, root.GetItemCount(false));
            Assert.Equal(5, root.GetItemCount(true));
            Assert.Equal(3, root.GetItemCount(true, CasObjectType.Asset, false));
        }

        [Fact]
        public void ObjectCollection_SortCloneFind()
        {
            MLProject project = new MLProject();
            CasObjectCollection list = new CasObjectCollection();
            CasObject a1 = Asset("a1", 1); a1.Order = 3; a1.Tag = 1;
            CasObject b1 = Bin("b1", 2); b1.Order = 1; b1.Tag = 7;
            CasObject a2 = Asset("a2", 3); a2.Order = 2; a2.Tag = 4;
            a1.OwnerProject = b1.OwnerProject = a2.OwnerProject = project;
            list.AddRange(new[] { a1, b1, a2 });

            list.SortByOrder();
            Assert.Equal(new[] { "b1", "a2", "a1" }, list.Select(o => o.ObjectName));

            list.SortByType(false);
            Assert.Equal("b1", list.Last().ObjectName);
            list.SortByType(true);
            Assert.Equal("b1", list.First().ObjectName);

            list.SortByTag();
            Assert.Equal(new[] { "b1", "a2", "a1" }, list.Select(o => o.ObjectName));

            CasObjectCollection copy = list.Clone();
            Assert.NotSame(list, copy);
            Assert.Equal(list, copy);
            copy.RemoveAt(0);
            Assert.Equal(3, list.Count);

            Assert.Same(a2, list.GetItem(3, project));
            Assert.Null(list.GetItem(3, new MLProject()));
            Assert.Null(list.GetItem(42, project));
        }

        [Fact]
        public void Object_CopyKeepsOrRenewsIdentity()
        {
            CasObject parent = Bin("parent", 1);
            CasObject original = Asset("clip", 5);
            parent.AttachChild(original);

            CasObject same = original.Copy(false, false);
            Assert.Equal(5, same.ObjectID);
            Assert.Equal(original.GUID, same.GUID);
            Assert.Equal("clip", same.ObjectName);

            CasObject fresh = original.Copy(true, false);
            Assert.Equal(0, fresh.ObjectID);
            Assert.NotEqual(original.GUID, fresh.GUID);
            Assert.True(fresh.IsAdded);
            Assert.Same(parent, fresh.ParentObject);
            Assert.DoesNotContain(fresh, parent.ChildObjects);
        }

        [Fact]
        public void Project_SettingsBackedServices()
        {
            MLProject project = new MLProject();
            Assert.Null(project.GetAIServer());
            Assert.Null(project.GetAIClient(null));
            project.ProjectInfo.SetValue("AIServerURL", "http://127.0.0.1:5001");
            project.ProjectInfo.SetValue("AIServerUserName", "ai");
            Assert.Equal("http://127.0.0.1:5001/", project.GetAIServer().Url);
            Assert.Equal("ai", project.GetAIServer().UserName);

            Assert.Null(project.GetDomainInfo("corp"));
            project.SetDomainInfos(new List<Elnenor.Win32.Network.DomainInfo>
            {
                new Elnenor.Win32.Network.DomainInfo { DomainName = "corp.local", Server = "dc1" }
            });
            Assert.Equal("dc1", project.GetDomainInfo("CORP.local").Server);
            Assert.Equal("dc1", project.GetDomainInfo("corp").Server);

            Assert.Empty(project.AttachmentOptions.Match(@"C:\media\clip.srt"));
            project.AttachmentOptions = new MtsAttachmentOptions
            {
                Enabled = true,
                Rules = new List<MtsAttachmentRule> { new MtsAttachmentRule { Pattern = "*.srt", Category = "Subtitles" } }
            };
            Assert.Equal(new[] { "Subtitles" }, project.AttachmentOptions.Match(@"C:\media\clip.SRT"));
        }

        [Fact]
        public void Project_FindCategoryInItsTree()
        {
            MLProject project = new MLProject();
            CasCategory root = Category(CasStatics.ROOT_CAT_ID, "All");
            CasCategory prj = Category(CasStatics.ROOT_PRJCAT_ID, "Project");
            root.AddChild(prj);
            prj.AddChild(Category(40, "Archive"));
            project.RootCategory = root;
            Assert.Equal("Archive", project.FindCategory(40).Name);
            Assert.Null(project.FindCategory(41));
        }

        #endregion

        #region fields, units, field security

        private static CasField Field(int id, string guid, string name)
        {
            CasField f = new CasField(id);
            f.GUID = guid;
            f.Name = name;
            f.ChildFields = new CasFieldCollection();
            return f;
        }

        [Fact]
        public void FieldTree_FindByIDAndGUID()
        {
            MLProject project = new MLProject();
            CasField root = Field(CasStatics.ROOT_FIELD_ID, "root", "Fields");
            CasField media = Field(2000, "media", "Media");
            CasField duration = Field(2001, "media.duration", "Duration");
            CasField title = Field(2100, "title", "Title");
            root.ChildFields.Add(media);
            root.ChildFields.Add(title);
            media.ChildFields.Add(duration);
            project.RootField = root;

            Assert.Same(duration, project.FindField(2001));
            Assert.Same(title, project.FindField("title"));
            Assert.Null(project.FindField(1));
            Assert.Equal(4, MLProject.AllFields(root).Count());

            Assert.Same(media, root.ChildFields["media"]);
            Assert.True(root.ChildFields.Remove("title"));
            Assert.False(root.ChildFields.Remove("title"));
            Assert.Null(project.FindField(2100));
        }

        [Fact]
        public void Units_ConvertThroughThePrimaryUnit()
        {
            CasUnit kb = new CasUnit { ID = 1, Name = "KB", Factor = 1024 };
            CasUnit mb = new CasUnit { ID = 2, Name = "MB", Factor = 1024 * 1024 };

            Assert.Equal(2048, mb.Convert(2, kb), 6);
            Assert.Equal(0.5, kb.Convert(512, mb), 6);
            Assert.Equal("2097152", mb.GetValueWithUnit("2 MB"));
            Assert.Equal("7", mb.GetValueWithUnit("7"));
        }

        [Fact]
        public void FieldSecurity_MergeAndHiddenFields()
        {
            CasFieldSecurity open = CasFieldSecurity.Merge(10, "u1", new CasFieldSecurity[0]);
            Assert.True(open.Read && open.Edit && open.Delete);

            List<CasFieldSecurity> entries = new List<CasFieldSecurity>
            {
                new CasFieldSecurity(10, "u1") { Read = true, Edit = false, Delete = false },
                new CasFieldSecurity(10, "g1") { Read = true, Edit = true, Delete = false },
                new CasFieldSecurity(11, "u1") { Read = false, Edit = false, Delete = false },
            };
            CasFieldSecurity merged = CasFieldSecurity.Merge(10, "u1", entries);
            Assert.True(merged.Read);
            Assert.True(merged.Edit);
            Assert.False(merged.Delete);

            Assert.Equal(new[] { 11 }, CasFieldSecurity.HiddenFields(entries));
        }

        #endregion

        #region categories

        private static CasCategory Category(int id, string name)
        {
            CasCategory c = new CasCategory();
            c.ID = id;
            c.Name = name;
            return c;
        }

        [Fact]
        public void CategoryTree_AddMoveFindCopy()
        {
            CasCategory root = Category(CasStatics.ROOT_PRJCAT_ID, "Project");
            CasCategory news = Category(10, "News");
            CasCategory sport = Category(11, "Sport");
            CasCategory football = Category(12, "Football");
            root.AddChild(news);
            root.AddChild(sport);
            sport.AddChild(football);

            Assert.Same(sport, football.ParentCategory);
            Assert.True(football.IsDescendantOf(root));
            Assert.Same(football, root.FindCategory(12));
            Assert.Null(news.FindCategory(12));

            // moving: the category leaves its former parent
            news.AddChild(football);
            Assert.Same(news, football.ParentCategory);
            Assert.Empty(sport.ChildCategories);
            Assert.Throws<ArgumentException>(() => football.AddChild(root));

            CasCategory copy = root.CopyTree();
            Assert.Null(copy.ParentCategory);
            Assert.Equal(12, copy.FindCategory(12).ID);
            Assert.NotSame(football, copy.FindCategory(12));
            Assert.Same(copy.FindCategory(10), copy.FindCategory(12).ParentCategory);
            copy.FindCategory(12).Name = "Soccer";
            Assert.Equal("Football", football.Name);

            Assert.True(news.RemoveChild(football));
            Assert.Null(football.ParentCategory);
            Assert.Null(root.FindCategory(12));
        }

        [Fact]
        public void Category_CopyIsShallowAndKeepsParent()
        {
            CasCategory parent = Category(1, "p");
            CasCategory c = Category(2, "c");
            parent.AddChild(c);
            c.AddChild(Category(3, "child"));

            CasCategory copy = c.Copy();
            Assert.Equal(2, copy.ID);
            Assert.Equal(c.GUID, copy.GUID);
            Assert.Same(parent, copy.ParentCategory);
            Assert.True(copy.ChildCategories == null || copy.ChildCategories.Count == 0);
        }

        #endregion

        #region users, groups, permissions

        private static CasUser User(string id, CasSecurityLevel level = CasSecurityLevel.User)
        {
            return new CasUser { UserID = id, Username = "user" + id, SecurityLevel = level };
        }

        private static CasObject Secured(MLProject project, params CasPermission[] permissions)
        {
            CasObject obj = Asset("secured", 7);
            obj.OwnerProject = project;
            obj.Security = new CasSecurity(obj);
            foreach (CasPermission p in permissions)
                obj.Security.Permissions.Add(p);
            return obj;
        }

        [Fact]
        public void Groups_Membership()
        {
            CasUser u1 = User("1"), u2 = User("2");
            CasGroup editors = new CasGroup { GroupID = "g-ed", GroupName = "Editors" };
            CasGroup viewers = new CasGroup { GroupID = "g-vw", GroupName = "Viewers" };
            Assert.True(editors.AddUser(u1));
            Assert.False(editors.AddUser(u1));
            viewers.AddUser(u1);
            viewers.AddUser(u2);

            CasGroupCollection groups = new CasGroupCollection { editors, viewers };
            Assert.Same(editors, groups["g-ed"]);
            Assert.Equal(2, groups.GroupsOf("1").Count);
            Assert.Single(groups.GroupsOf("2"));
            Assert.True(viewers.RemoveUser("2"));
            Assert.Empty(groups.GroupsOf("2"));

            Assert.Same(u1, editors.GroupUsers["1"]);
            Assert.True(viewers.GroupUsers.IsUsernameExists("USER1"));
        }

        [Fact]
        public void Permissions_UserGroupEveryoneAdmin()
        {
            MLProject project = new MLProject();
            CasUser admin = User("a", CasSecurityLevel.Administrator);
            CasUser reader = User("r");
            CasUser editor = User("e");
            CasUser stranger = User("s");
            CasGroup editors = new CasGroup { GroupID = "g-ed" };
            editors.AddUser(editor);
            project.Groups = new CasGroupCollection { editors };

            // no permissions at all: open to everyone
            Assert.True(Secured(project).Security.HasPermission(stranger, CasPermissionType.Delete));

            CasObject obj = Secured(project,
                new CasPermission { UserID = "r", Read = true },
                new CasPermission { UserID = "g-ed", IsGroup = true, Read = true, Edit = true });
            Assert.True(obj.Security.HasPermission(admin, CasPermissionType.Delete));
            Assert.True(obj.Security.HasPermission(reader, CasPermissionType.Read));
            Assert.False(obj.Security.HasPermission(reader, CasPermissionType.Edit));
            Assert.True(obj.Security.HasPermission(editor, CasPermissionType.Edit));
            Assert.False(obj.Security.HasPermission(editor, CasPermissionType.Delete));
            Assert.False(obj.Security.HasPermission(stranger, CasPermissionType.Read));
            Assert.False(obj.Security.HasPermission(null, CasPermissionType.Read));

            CasObject everyone = Secured(project, new CasPermission { UserID = CasStatics.Everyone.GroupID, IsGroup = true, Read = true });
            Assert.True(everyone.Security.HasPermission(stranger, CasPermissionType.Read));

            CasObject adminRight = Secured(project, new CasPermission { UserID = "s", Admin = true });
            Assert.True(adminRight.Security.HasPermission(stranger, CasPermissionType.Delete));
        }

        [Fact]
        public void Permissions_Expire()
        {
            MLProject project = new MLProject();
            CasUser u = User("u");
            CasObject expired = Secured(project, new CasPermission
            {
                UserID = "u", Read = true, Edit = true,
                EnableValidUntilEdit = true, ValidUntilEdit = DateTime.Now.AddDays(-1)
            });
            Assert.True(expired.Security.HasPermission(u, CasPermissionType.Read));
            Assert.False(expired.Security.HasPermission(u, CasPermissionType.Edit));
        }

        [Fact]
        public void Authenticate_UsesTheObjectsSecurity()
        {
            MLProject project = new MLProject();
            CasUser u = User("u");
            project.CurrentUser = u;
            CasObject obj = Secured(project, new CasPermission { UserID = "u", Read = true });

            Assert.Equal(1, project.Authenticate(new CasAuthenticateParam(obj, CasPermissionType.Read, true, false, false)));
            Assert.Equal(0, project.Authenticate(new CasAuthenticateParam(obj, CasPermissionType.Delete, true, false, false)));
        }

        [Fact]
        public void ProjectAdmin_ByLevelOrSetting()
        {
            MLProject project = new MLProject();
            project.CurrentUser = User("7");
            Assert.False(project.CurrentUserIsProjectAdmin);
            project.ProjectInfo.SetValue(MtsProjectPropertyKeys.ProjectAdmin, "7");
            Assert.True(project.CurrentUserIsProjectAdmin);
            project.CurrentUser = User("8", CasSecurityLevel.Administrator);
            Assert.True(project.CurrentUserIsProjectAdmin);
        }

        #endregion
    }
}
