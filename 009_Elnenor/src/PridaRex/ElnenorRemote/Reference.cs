using System.ComponentModel;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml.Serialization;
using Elnenor.Utility;
using Elnenor.Library;

namespace PridaRex.ElnenorRemote {
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    public delegate void GetBinListCompletedEventHandler(object sender, GetBinListCompletedEventArgs e);

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    public delegate void ProjectListGetCompletedEventHandler(object sender, ProjectListGetCompletedEventArgs e);

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    public delegate void PingCompletedEventHandler(object sender, PingCompletedEventArgs e);

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    public delegate void AuthenticateToProjectCompletedEventHandler(object sender, AuthenticateToProjectCompletedEventArgs e);

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    public delegate void SignOutProjectCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    public delegate void GetObjectCompletedEventHandler(object sender, GetObjectCompletedEventArgs e);

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    public delegate void GetChildrenObjectsCompletedEventHandler(object sender, GetChildrenObjectsCompletedEventArgs e);

    /// <summary>
    /// Client of the remote project's web service (Service.asmx): SOAP calls to Url, one
    /// synchronous and one asynchronous (…Async + …Completed) form per operation.
    /// </summary>
    [System.Web.Services.WebServiceBindingAttribute(Name = "ServiceSoap", Namespace = "http://tempuri.org/")]
    public partial class Service : SoapHttpClientProtocol {
        private System.Threading.SendOrPostCallback GetBinListOperationCompleted;
        public event GetBinListCompletedEventHandler GetBinListCompleted;

        [SoapDocumentMethodAttribute("http://tempuri.org/GetBinList", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public byte[] GetBinList(string key, string projectGUID) {
            object[] results = this.Invoke("GetBinList", new object[] { key, projectGUID });
            return (byte[])results[0];
        }

        public void GetBinListAsync(string key, string projectGUID) {
            if (this.GetBinListOperationCompleted == null)
                this.GetBinListOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetBinListOperationCompleted);
            this.InvokeAsync("GetBinList", new object[] { key, projectGUID }, this.GetBinListOperationCompleted, null);
        }

        private void OnGetBinListOperationCompleted(object arg) {
            if (this.GetBinListCompleted != null) {
                InvokeCompletedEventArgs invokeArgs = (InvokeCompletedEventArgs)arg;
                this.GetBinListCompleted(this, new GetBinListCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        private System.Threading.SendOrPostCallback ProjectListGetOperationCompleted;
        public event ProjectListGetCompletedEventHandler ProjectListGetCompleted;

        [SoapDocumentMethodAttribute("http://tempuri.org/ProjectListGet", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public byte[] ProjectListGet(string key) {
            object[] results = this.Invoke("ProjectListGet", new object[] { key });
            return (byte[])results[0];
        }

        public void ProjectListGetAsync(string key) {
            if (this.ProjectListGetOperationCompleted == null)
                this.ProjectListGetOperationCompleted = new System.Threading.SendOrPostCallback(this.OnProjectListGetOperationCompleted);
            this.InvokeAsync("ProjectListGet", new object[] { key }, this.ProjectListGetOperationCompleted, null);
        }

        private void OnProjectListGetOperationCompleted(object arg) {
            if (this.ProjectListGetCompleted != null) {
                InvokeCompletedEventArgs invokeArgs = (InvokeCompletedEventArgs)arg;
                this.ProjectListGetCompleted(this, new ProjectListGetCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        private System.Threading.SendOrPostCallback PingOperationCompleted;
        public event PingCompletedEventHandler PingCompleted;

        [SoapDocumentMethodAttribute("http://tempuri.org/Ping", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public string Ping() {
            object[] results = this.Invoke("Ping", new object[] {  });
            return (string)results[0];
        }

        public void PingAsync() {
            if (this.PingOperationCompleted == null)
                this.PingOperationCompleted = new System.Threading.SendOrPostCallback(this.OnPingOperationCompleted);
            this.InvokeAsync("Ping", new object[] {  }, this.PingOperationCompleted, null);
        }

        private void OnPingOperationCompleted(object arg) {
            if (this.PingCompleted != null) {
                InvokeCompletedEventArgs invokeArgs = (InvokeCompletedEventArgs)arg;
                this.PingCompleted(this, new PingCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        private System.Threading.SendOrPostCallback AuthenticateToProjectOperationCompleted;
        public event AuthenticateToProjectCompletedEventHandler AuthenticateToProjectCompleted;

        [SoapDocumentMethodAttribute("http://tempuri.org/AuthenticateToProject", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public int AuthenticateToProject(string key, string projectGUID) {
            object[] results = this.Invoke("AuthenticateToProject", new object[] { key, projectGUID });
            return (int)results[0];
        }

        public void AuthenticateToProjectAsync(string key, string projectGUID) {
            if (this.AuthenticateToProjectOperationCompleted == null)
                this.AuthenticateToProjectOperationCompleted = new System.Threading.SendOrPostCallback(this.OnAuthenticateToProjectOperationCompleted);
            this.InvokeAsync("AuthenticateToProject", new object[] { key, projectGUID }, this.AuthenticateToProjectOperationCompleted, null);
        }

        private void OnAuthenticateToProjectOperationCompleted(object arg) {
            if (this.AuthenticateToProjectCompleted != null) {
                InvokeCompletedEventArgs invokeArgs = (InvokeCompletedEventArgs)arg;
                this.AuthenticateToProjectCompleted(this, new AuthenticateToProjectCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        private System.Threading.SendOrPostCallback SignOutProjectOperationCompleted;
        public event SignOutProjectCompletedEventHandler SignOutProjectCompleted;

        [SoapDocumentMethodAttribute("http://tempuri.org/SignOutProject", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public void SignOutProject(string key) {
            object[] results = this.Invoke("SignOutProject", new object[] { key });
        }

        public void SignOutProjectAsync(string key) {
            if (this.SignOutProjectOperationCompleted == null)
                this.SignOutProjectOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSignOutProjectOperationCompleted);
            this.InvokeAsync("SignOutProject", new object[] { key }, this.SignOutProjectOperationCompleted, null);
        }

        private void OnSignOutProjectOperationCompleted(object arg) {
            if (this.SignOutProjectCompleted != null) {
                InvokeCompletedEventArgs invokeArgs = (InvokeCompletedEventArgs)arg;
                this.SignOutProjectCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        private System.Threading.SendOrPostCallback GetObjectOperationCompleted;
        public event GetObjectCompletedEventHandler GetObjectCompleted;

        [SoapDocumentMethodAttribute("http://tempuri.org/GetObject", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public byte[] GetObject(string key, string projectGUID, string objectGUID, byte[] flags) {
            object[] results = this.Invoke("GetObject", new object[] { key, projectGUID, objectGUID, flags });
            return (byte[])results[0];
        }

        public void GetObjectAsync(string key, string projectGUID, string objectGUID, byte[] flags) {
            if (this.GetObjectOperationCompleted == null)
                this.GetObjectOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetObjectOperationCompleted);
            this.InvokeAsync("GetObject", new object[] { key, projectGUID, objectGUID, flags }, this.GetObjectOperationCompleted, null);
        }

        private void OnGetObjectOperationCompleted(object arg) {
            if (this.GetObjectCompleted != null) {
                InvokeCompletedEventArgs invokeArgs = (InvokeCompletedEventArgs)arg;
                this.GetObjectCompleted(this, new GetObjectCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        private System.Threading.SendOrPostCallback GetChildrenObjectsOperationCompleted;
        public event GetChildrenObjectsCompletedEventHandler GetChildrenObjectsCompleted;

        [SoapDocumentMethodAttribute("http://tempuri.org/GetChildrenObjects", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public byte[] GetChildrenObjects(string key, string projectGUID, string objectGUID) {
            object[] results = this.Invoke("GetChildrenObjects", new object[] { key, projectGUID, objectGUID });
            return (byte[])results[0];
        }

        public void GetChildrenObjectsAsync(string key, string projectGUID, string objectGUID) {
            if (this.GetChildrenObjectsOperationCompleted == null)
                this.GetChildrenObjectsOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetChildrenObjectsOperationCompleted);
            this.InvokeAsync("GetChildrenObjects", new object[] { key, projectGUID, objectGUID }, this.GetChildrenObjectsOperationCompleted, null);
        }

        private void OnGetChildrenObjectsOperationCompleted(object arg) {
            if (this.GetChildrenObjectsCompleted != null) {
                InvokeCompletedEventArgs invokeArgs = (InvokeCompletedEventArgs)arg;
                this.GetChildrenObjectsCompleted(this, new GetChildrenObjectsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
    }

    public partial class GetBinListCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;

        internal GetBinListCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState)
            : base(exception, cancelled, userState) {
            this.results = results;
        }

        public byte[] Result {
            get {
                this.RaiseExceptionIfNecessary();
                return (byte[])this.results[0];
            }
        }
    }

    public partial class ProjectListGetCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;

        internal ProjectListGetCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState)
            : base(exception, cancelled, userState) {
            this.results = results;
        }

        public byte[] Result {
            get {
                this.RaiseExceptionIfNecessary();
                return (byte[])this.results[0];
            }
        }
    }

    public partial class PingCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;

        internal PingCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState)
            : base(exception, cancelled, userState) {
            this.results = results;
        }

        public string Result {
            get {
                this.RaiseExceptionIfNecessary();
                return (string)this.results[0];
            }
        }
    }

    public partial class AuthenticateToProjectCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;

        internal AuthenticateToProjectCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState)
            : base(exception, cancelled, userState) {
            this.results = results;
        }

        public int Result {
            get {
                this.RaiseExceptionIfNecessary();
                return (int)this.results[0];
            }
        }
    }

    public partial class GetObjectCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;

        internal GetObjectCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState)
            : base(exception, cancelled, userState) {
            this.results = results;
        }

        public byte[] Result {
            get {
                this.RaiseExceptionIfNecessary();
                return (byte[])this.results[0];
            }
        }
    }

    public partial class GetChildrenObjectsCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;

        internal GetChildrenObjectsCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState)
            : base(exception, cancelled, userState) {
            this.results = results;
        }

        public byte[] Result {
            get {
                this.RaiseExceptionIfNecessary();
                return (byte[])this.results[0];
            }
        }
    }
}
