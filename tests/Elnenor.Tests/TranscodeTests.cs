using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Elnenor.Library;
using Elnenor.Library.Enums;
using Elnenor.Library.Timeline;
using Elnenor.MAM.Services;
using Elnenor.Media.Transcode;
using Elnenor.Servers;
using Elnenor.Servers.MPS;
using MI2Settings;
using Moq;
using Xunit;

namespace Elnenor.Tests
{
    public class TranscodeTests
    {
        /// <summary>A video profile of the application's own transcoder: H.264 in MP4.</summary>
        internal static MtsTranscodeProfile H264Profile()
        {
            MtsTranscodeProfile profile = MtsTranscodeProfile.Create(MtsTranscodeSystemType.ElnenorLibrary, MtsTranscodeProfileCategory.Video);
            Assert.True(profile.SetProfile(new MI2EncoderCompressionSettings { Name = "H264 HD", GUID = "p-1", CategoryName = "MP4.H264" }));
            return profile;
        }

        /// <summary>
        /// A video asset of a BASIC project is transcoded: TranscodeHelper picks the local
        /// processing server the application is connected to, builds the request and sends it
        /// there; the request names the asset, its source file, the profile and the target file.
        /// </summary>
        [Fact]
        public void TranscodeRequestOfAnAssetReachesTheProcessingServer()
        {
            BlockingCollection<MPSPackage> received = new BlockingCollection<MPSPackage>();
            // a loopback address of its own, so that another run on the machine has its own listener
            string address = "127." + new System.Random().Next(1, 255) + ".2.1";
            using (CasTalker mps = new CasTalker(6213, new List<string> { address }, 4))
            using (CasTalker talker = new CasTalker(4))
            using (PgProject p = new PgProject())
            {
                mps.OnMPSCommand += (t, conn, obj) => received.Add((MPSPackage)obj);
                Assert.True(talker.AddConnection(address, null, 6213) >= 0);
                // the application's part: its talker, its local processing server, its sends
                Mock<IApplicationInformer> informer = new Mock<IApplicationInformer>();
                informer.Setup(i => i.Talker).Returns(talker);
                informer.Setup(i => i.GetLocalMPSConnection()).Returns(talker.ElnenorConnections[0]);
                informer.Setup(i => i.SendMPSCommand(It.IsAny<string>(), It.IsAny<CasCommand>()))
                    .Returns((string name, CasCommand cmd) => talker.Send(cmd, name, 6213));
                ServiceLocator.ClearAll();
                ServiceLocator.RegisterService<IApplicationInformer>(informer.Object);

                p.Project.ProjectType = CasProjectType.BASIC;
                p.Project.CurrentUser = new CasUser { UserID = "u1", Username = "editor", SecurityLevel = CasSecurityLevel.Administrator };
                CasObject bin = p.Add("Bin", CasObjectType.Bin);
                CasObject clip = p.Add("Clip", CasObjectType.Asset, bin);
                clip.AssetType = CasObjectType.Video;
                // the file name is taken with this system's separator, the folders are joined with '\'
                clip.Metadata.AddItem(CasMetadataType.UNCFullPath, "/media/in/clip.mxf");
                clip.Metadata.AddItem(CasMetadataType.LocalFullPath, "/in/clip.mxf");

                MtsTranscodeProfile profile = H264Profile();
                MtsTranscodeSettings settings = new MtsTranscodeSettings
                {
                    VideoProfile = profile,
                    TargetFolderLocal = @"D:\out",
                    TargetFolderUnc = @"\\media\out",
                };

                Assert.True(TranscodeHelper.Transcode(clip, settings, false));
                Assert.Equal(address, settings.MPSName);
                MPSPackage request;
                Assert.True(received.TryTake(out request, 5000));
                Assert.Equal(MPSMessageType.Transcode, request.Command);
                Assert.Equal(clip.GUID, request.ParameterCollection["ObjectID"]);
                Assert.Equal(bin.ObjectID, request.ParameterCollection["ParentObjectID"]);
                Assert.Equal(AssetCreationMode.CreateNew, request.ParameterCollection["AssetCreationMode"]);
                Assert.Equal("/media/in/clip.mxf", request.ParameterCollection["SourceFilePathUnc"]);
                Assert.Equal("H264 HD", MtsTranscodeProfile.FromXML((string)request.ParameterCollection["TranscodeProfile"]).Name);
                Assert.Equal("Clip ([MP4] H264 HD)", request.ParameterCollection["JobDisplayName"]);
                Assert.Equal(@"\\media\out\clip.mp4", request.ParameterCollection["TargetFilePathUnc"]);
            }
        }

        /// <summary>
        /// A video asset of a BASIC project whose request the processing server does not take is
        /// not reported as sent, so the caller can try it later.
        /// </summary>
        [Fact]
        public void AnAssetWhoseRequestIsNotSentIsNotReportedAsSent()
        {
            using (PgProject p = new PgProject())
            {
                // the application's part: the processing server does not take the request
                Mock<IApplicationInformer> informer = new Mock<IApplicationInformer>();
                informer.Setup(i => i.SendMPSCommand(It.IsAny<string>(), It.IsAny<CasCommand>())).Returns(false);
                ServiceLocator.ClearAll();
                ServiceLocator.RegisterService<IApplicationInformer>(informer.Object);

                p.Project.ProjectType = CasProjectType.BASIC;
                p.Project.CurrentUser = new CasUser { UserID = "u1", Username = "editor", SecurityLevel = CasSecurityLevel.Administrator };
                CasObject clip = p.Add("Clip", CasObjectType.Asset, p.Add("Bin", CasObjectType.Bin));
                clip.AssetType = CasObjectType.Video;
                clip.Metadata.AddItem(CasMetadataType.UNCFullPath, "/media/in/clip.mxf");

                Assert.False(TranscodeHelper.Transcode(clip, new MtsTranscodeSettings { VideoProfile = H264Profile(), MPSName = "mps", TargetFolderUnc = @"\\media\out" }, false));
            }
        }

        /// <summary>
        /// A batch of a timeline with a profile of its own and a video asset: the timeline is
        /// transcoded with its profile, the asset after it with the profile the batch was given.
        /// </summary>
        [Fact]
        public void AnAssetAfterATimelineWithItsOwnProfileKeepsTheBatchsProfile()
        {
            using (PgProject p = new PgProject())
            {
                // the application's part: the requests it sends
                List<MPSPackage> sent = new List<MPSPackage>();
                Mock<IApplicationInformer> informer = new Mock<IApplicationInformer>();
                informer.Setup(i => i.SendMPSCommand(It.IsAny<string>(), It.IsAny<CasCommand>())).Returns((string name, CasCommand cmd) =>
                {
                    sent.Add((MPSPackage)Elnenor.Utility.MtsConverter.ToObject(cmd.package.Skip(2 + cmd.package[1]).ToArray()));
                    return true;
                });
                ServiceLocator.ClearAll();
                ServiceLocator.RegisterService<IApplicationInformer>(informer.Object);

                p.Project.ProjectType = CasProjectType.BASIC;
                p.Project.CurrentUser = new CasUser { UserID = "u1", Username = "editor", SecurityLevel = CasSecurityLevel.Administrator };
                CasObject bin = p.Add("Bin", CasObjectType.Bin);
                MtsTimeline timeline = MtsTimeline.CreateNew();
                timeline.OwnerProject = p.Project;
                timeline.ParentObject = bin;
                timeline.ObjectName = "Opening";
                timeline.Profile = MtsTranscodeProfile.Create(MtsTranscodeSystemType.ElnenorLibrary, MtsTranscodeProfileCategory.Video);
                Assert.True(timeline.Profile.SetProfile(new MI2EncoderCompressionSettings { Name = "ProRes HQ", GUID = "p-2", CategoryName = "MOV.ProRes" }));
                CasObject clip = p.Add("Clip", CasObjectType.Asset, bin);
                clip.AssetType = CasObjectType.Video;
                clip.Metadata.AddItem(CasMetadataType.UNCFullPath, "/media/in/clip.mxf");

                MtsTranscodeSettings settings = new MtsTranscodeSettings { VideoProfile = H264Profile(), MPSName = "mps", TargetFolderUnc = @"\\media\out" };
                TranscodeHelper.TranscodeThreader(new object[] { new CasObjectCollection { timeline, clip }, settings, false });

                Assert.Equal(2, sent.Count);
                Assert.Equal("ProRes HQ", MtsTranscodeProfile.FromXML((string)sent[0].ParameterCollection["TranscodeProfile"]).Name);
                Assert.Equal("H264 HD", MtsTranscodeProfile.FromXML((string)sent[1].ParameterCollection["TranscodeProfile"]).Name);
            }
        }

        /// <summary>
        /// A silent job (as automation sends) takes the creation mode, the deletion and the folder from
        /// the asset's bin options, online as well, when no target bin is given.
        /// </summary>
        [Fact]
        public void SilentTranscodeOnlineFollowsTheBinsOptions()
        {
            using (PgProject p = new PgProject())
            {
                p.Project.ProjectType = CasProjectType.BASIC;
                p.Project.CurrentUser = new CasUser { UserID = "u1", Username = "editor", SecurityLevel = CasSecurityLevel.Administrator };
                CasObject bin = p.Add("Bin", CasObjectType.Bin);
                bin.LibraryOptions = new MtsLibraryOptions { DeleteSourceAsset = true, TranscodeFileLocation = MtsTranscodeFileLocation.TargetFolder, TranscodeFolder = @"\\media\transcoded" };
                CasObject clip = p.Add("Clip", CasObjectType.Asset, bin);
                clip.AssetType = CasObjectType.Video;
                clip.Metadata.AddItem(CasMetadataType.UNCFullPath, "/media/in/clip.mxf");
                MtsTranscodeProfile profile = H264Profile();

                CasStatics.IsElnenorOnline = true;
                try
                {
                    MPSPackage request = TranscodeHelper.CreateMPSPackage(clip, bin, new MtsTranscodeSettings { VideoProfile = profile, Silent = true });

                    Assert.Equal(AssetCreationMode.CreateNew, request.ParameterCollection["AssetCreationMode"]);
                    Assert.Equal(true, request.ParameterCollection["DeleteSourceAsset"]);
                    Assert.Equal(@"\\media\transcoded\clip.mp4", request.ParameterCollection["TargetFilePathUnc"]);
                }
                finally
                {
                    CasStatics.IsElnenorOnline = false;
                }
            }
        }
    }
}
