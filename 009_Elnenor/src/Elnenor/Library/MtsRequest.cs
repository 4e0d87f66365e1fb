using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Elnenor.Library.Enums;

namespace Elnenor.Library
{
    /// <summary>How urgent a request is.</summary>
    public enum Priority : byte
    {
        Low = 0,
        Normal = 1,
        High = 2,
        Urgent = 3
    }

    /// <summary>What one action of a request changes.</summary>
    public enum RequestActionType : byte
    {
        Metadata = 0,
        Name = 1,
        Category = 2,
        Security = 3,
        Status = 4
    }

    /// <summary>The state of a field a request action changes.</summary>
    public enum RequestFieldStatus : byte
    {
        Unchanged = 0,
        Added = 1,
        Modified = 2,
        Deleted = 3
    }

    /// <summary>
    /// The answers of the request dialog: comment, priority, OK or not, and whether they apply
    /// to the remaining items too.
    /// </summary>
    public class MtsRequestQuestionParams
    {
        public MtsRequestQuestionParams()
        {
            Priority = Priority.Normal;
            DialogueResult = DialogResult.None;
        }

        public string Comment { get; set; }
        public Priority Priority { get; set; }
        public DialogResult DialogueResult { get; set; }
        public bool IsApplyToAll { get; set; }
    }

    /// <summary>
    /// One change a request asks for: on which field (OnChangeID) what new and old value, and
    /// its own approval status.
    /// </summary>
    public class MtsRequestAction
    {
        public MtsRequestAction(MtsRequest owner)
        {
            OwnerRequest = owner;
            GUID = Guid.NewGuid().ToString();
            Status = RequestStatus.Pending;
            CreatedDateTicks = DateTime.Now.Ticks;
        }

        public MtsRequest OwnerRequest { get; private set; }
        public string GUID { get; set; }
        public RequestActionType EditOn { get; set; }
        public int OnChangeID { get; set; }
        public object Value { get; set; }
        public object OldValue { get; set; }
        public RequestFieldStatus FieldStatus { get; set; }
        public RequestStatus Status { get; set; }
        public long CreatedDateTicks { get; set; }

        public bool Save()
        {
            MLProject p = OwnerRequest == null ? null : OwnerRequest.Project;
            return p != null && p.Database != null && p.Database.RequestActionAdd(this);
        }

        public bool Delete()
        {
            MLProject p = OwnerRequest == null ? null : OwnerRequest.Project;
            return p != null && p.Database != null && p.Database.RequestActionDelete(this);
        }
    }

    /// <summary>The actions of a request.</summary>
    public class MtsRequestActionCollection : List<MtsRequestAction>, IDisposable
    {
        public MtsRequestActionCollection(MtsRequest owner)
        {
            Owner = owner;
        }

        public MtsRequest Owner { get; private set; }

        public void Dispose()
        {
            Clear();
        }
    }

    /// <summary>
    /// A user's request to do something to an object (delete, archive, edit...) that needs
    /// someone with the right to approve it. It is stored in the project database.
    /// </summary>
    public class MtsRequest
    {
        public MtsRequest()
            : this(null)
        {
        }

        public MtsRequest(MtsRequestManager manager)
        {
            Manager = manager;
            GUID = Guid.NewGuid().ToString();
            Status = RequestStatus.Pending;
            Priority = Priority.Normal;
            CreatedDateTicks = DateTime.Now.Ticks;
            ChildActions = new MtsRequestActionCollection(this);
        }

        public MtsRequestManager Manager { get; set; }

        public MLProject Project
        {
            get { return Manager == null ? null : Manager.Project; }
        }

        public string GUID { get; set; }
        public RequestType RequestType { get; set; }
        /// <summary>The object the request is about.</summary>
        public string ObjectGUID { get; set; }
        /// <summary>A second object (the target bin of an archive or move).</summary>
        public string SecondaryObjectGUID { get; set; }
        /// <summary>The requesting user's ID, as text.</summary>
        public string UserID { get; set; }
        /// <summary>Extra data of the request (serialized parameters).</summary>
        public object Property { get; set; }
        public string Comment { get; set; }
        public Priority Priority { get; set; }
        public RequestStatus Status { get; set; }
        public long CreatedDateTicks { get; set; }
        public bool IsSaved { get; set; }
        public MtsRequestActionCollection ChildActions { get; set; }
        /// <summary>Free use (the tree item, the object...).</summary>
        public object Tag { get; set; }

        public DateTime CreatedDate
        {
            get { return new DateTime(CreatedDateTicks); }
        }

        /// <summary>Stores the request and its actions once; later calls update the status.</summary>
        public bool Save()
        {
            MLProject p = Project;
            if (p == null || p.Database == null)
                return false;
            if (IsSaved)
            {
                p.Database.RequestUpdateStatus(Status, this);
                return true;
            }
            if (!p.Database.RequestObjectAdd(this))
                return false;
            foreach (MtsRequestAction a in ChildActions)
                p.Database.RequestActionAdd(a);
            IsSaved = true;
            if (Manager != null && !Manager.ChildRequests.Contains(this))
                Manager.ChildRequests.Add(this);
            return true;
        }

        /// <summary>Removes the request (and its actions) from the database and its manager.</summary>
        public bool Delete()
        {
            MLProject p = Project;
            bool ok = true;
            if (IsSaved && p != null && p.Database != null)
                ok = p.Database.RequestObjectDelete(this);
            IsSaved = false;
            if (Manager != null)
                Manager.ChildRequests.Remove(this);
            return ok;
        }

        public override string ToString()
        {
            return RequestType + " " + ObjectGUID + " (" + Status + ")";
        }
    }

    /// <summary>Requests loaded for a manager.</summary>
    public class MtsRequestCollection : List<MtsRequest>, IDisposable
    {
        public MtsRequestCollection(MtsRequestManager manager)
        {
            Manager = manager;
        }

        public MtsRequestManager Manager { get; private set; }

        public MtsRequest this[string guid]
        {
            get { return Find(r => r.GUID == guid); }
        }

        public void Dispose()
        {
            Clear();
        }
    }

    /// <summary>
    /// A project's requests: creating and storing them, loading a user's or all of them, and
    /// marking the objects concerned.
    /// </summary>
    public class MtsRequestManager
    {
        public MtsRequestManager(MLProject project)
        {
            Project = project;
            ChildRequests = new MtsRequestCollection(this);
        }

        public MLProject Project { get; private set; }

        public MtsRequestCollection ChildRequests { get; set; }

        /// <summary>Loads all requests of the project into ChildRequests.</summary>
        public void Load()
        {
            if (Project != null && Project.Database != null)
                Project.Database.RequestsGet(this);
        }

        /// <summary>Loads the requests of a user into ChildRequests.</summary>
        public void LoadUserRequests(CasUser user)
        {
            if (Project != null && Project.Database != null)
                Project.Database.RequestGetUserRequests(this, user);
        }

        /// <summary>
        /// A new pending request of the current user about the object, stored at once; with
        /// withChildren the object's children get one each too.
        /// </summary>
        public MtsRequest CreateAndSave(CasObject obj, RequestType type, string comment, Priority priority, bool withChildren)
        {
            if (obj == null)
                return null;
            MtsRequest r = new MtsRequest(this);
            r.RequestType = type;
            r.ObjectGUID = obj.GUID;
            r.SecondaryObjectGUID = obj.ParentObject == null ? null : obj.ParentObject.GUID;
            CasUser user = Project == null ? null : Project.CurrentUser;
            r.UserID = user == null ? null : user.UserID.ToString();
            r.Comment = comment;
            r.Priority = priority;
            r.Status = RequestStatus.Pending;
            r.Tag = obj;
            r.Save();
            if (withChildren && obj.ChildObjects != null)
                foreach (CasObject child in obj.ChildObjects)
                    CreateAndSave(child, type, comment, priority, true);
            return r;
        }

        /// <summary>
        /// Gives the object (and with recursive its children) the status and sub status, and with
        /// save stores each.
        /// </summary>
        public void SetAllChildrenStatus(CasObject obj, CasObjectStatus status, CasObjectSubStatus subStatus, bool recursive, bool save)
        {
            if (obj == null)
                return;
            obj.StatusAdd(status);
            obj.SubStatus = subStatus;
            // the object's row update leaves the status out: it has its own update
            if (save && obj.OwnerProject != null && obj.OwnerProject.Database != null)
                obj.OwnerProject.Database.ObjectUpdateStatus(obj);
            if (recursive && obj.ChildObjects != null)
                foreach (CasObject child in obj.ChildObjects)
                    SetAllChildrenStatus(child, status, subStatus, true, save);
        }

        /// <summary>Approves or rejects a request and stores the new status.</summary>
        public void SetStatus(MtsRequest request, RequestStatus status)
        {
            if (request == null)
                return;
            request.Status = status;
            if (Project != null && Project.Database != null)
                Project.Database.RequestUpdateStatus(status, request);
        }
    }
}
