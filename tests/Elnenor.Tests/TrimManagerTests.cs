using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Threading;
using Elnenor.Library;
using Elnenor.Library.Enums;
using Elnenor.MAM.Media;
using Elnenor.MAM.Media.Edit;
using Elnenor.MAM.Services;
using Elnenor.Utility;
using Xunit;

namespace Elnenor.Tests
{
    // MtsTrimManager takes its trimmer from the IFileFormatManager and reports to the
    // IApplicationInformer that the host program registers; the test registers both, as a host does.
    [Collection("ServiceLocator")]
    public class TrimManagerTests : IDisposable
    {
        readonly string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "trim" + Guid.NewGuid().ToString("N"))).FullName;

        public void Dispose()
        {
            ServiceLocator.ClearAll();
            Directory.Delete(dir, true);
        }

        // Answers every call of an interface with a default value; Calls records them.
        class Host : RealProxy
        {
            public readonly List<IMethodCallMessage> Calls = new List<IMethodCallMessage>();
            readonly Func<IMethodCallMessage, object> answer;

            public Host(Type type, Func<IMethodCallMessage, object> answer = null) : base(type)
            {
                this.answer = answer;
            }

            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                lock (Calls)
                    Calls.Add(call);
                Type type = ((MethodInfo)call.MethodBase).ReturnType;
                object result = answer != null ? answer(call) : null;
                if (result == null && type.IsValueType && type != typeof(void))
                    result = Activator.CreateInstance(type);
                return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
            }
        }

        // Cuts by writing what it was asked for, and reports from another thread, as a media SDK does.
        class Trimmer : IFileTrimmer
        {
            public event TrimEventHander ProgressChanged;
            public event TrimEventHander ErrorOccured;
            public event TrimEventHander Finished;
            public object CurrentParameters { get; private set; }
            public bool LastTrimSuccess { get; private set; }
            public object Tag { get; set; }

            public bool Trim(FileTrimParam param)
            {
                ThreadPool.QueueUserWorkItem(_ =>
                {
                    File.WriteAllText(param.TargetPath, Path.GetFileName(param.SourcePath) + " " + param.IN + "-" + param.OUT);
                    CurrentParameters = param.Tag;
                    LastTrimSuccess = true;
                    var arg = new CasTrimEventArg { TrimParam = (CasTrimParamater)param.Tag };
                    arg.progress.TransferredSize = 1;
                    arg.progress.TotalSize = 2;
                    ProgressChanged(this, arg);
                    Finished(this, arg);
                });
                return true;
            }

            public bool Join(List<FileJoinItem> joinList, string targetPath)
            {
                return false;
            }

            public void Cancel()
            {
            }

            public void Dispose()
            {
            }
        }

        [Fact]
        public void Trim_RunsTheQueuedJobsOneAfterAnother()
        {
            var informer = new Host(typeof(IApplicationInformer));
            ServiceLocator.RegisterService<IApplicationInformer>(informer.GetTransparentProxy());
            ServiceLocator.RegisterService<IFileFormatManager>(new Host(typeof(IFileFormatManager),
                call => call.MethodName == "CreateTrimmer" ? new Trimmer() : null).GetTransparentProxy());

            var ended = new List<CasTrimEndArg>();
            var done = new ManualResetEvent(false);
            EventHandler onEnd = (s, e) => { lock (ended) { ended.Add((CasTrimEndArg)e); if (ended.Count == 2) done.Set(); } };
            MtsTrimManager.TrimEnded += onEnd;
            try
            {
                for (int i = 1; i <= 2; i++)
                    MtsTrimManager.Trim(new CasTrimParamater
                    {
                        SourcePath = Path.Combine(dir, "source.mxf"),
                        DestinationPath = Path.Combine(dir, "cut" + i + ".mxf"),
                        MarkIn = new CasTimeCode(1.0, 25),
                        MarkOut = new CasTimeCode(2.0 + i, 25)
                    });
                Assert.True(done.WaitOne(20000));
            }
            finally
            {
                MtsTrimManager.TrimEnded -= onEnd;
            }

            Assert.All(ended, e => Assert.True(e.Succeeded));
            Assert.Equal(new[] { "cut1.mxf", "cut2.mxf" }, ended.ConvertAll(e => Path.GetFileName(e.TrimParam.DestinationPath)));
            Assert.Equal("source.mxf 1-3", File.ReadAllText(Path.Combine(dir, "cut1.mxf")));
            Assert.Equal("source.mxf 1-4", File.ReadAllText(Path.Combine(dir, "cut2.mxf")));

            List<MtsProgressArg> progress = informer.Calls.FindAll(c => c.MethodName == "CatchProgressEvent").ConvertAll(c => (MtsProgressArg)c.Args[1]);
            Assert.Equal(2, progress.Count);
            Assert.All(progress, p => Assert.Equal(InfoMessage.Finished, p.Status));
        }
    }
}
