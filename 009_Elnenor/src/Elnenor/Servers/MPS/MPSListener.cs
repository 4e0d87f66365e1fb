/*
 * Turns MPS packages that arrive on a CasTalker into typed events. StartListening subscribes to
 * the talker's MPS command event. Each incoming object that is an MPSPackage of a non-Default type
 * goes to processPackage on a thread-pool thread through BeginInvoke. processPackage first reports
 * an unsuccessful command result and then raises one event chosen by the package's command.
 * Handlers therefore run off the talker's thread, and several can run at once for packages that
 * arrive close together.
 */
using System;
using Elnenor.Library;
using Elnenor.Library.Enums;
using Elnenor.Utility;

namespace Elnenor.Servers.MPS
{
    /// <summary>
    /// 
    /// </summary>
    public class MPSListener
    {
        #region Delegates

        /// <summary>
        /// 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="con"></param>
        /// <param name="package"></param>
        public delegate void ListenerEventHandler(MPSListener sender, ElnenorConnection con, MPSPackage package);

        /// <summary>
        /// 
        /// </summary>
        /// <param name="con"></param>
        /// <param name="package"></param>
        public delegate void ProcessPackageDelegate(ElnenorConnection con, MPSPackage package);

        #endregion Delegates

        #region Members

        /// <summary>
        /// Source of incoming commands, set once in the constructor.
        /// </summary>
        private CasTalker m_Talker;
        /// <summary>
        /// Created once in the constructor and reused for every asynchronous dispatch.
        /// </summary>
        private ProcessPackageDelegate m_DlgProcessPackage;
        #endregion Members

        #region Events

        /// <summary>
        /// 
        /// </summary>
        public event ListenerEventHandler ProgressPackage;

        /// <summary>
        /// 
        /// </summary>
        /// <param name="con"></param>
        /// <param name="package"></param>
        private void OnProgressPackage(ElnenorConnection con, MPSPackage package)
        {
            // Raised for Progress packages; like every On method here, it does nothing when no
            // handler is attached.
            if (ProgressPackage != null)
            {
                ProgressPackage(this, con, package);
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public event ListenerEventHandler RemoveCancelPackage;

        /// <summary>
        /// 
        /// </summary>
        /// <param name="con"></param>
        /// <param name="package"></param>
        private void OnRemoveCancelPackage(ElnenorConnection con, MPSPackage package)
        {
            // Raised for both CancelJob and RemoveJob replies, so handlers must read pack.Command
            // to tell them apart.
            if (RemoveCancelPackage != null)
            {
                RemoveCancelPackage(this, con, package);
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public event ListenerEventHandler JobResultPackage;

        /// <summary>
        /// 
        /// </summary>
        /// <param name="con"></param>
        /// <param name="package"></param>
        private void OnJobResultPackage(ElnenorConnection con, MPSPackage package)
        {
            // Raised for Transcode, Trim, CreateProxy and CreateIndex packages alike; the command
            // field tells them apart.
            if (JobResultPackage != null)
            {
                JobResultPackage(this, con, package);
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public event ListenerEventHandler AccessControlResult;

        /// <summary>
        /// 
        /// </summary>
        /// <param name="con"></param>
        /// <param name="package"></param>
        private void OnAccessControlResult(ElnenorConnection con, MPSPackage package)
        {
            // Raised for CheckAccsessToFolder replies.
            if (AccessControlResult != null)
            {
                AccessControlResult(this, con, package);
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public event ListenerEventHandler StatusPackage;

        /// <summary>
        /// 
        /// </summary>
        /// <param name="con"></param>
        /// <param name="package"></param>
        private void OnStatusPackage(ElnenorConnection con, MPSPackage package)
        {
            // Raised for GetServerStatus replies.
            if (StatusPackage != null)
            {
                StatusPackage(this, con, package);
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public event ListenerEventHandler SettingsPackage;

        /// <summary>
        /// 
        /// </summary>
        /// <param name="con"></param>
        /// <param name="package"></param>
        private void OnSettingsPackage(ElnenorConnection con, MPSPackage package)
        {
            // Raised for GetSettings replies.
            if (SettingsPackage != null)
            {
                SettingsPackage(this, con, package);
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public event ListenerEventHandler ChangeSettingsResult;

        /// <summary>
        /// 
        /// </summary>
        /// <param name="con"></param>
        /// <param name="package"></param>
        private void OnChangeSettingsResult(ElnenorConnection con, MPSPackage package)
        {
            // Raised for ChangeServerSettings replies.
            if (ChangeSettingsResult != null)
            {
                ChangeSettingsResult(this, con, package);
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public event ListenerEventHandler AuthenticationPackage;

        /// <summary>
        /// 
        /// </summary>
        /// <param name="con"></param>
        /// <param name="package"></param>
        private void OnAuthenticationPackage(ElnenorConnection con, MPSPackage package)
        {
            // Raised for Authenticate replies.
            if (AuthenticationPackage != null)
            {
                AuthenticationPackage(this, con, package);
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public event ListenerEventHandler JobListPackage;

        /// <summary>
        /// 
        /// </summary>
        /// <param name="con"></param>
        /// <param name="package"></param>
        private void OnJobListPackage(ElnenorConnection con, MPSPackage package)
        {
            // Raised for GetJobList replies.
            if (JobListPackage != null)
            {
                JobListPackage(this, con, package);
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public event ListenerEventHandler PrepareForRestartResult;

        /// <summary>
        /// 
        /// </summary>
        /// <param name="con"></param>
        /// <param name="package"></param>
        private void OnPrepareForRestartResult(ElnenorConnection con, MPSPackage package)
        {
            // Raised for PrepareForRestart replies.
            if (PrepareForRestartResult != null)
            {
                PrepareForRestartResult(this, con, package);
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public event ListenerEventHandler CommandUnsuccessful;

        /// <summary>
        /// 
        /// </summary>
        /// <param name="con"></param>
        /// <param name="package"></param>
        /// <param name="result"></param>
        private void OnCommandUnsuccessful(ElnenorConnection con, MPSPackage package, MPSCommandResult result)
        {
            // The result argument goes no further; handlers get only the package and read
            // CmdResultType from it to learn which failure occurred.
            if (CommandUnsuccessful != null)
            {
                CommandUnsuccessful(this, con, package);
            }
        }
        #endregion Events

        #region Ctor

        /// <summary>
        /// 
        /// </summary>
        /// <param name="talker"></param>
        public MPSListener(CasTalker talker)
        {
            // The talker is stored, but nothing is received until StartListening subscribes to it.
            m_Talker = talker;
            m_DlgProcessPackage = new ProcessPackageDelegate(processPackage);
        }

        #endregion Ctor

        #region Public Methods

        /// <summary>
        /// 
        /// </summary>
        public void StartListening()
        {
            // Each call adds another subscription, so calling it twice sends every package through
            // twice; a null talker makes it a no-op.
            if (m_Talker != null)
            {
                m_Talker.OnMPSCommand += new CasTalker.OnGeneralManagerEventHandler(Talker_OnMPSCommand);
            }
        }
        

        /// <summary>
        /// 
        /// </summary>
        public void StopListening()
        {
            // Removes one subscription; the new delegate matches the one added, because delegate
            // removal compares target and method.
            m_Talker.OnMPSCommand -= new CasTalker.OnGeneralManagerEventHandler(Talker_OnMPSCommand);
        }
        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// 
        /// </summary>
        /// <param name="pack"></param>
        private void processPackage(ElnenorConnection elnenorConn, MPSPackage pack)
        {
            // A CmdResultType other than Successful raises CommandUnsuccessful first, and the
            // package is still dispatched by command below, so one package can reach two events.
            if (pack.ParameterCollection.ContainsKey("CmdResultType"))
            {
                MPSCommandResult result = (MPSCommandResult)pack.ParameterCollection["CmdResultType"];
                switch (result)
                {
                    case MPSCommandResult.Successful:
                        break;
                    default:
                        OnCommandUnsuccessful(elnenorConn, pack, result);
                        break;
                }
            }

            // A command not listed here raises no event, and the package is dropped.
            switch (pack.Command)
            {
                case MPSMessageType.Progress:
                    OnProgressPackage(elnenorConn, pack);
                    break;
                case MPSMessageType.Transcode:
                case MPSMessageType.Trim:
                case MPSMessageType.CreateProxy:
                case MPSMessageType.CreateIndex:
                    OnJobResultPackage(elnenorConn, pack);
                    break;
                case MPSMessageType.GetServerStatus:
                    OnStatusPackage(elnenorConn, pack);
                    break;
                case MPSMessageType.CheckAccsessToFolder:
                    OnAccessControlResult(elnenorConn, pack);
                    break;
                case MPSMessageType.GetJobList:
                    OnJobListPackage(elnenorConn, pack);
                    break;
                case MPSMessageType.CancelJob:
                case MPSMessageType.RemoveJob:
                    OnRemoveCancelPackage(elnenorConn, pack);
                    break;
                case MPSMessageType.GetSettings:
                    OnSettingsPackage(elnenorConn, pack);
                    break;
                case MPSMessageType.ChangeServerSettings:
                    OnChangeSettingsResult(elnenorConn, pack);
                    break;
                case MPSMessageType.Authenticate:
                    OnAuthenticationPackage(elnenorConn, pack);
                    break;
                case MPSMessageType.PrepareForRestart:
                    OnPrepareForRestartResult(elnenorConn, pack);
                    break;
            }
        }

        #endregion Private Methods

        #region Event Handler

        /// <summary>
        /// 
        /// </summary>
        /// <param name="objTalker"></param>
        /// <param name="elnenorConn"></param>
        /// <param name="obj"></param>
        private void Talker_OnMPSCommand(CasTalker objTalker, ElnenorConnection elnenorConn, object obj)
        {
            // Null objects, anything that is not an MPSPackage and packages of type Default are
            // ignored.
            if (obj == null)
            {
                return;
            }

            if (!(obj is MPSPackage))
            {
                return;
            }

            MPSPackage pack = (MPSPackage)obj;

            if (pack.PackageType == MPSPackageType.Default)
            {
                return;
            }
            // BeginInvoke queues processPackage on the thread pool and returns at once; no
            // callback or EndInvoke is given, so the talker's thread neither waits for the
            // handlers nor sees their outcome.
            m_DlgProcessPackage.BeginInvoke(elnenorConn, pack, null, null);
        }

        #endregion Event Handler
    }
}
