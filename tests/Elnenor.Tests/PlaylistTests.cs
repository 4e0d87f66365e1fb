/*
 * Checks playlist, timeline, formatting-template, realization and EDL code against a PostgreSQL
 * project through PgProject; a few tests use bare playlist items and need no database. Evening
 * builds the common fixture: a new bin holding two saved MXF assets, Harbour (10 s) and Market (20
 * s), added in that order to the video track of a saved playlist. Errors resets the global
 * ServiceLocator with an informer mock and returns the list that the mock fills, so a failing
 * assertion can show what the library reported. Tests that write files use a fresh temporary
 * folder named by a GUID and delete it at the end.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using Elnenor.Library;
using Elnenor.Library.Enums;
using Elnenor.Library.Formatting;
using Elnenor.Library.Playlist;
using Elnenor.Library.Timeline;
using Elnenor.MAM.Enums;
using Elnenor.MAM.Services;
using Elnenor.Media;
using Elnenor.Media.EDL;
using Moq;
using Xunit;

namespace Elnenor.Tests
{
    /// <summary>
    /// Playlist tracks (without a database) and the CMX 3600 EDL; on a PostgreSQL project, a saved
    /// playlist written to its file formats and prompter texts and collected for realization, a
    /// timeline saved and loaded, and a formatting template run over a name.
    /// </summary>
    public class PlaylistTests
    {
        /// <summary>A saved video asset with its file, size, frame rate, in/out and duration.</summary>
        private static CasObject Clip(PgProject p, CasObject bin, string name, string path, int seconds)
        {
            // Each call makes a new asset in the given bin and saves it, so a failed save stops
            // the test here rather than later in an export.
            CasObject asset = new CasObject(p.Project) { ObjectName = name, ParentObject = bin, ObjectType = CasObjectType.Asset, AssetType = CasObjectType.Video, AssetFormat = CasFormat.MXF };
            asset.Metadata.AddItem(1033, path);
            // Given as whole thousandths of the length, so 10000 for Harbour's 10 s and 20000 for
            // Market's 20 s.
            asset.Metadata.AddItem(1032, 1000 * seconds);
            asset.Metadata.AddItem(1137, 25.0);
            // All three timecodes are at 25 fps and built from TimeSpan ticks: the first at zero,
            // the other two both at the full length.
            asset.Metadata.AddItem(1079, new CasTimeCode(0L, 25));
            asset.Metadata.AddItem(1080, new CasTimeCode(TimeSpan.FromSeconds(seconds).Ticks, 25));
            asset.Metadata.AddItem(1081, new CasTimeCode(TimeSpan.FromSeconds(seconds).Ticks, 25));
            Assert.True(asset.Save());
            return asset;
        }

        /// <summary>A saved playlist of two clips (files in media) under a new bin.</summary>
        private static MtsPlaylist Evening(PgProject p, string media = "/media")
        {
            // Each call adds a new bin, so two calls in one project never share a parent.
            CasObject bin = p.Add("Bin", CasObjectType.Bin);
            MtsPlaylist playlist = MtsPlaylist.CreateNewPlaylist(bin, "Evening");
            // CreatePlaylistItem builds each item from the saved asset; Harbour is added first and
            // sits at index 0, Market at index 1.
            playlist.VideoTrack.AddItem(MtsPlaylistHelper.CreatePlaylistItem(Clip(p, bin, "Harbour", Path.Combine(media, "harbour.mxf"), 10)));
            playlist.VideoTrack.AddItem(MtsPlaylistHelper.CreatePlaylistItem(Clip(p, bin, "Market", Path.Combine(media, "market.mxf"), 20)));
            // Save(true) stores the playlist with its items, which the tests that reload it rely
            // on.
            Assert.True(playlist.Save(true));
            return playlist;
        }

        /// <summary>The exceptions the code reports through the application informer.</summary>
        private static List<Exception> Errors()
        {
            List<Exception> errors = new List<Exception>();
            Mock<IApplicationInformer> informer = new Mock<IApplicationInformer>();
            // Only the exception is kept, not the message; the callback adds to the list that is
            // returned, so reports made after this method returns still land in the caller's list.
            informer.Setup(i => i.ExceptionMessage(It.IsAny<object>(), It.IsAny<MtsExceptionArg>())).Callback<object, MtsExceptionArg>((s, e) => errors.Add(e.Exception));
            // ServiceLocator is global, so the previous registration is cleared before the mock
            // goes in.
            ServiceLocator.ClearAll();
            ServiceLocator.RegisterService<IApplicationInformer>(informer.Object);
            return errors;
        }

        private static XmlDocument LoadXml(string path)
        {
            // Loads a whole XML file into a DOM so that tests can query it with XPath.
            XmlDocument document = new XmlDocument();
            document.Load(path);
            return document;
        }

        [Fact]
        public void PlaylistIsWrittenInEveryFileFormat()
        {
            // Errors is called first so that the informer is registered before any library code
            // runs.
            List<Exception> errors = Errors();
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            using (PgProject p = new PgProject())
            {
                MtsPlaylist playlist = Evening(p);
                // Only Market is trimmed: its In moves to 2 s while its Out stays at 20 s, giving
                // 18 s; at 25 fps that is frames 50 to 500, 450 long, as the Final Cut and Magic
                // Soft entries expect.
                playlist.VideoTrack[1].In = TimeSpan.FromSeconds(2).Ticks;
                // each clip's in/out or duration in the format's own form: Harbour plays 0-10 s, Market 2-20 s
                // (WPL lists files only; Master Play marks trimmed clips only)
                Dictionary<PlaylistFileFormat, string[]> times = new Dictionary<PlaylistFileFormat, string[]>
                {
                    { PlaylistFileFormat.AirBox_v3, new[] { "harbour.mxf;;10.000;", "market.mxf;2.000;20.000;" } },
                    { PlaylistFileFormat.Elnenor_Library_v3, new[] { "\"Out\" Type=\"Time\">10.000<", "\"In\" Type=\"Time\">2.000<", "\"Duration\" Type=\"Time\">18.000<" } },
                    { PlaylistFileFormat.AirBox_v4_Ply, new[] { "harbour.mxf\"; ; 10.000;", "market.mxf\"; 2.000; 20.000;" } },
                    { PlaylistFileFormat.AirBox_v4_XML, new[] { "Out=\"00:00:10:00\" Duration=\"00:00:10:00\"", "In=\"00:00:02:00\" Out=\"00:00:20:00\" Duration=\"00:00:18:00\"" } },
                    { PlaylistFileFormat.FinalCutPro_v4_XML, new[] { "<in>0</in><out>250</out>", "<in>50</in><out>500</out>" } },
                    { PlaylistFileFormat.Windows_Media_Player_v1, new string[0] },
                    { PlaylistFileFormat.Vegas_Pro, new[] { "harbour.mxf\"; 0; 0; 10000;", "market.mxf\"; 0; 2000; 18000;" } },
                    { PlaylistFileFormat.Aveco_Astra, new[] { "<SOM>00:00:00:00</SOM><Duration>00:00:10:00<", "<SOM>00:00:02:00</SOM><Duration>00:00:18:00<" } },
                    { PlaylistFileFormat.Master_Play, new[] { "market.mxf[00:00:02:00 00:00:20:00]" } },
                    { PlaylistFileFormat.Darim_Air, new[] { "00:00:00:00\t00:00:10:00\t00:00:10:00", "00:00:02:00\t00:00:20:00\t00:00:18:00" } },
                    { PlaylistFileFormat.Darim_Airx, new[] { "in=\"00:00:00:00\" out=\"00:00:10:00\"", "in=\"00:00:02:00\" out=\"00:00:20:00\"" } },
                    { PlaylistFileFormat.Magic_Soft, new[] { "<In>0</In><Out>250</Out>", "<In>50</In><Out>500</Out>" } },
                    { PlaylistFileFormat.SoftLab_XML, new[] { "duration=\"00:00:10.00\"", "duration=\"00:00:20.00\"", "markin=\"00:00:02.00\"" } },
                    { PlaylistFileFormat.SNews, new[] { "In=\"00:00:00:00\" Out=\"00:00:10:00\"", "In=\"00:00:02:00\" Out=\"00:00:20:00\"" } },
                    { PlaylistFileFormat.AirBox_Production_Ply, new[] { "harbour.mxf\";0.000;10.000;", "market.mxf\";2.000;20.000;" } },
                    { PlaylistFileFormat.FinalCutPro_v7_XML, new[] { "<in>0</in><out>250</out>", "<in>50</in><out>500</out>" } },
                    { PlaylistFileFormat.FinalCutPro_v7_XML_for_MAC, new[] { "<in>0</in><out>250</out>", "<in>50</in><out>500</out>" } },
                    { PlaylistFileFormat.FinalCutPro_vX_XML, new[] { "start=\"0/25s\" duration=\"250/25s\"", "start=\"50/25s\" duration=\"450/25s\"" } },
                    { PlaylistFileFormat.Pebble_Beach_XML, new[] { "som=\"00:00:00.00\"", "som=\"00:00:02.00\"" } },
                    { PlaylistFileFormat.VectorBox, new[] { "<FileTrimIn>0</FileTrimIn><FileTrimOut>10000<", "<FileTrimIn>2000</FileTrimIn><FileTrimOut>20000<" } },
                    { PlaylistFileFormat.Elnenor_Player, new[] { "<OutTime><Hour>0</Hour><Minute>0</Minute><Second>10<", "<InTime><Hour>0</Hour><Minute>0</Minute><Second>2<",
                        "<OutTime><Hour>0</Hour><Minute>0</Minute><Second>20<" } },
                };
                // Every value of the enum is exported, so a format added without an entry in times
                // fails at the lookup below with KeyNotFoundException.
                foreach (PlaylistFileFormat format in Enum.GetValues(typeof(PlaylistFileFormat)))
                {
                    // Unknown is not a format to write and has no entry in times.
                    if (format == PlaylistFileFormat.Unknown)
                        continue;
                    // A new exporter is made for each format, and ExportResult is read from that
                    // exporter after Export.
                    PlaylistFileExporter exporter = PlaylistFileExporter.GetFileExporter(format);
                    string path = Path.Combine(folder, format.ToString());
                    // The path is given without an extension; the exporter adds its own, so the
                    // file is read back from the ChangeExtension path.
                    exporter.Export(playlist, path, Encoding.UTF8, false);
                    // The message carries what the informer collected, so a failing format shows
                    // the library's exceptions.
                    Assert.True(exporter.ExportResult == MtsOperationResult.Succeded, format + ": " + string.Join("\n", errors));
                    path = Path.ChangeExtension(path, exporter.DefaultExtension);
                    string text = File.ReadAllText(path);
                    // the XML ones are well formed (SoftLab's is a list of elements with no root)
                    if (text.TrimStart('\uFEFF', ' ', '\r', '\n').StartsWith("<"))
                        using (XmlReader reader = XmlReader.Create(path, new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore,
                            ConformanceLevel = format == PlaylistFileFormat.SoftLab_XML ? ConformanceLevel.Fragment : ConformanceLevel.Document }))
                            while (reader.Read()) { }
                    // VectorBox keeps the trims in its clip files, so their text is appended
                    // before the checks; each FilePath element's text is read as a path as it
                    // stands.
                    if (format == PlaylistFileFormat.VectorBox) // a list of clip files written beside it
                        foreach (XmlNode clipFile in LoadXml(path).SelectNodes("//FilePath"))
                            text += File.ReadAllText(clipFile.InnerText);
                    // each clip is there, by its name or its file
                    Assert.True(text.ToLowerInvariant().Contains("harbour") && text.ToLowerInvariant().Contains("market"), format + ":\n" + text);
                    // Whitespace between tags is removed so that expected fragments such as
                    // "<in>0</in><out>250</out>" match whatever indentation the writer used.
                    string flat = System.Text.RegularExpressions.Regex.Replace(text, @">\s+<", "><");
                    // Each expected fragment must appear in the flattened text; an empty array, as
                    // for WPL, checks nothing beyond the clip names.
                    foreach (string time in times[format])
                        Assert.True(flat.Contains(time), format + " lacks " + time + ":\n" + text);
                }
            }
            Directory.Delete(folder, true);
        }

        [Fact]
        public void VectorBoxClipFilesKeepTheTrimsOfAnAssetPlayedTwice()
        {
            List<Exception> errors = Errors();
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            using (PgProject p = new PgProject())
            {
                MtsPlaylist playlist = Evening(p);
                // Harbour again after Market, from 4 s in
                MtsPlaylistItem again = MtsPlaylistHelper.CreatePlaylistItem(playlist.VideoTrack[0].Asset);
                // The third item reuses Harbour's asset but starts 4 s in.
                again.In = TimeSpan.FromSeconds(4).Ticks;
                playlist.VideoTrack.AddItem(again);
                PlaylistFileExporter exporter = PlaylistFileExporter.GetFileExporter(PlaylistFileFormat.VectorBox);
                string path = Path.Combine(folder, "evening");
                exporter.Export(playlist, path, Encoding.UTF8, false);
                Assert.True(exporter.ExportResult == MtsOperationResult.Succeded, string.Join("\n", errors));
                // One clip file is written for each playlist item rather than each asset, listed
                // in track order, so three come back; the third trims in at 4000, thousandths of
                // its 4 s.
                string[] clips = LoadXml(Path.ChangeExtension(path, exporter.DefaultExtension)).SelectNodes("//FilePath").Cast<XmlNode>()
                    .Select(n => File.ReadAllText(n.InnerText)).ToArray();
                Assert.Equal(3, clips.Length);
                Assert.Contains("<FileTrimIn>0</FileTrimIn>", clips[0]);
                // Harbour's first use keeps its trim of 0 even though the same asset plays again
                // later with a different trim.
                Assert.Contains("<FileTrimIn>4000</FileTrimIn>", clips[2]);
            }
            Directory.Delete(folder, true);
        }

        [Fact]
        public void PrompterTextIsWrittenAsTxtRtfAndXml()
        {
            // The returned list is not used; the call only registers the informer.
            Errors();
            // The folder is not created here; the exports below write into it.
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            using (PgProject p = new PgProject())
            {
                MtsPlaylist playlist = Evening(p);
                CasField script = new CasField { GUID = Guid.NewGuid().ToString(), ParentFieldID = p.Project.RootField.ID, Type = CasFieldType.Text };
                script.Names[0] = "Script";
                Assert.True(p.Db.FieldAdd(script));
                // Each item gets a Script value naming it, stored against its asset in language 0,
                // which is the text the prompter exports as content.
                foreach (MtsPlaylistItem item in playlist.VideoTrack.Items)
                    Assert.True(p.Db.MetadataAdd(new CasMetadataItem(script, "Read: " + item.Name) { ObjectID = item.AssetID, LanguageIndex = 0 }));

                // the prompter's settings: its output folder, a folder per playlist, the content field and the format
                CasObject prompter = new CasObject(p.Project) { ObjectName = "Desk", ObjectType = CasObjectType.Prompter };
                prompter.Metadata.AddItem(3601, folder);
                prompter.Metadata.AddItem(3603, true);
                prompter.Metadata.AddItem(3610, script.ID);
                foreach (PrompterFileFormat format in new[] { PrompterFileFormat.TXT, PrompterFileFormat.RTF, PrompterFileFormat.XML })
                {
                    // The same key is added again each round, and the exporter built right after
                    // reports the new format, so the value added last is the one used.
                    prompter.Metadata.AddItem(3606, (int)format);
                    // A new exporter is created for each format from the prompter's current
                    // settings and disposed before the next round.
                    using (PrompterTextExporter exporter = PrompterTextExporter.CreateExporter(prompter))
                    {
                        Assert.Equal(format, exporter.FileFormat);
                        // "script" is the base name of the file written in the playlist's folder;
                        // the extension follows the format.
                        Assert.Equal(MtsOperationResult.Succeded, exporter.Export(playlist, RealizeTrackOption.VideoTrack, prompter, "script", Encoding.UTF8));
                    }
                }
                // the second and third exports found the playlist's folder taken and made "Evening 1" and "Evening 2"
                string txt = File.ReadAllText(Path.Combine(folder, "Evening", "script.txt"));
                // Harbour's text must come before Market's, as on the track; an IndexOf of -1 for
                // Harbour fails the first half.
                Assert.True(txt.IndexOf("Read: Harbour") >= 0 && txt.IndexOf("Read: Harbour") < txt.IndexOf("Read: Market"), txt);
                Assert.Contains("Read: Market", File.ReadAllText(Path.Combine(folder, "Evening 1", "script.rtf")));
                // The XML file holds one PlaylistAssets/Asset element per item, each with its
                // content text.
                XmlNodeList contents = LoadXml(Path.Combine(folder, "Evening 2", "script.xml")).SelectNodes("/PlaylistAssets/Asset/Content");
                Assert.Equal(new[] { "Read: Harbour", "Read: Market" }, new[] { contents[0].InnerText, contents[1].InnerText });
            }
            Directory.Delete(folder, true);
        }

        [Fact]
        public void EmptyPlaylistIsDeletedToTheRecycleBinAndForGood()
        {
            Errors();
            using (PgProject p = new PgProject())
            {
                // An empty playlist is saved so that both delete paths run against a stored
                // object.
                MtsPlaylist playlist = MtsPlaylist.CreateNewPlaylist(p.Add("Bin", CasObjectType.Bin), "Empty");
                Assert.True(playlist.Save(true));
                // Delete(false) must succeed first, then Delete(true), after which ObjectGet finds
                // nothing and returns null.
                Assert.True(playlist.Delete(false));
                Assert.True(playlist.Delete(true));
                Assert.Null(p.Db.ObjectGet(playlist.ObjectID));
            }
        }

        [Fact]
        public void TimelineIsSavedAndLoaded()
        {
            using (PgProject p = new PgProject())
            {
                // CreateNew gives an unsaved timeline; its project, parent and name are set before
                // Save.
                MtsTimeline timeline = MtsTimeline.CreateNew();
                timeline.OwnerProject = p.Project;
                timeline.ParentObject = p.Add("Cuts", CasObjectType.Bin);
                timeline.ObjectName = "Opening";
                MtsTimelineTrack video = new MtsTimelineTrack { Order = 0, TrackType = PlaylistTrackType.Video };
                // Placed 10 s into the timeline and playing 2 s to 7 s of its file, so it occupies
                // 10 s to 15 s; the fade-in lasts 1 s.
                MtsTimelineItem shot = new MtsTimelineItem { ID = 1, Name = "Harbour", FileUNCPath = "/media/harbour.mxf", TimeLineIn = TimeSpan.FromSeconds(10),
                    MarkIn = TimeSpan.FromSeconds(2), MarkOut = TimeSpan.FromSeconds(7), FadeIn = new MtsTimelineFadeParams { Duration = TimeSpan.FromSeconds(1), EndPercent = 100 } };
                video.Items.Add(shot);
                timeline.Tracks.Add(video);
                // Markers are set as a whole list; one marker with a note is enough to show they
                // are stored.
                timeline.TimelineMarkers = new List<MtsTimeline.MtsTimelineMarker> { new MtsTimeline.MtsTimelineMarker(TimeSpan.FromSeconds(12), "cue") };
                Assert.True(timeline.Save());

                // The object comes back from the store through ObjectGet; LoadMetadata and
                // LoadItems are called on it before its tracks and markers are checked.
                MtsTimeline read = (MtsTimeline)p.Db.ObjectGet(timeline.ObjectID);
                read.LoadMetadata();
                Assert.True(read.LoadItems());
                // The loaded item is a separate instance, so this passes only when the type's
                // equality finds it matches the saved shot.
                Assert.Equal(shot, Assert.Single(Assert.Single(read.Tracks).Items));
                Assert.Equal("cue", Assert.Single(read.TimelineMarkers).Note);
                // the duration is where the last item ends: 10 s in, 5 s long
                Assert.Equal(TimeSpan.FromSeconds(15), read.Duration);
                // No frame rate was set on the timeline, so 25 comes from its default.
                Assert.Equal(25.0, read.Framerate);
            }
        }

        [Fact]
        public void FormattingTemplateReadsMetadataFromAName()
        {
            using (PgProject p = new PgProject())
            {
                // Adds a field of the given type under the project's root field and returns it
                // with its new ID.
                Func<string, CasFieldType, CasField> field = (name, type) =>
                {
                    CasField f = new CasField { GUID = Guid.NewGuid().ToString(), ParentFieldID = p.Project.RootField.ID, Type = type };
                    f.Names[0] = name;
                    Assert.True(p.Db.FieldAdd(f));
                    return f;
                };
                CasField desk = field("Desk", CasFieldType.String), number = field("Number", CasFieldType.Number);
                CasField title = field("Title", CasFieldType.String), aired = field("Aired", CasFieldType.Date);

                // "NEWS-0042_Harbour fire_clip_20240102": four letters, a dash, a number, a title and a name up to '_', a date
                MtsFormattingTemplate template = new MtsFormattingTemplate { Name = "Clip names" };
                // DataLength 4 takes exactly four characters, "NEWS", and shows as (4) in the
                // format string.
                template.AddStep(new ObmenoDataFormattingStep(desk) { DataLength = 4 });
                // A literal step: it matches the dash and yields no value.
                template.AddStep(new MtsTextFormattingStep { TextString = "-" });
                // Number and Title have no fixed length; each reads up to the next '_', giving
                // "0042" and "Harbour fire".
                foreach (CasField f in new[] { number, title })
                    template.AddStep(new ObmenoDataFormattingStep(f) { FixedLength = false, Seperators = new List<string> { "_" } });
                // The variable step reads "clip" up to the next '_' and shows as [AssetName{'_'}];
                // it yields no metadata value, so five reading steps give four values.
                template.AddStep(new MtsVariableFormattingStep { FixedLength = false, Seperators = new List<string> { "_" } });
                // The date format is eight characters long, shown as (8), and reads the last part
                // as a DateTime.
                template.AddStep(new ObmenoDataFormattingStep(aired) { FormatString = "yyyyMMdd" });
                // The template is stored in the project and read back by its GUID, so the
                // extraction runs on the stored copy.
                Assert.True(ObmenoFormattingTemplateHelper.SaveTemplate(p.Project, template));

                // as the files put in a bin are named: through the asset's project
                MtsFormattingTemplate read = ObmenoFormattingTemplateHelper.GetTemplate(p.Project, template.GUID);
                Assert.Equal("[Desk (4)]-[Number{'_'}][Title{'_'}][AssetName{'_'}][Aired (8)]", read.GetFormatString());
                // Values come back in step order, each paired with its field; the number is parsed
                // as a long, 42 from "0042".
                List<CasMetadataItem> values = read.ExtractData("NEWS-0042_Harbour fire_clip_20240102");
                Assert.Equal(new object[] { "NEWS", 42L, "Harbour fire", new DateTime(2024, 1, 2) }, values.ConvertAll(v => v.Value).ToArray());
                Assert.Equal(new[] { desk.ID, number.ID, title.ID, aired.ID }, values.ConvertAll(v => v.Field.ID).ToArray());
            }
        }

        [Fact]
        public void PlaylistContentIsCollectedForRealization()
        {
            List<Exception> errors = Errors();
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            // FullName gives absolute paths, used both for the asset files and as the copy target.
            string media = Directory.CreateDirectory(Path.Combine(folder, "media")).FullName;
            string server = Directory.CreateDirectory(Path.Combine(folder, "server")).FullName;
            using (PgProject p = new PgProject())
            {
                MtsPlaylist playlist = Evening(p, media);
                // Files are written under the names the assets point to, with their names as
                // content, so the collector has real files to copy.
                foreach (string name in new[] { "harbour.mxf", "market.mxf" })
                    File.WriteAllText(Path.Combine(media, name), name);

                // as the realization wizard hands it on: the accessible assets of the playlist, nothing nearline, offline or to transcode
                p.Project.CurrentUser = new CasUser { UserID = Guid.NewGuid().ToString(), Username = "editor" };
                MtsRealizationWizardInfo wizard = new MtsRealizationWizardInfo();
                // The server folder is the target the collector copies into.
                wizard.WizardSettings.ContentLocation = server;
                MtsContentCollector collector = new MtsContentCollector(wizard.WizardSettings);
                // Only the accessible list holds items; every other list is set, empty, before
                // Start.
                collector.SetAccessibleList(playlist.GetUsedAssets());
                collector.SetNearlineList(new List<ContentCollectorItem>());
                collector.SetOfflineList(new List<ContentCollectorItem>());
                collector.SetTranscodeList(new List<ContentCollectorItem>());
                collector.SetAttachmentList(new List<AttachmentFileItem>());
                collector.SetTargetFileSearchResults(new List<TargetFileSearchRecord>());
                System.Threading.ManualResetEventSlim finished = new System.Threading.ManualResetEventSlim();
                // The handler sets an event that stays set, so the wait succeeds even if Finished
                // is raised before Wait begins.
                collector.Finished += (sender, result) => finished.Set();
                collector.Start();
                // Sixty seconds bounds the wait; a collector that never finishes fails the test
                // here.
                Assert.True(finished.Wait(TimeSpan.FromSeconds(60)));

                Assert.True(collector.OverallResult == MtsOperationResult.Succeded, string.Join("\n", errors));
                // Both files end up in the server folder under their own names, sorted here so the
                // comparison is stable.
                Assert.Equal(new[] { "harbour.mxf", "market.mxf" }, Directory.GetFiles(server).Select(Path.GetFileName).OrderBy(n => n));
                Assert.Equal(2, collector.FinishedList.Count);
                collector.Dispose();
            }
            Directory.Delete(folder, true);
        }

        [Fact]
        public void AirBoxPly_PlaceholderClipEndsItsLine()
        {
            Errors();
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            using (PgProject p = new PgProject())
            {
                MtsPlaylist playlist = Evening(p);
                // A 5 s EmptyTime item named gap goes in at index 1, between Harbour and Market.
                playlist.VideoTrack.InsertItem(new MtsPlaylistItem { Name = "gap", ItemType = PlaylistItemType.EmptyTime, Out = TimeSpan.FromSeconds(5).Ticks }, 1);
                PlaylistFileExporter exporter = PlaylistFileExporter.GetFileExporter(PlaylistFileFormat.AirBox_v4_Ply);
                string path = Path.Combine(folder, "evening");
                // ReadAllLines compares whole lines, so the placeholder's text must fill a line
                // exactly, with nothing of Market joined to it.
                exporter.Export(playlist, path, Encoding.UTF8, false);

                // the placeholder's clip line stands alone; the next item starts on a line of its own
                Assert.Contains("Undefined clip;;5.000;;", File.ReadAllLines(Path.ChangeExtension(path, exporter.DefaultExtension)));
            }
            Directory.Delete(folder, true);
        }

        [Fact]
        public void FinalCutPro4_PlaceholderAndAnAssetNotLoadedYetAreWritten()
        {
            List<Exception> errors = Errors();
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            using (PgProject p = new PgProject())
            {
                MtsPlaylist playlist = Evening(p);
                playlist.VideoTrack.InsertItem(new MtsPlaylistItem { Name = "gap", ItemType = PlaylistItemType.EmptyTime, Out = TimeSpan.FromSeconds(5).Ticks }, 1);
                // After the insert Market sits at index 2; its metadata is dropped, so the
                // exporter has to read it again to find the frame rate.
                playlist.VideoTrack[2].Asset.Metadata = null;
                PlaylistFileExporter exporter = PlaylistFileExporter.GetFileExporter(PlaylistFileFormat.FinalCutPro_v4_XML);
                string path = Path.Combine(folder, "evening");
                exporter.Export(playlist, path, Encoding.UTF8, false);
                Assert.True(exporter.ExportResult == MtsOperationResult.Succeded, string.Join("\n", errors));

                // Market's metadata read for its rate; the placeholder's 5 s at the playlist's
                // 25 fps, after Harbour's 10 s, with no file
                string flat = System.Text.RegularExpressions.Regex.Replace(File.ReadAllText(Path.ChangeExtension(path, exporter.DefaultExtension)), @">\s+<", "><");
                // The gap's 5 s at 25 fps is 125 frames; it starts at 250, after Harbour's 10 s,
                // and ends at 250 + 125 = 375.
                Assert.Contains("<name>gap</name><duration>125</duration><rate><timebase>25</timebase></rate><in>0</in><out>125</out><start>250</start><end>375</end>", flat);
                // The placeholder has no file, so its pathurl is empty.
                Assert.Contains("<name>gap</name><pathurl></pathurl>", flat);
            }
            Directory.Delete(folder, true);
        }

        [Fact]
        public void TimeCode_OneMinuteAt2997KeepsItsPartsThroughArithmetic()
        {
            // One minute at 29.97 fps built from its parts; adding a zero timecode must print the
            // same parts, 00:01:00:00.
            TimeCode minute = new TimeCode(0, 1, 0, 0, 29.97);
            Assert.Equal("00:01:00:00", (minute + new TimeCode(0, 0, 0, 0, 29.97)).ToString());
        }

        [Fact]
        public void Playlist_VideoInterclipIsKeptWhenLoaded()
        {
            using (PgProject p = new PgProject())
            {
                MtsPlaylist playlist = Evening(p);
                // The first item's asset, Harbour.
                int interclip = playlist.VideoTrack[0].AssetID;
                // Harbour's asset ID is stored in the playlist's own metadata before FillPlaylist
                // reloads the playlist.
                playlist.Metadata.AddItem(3308, interclip);

                MtsPlaylistHelper.FillPlaylist(playlist);

                Assert.NotNull(playlist.VideoInterclip);
                Assert.Equal(interclip, playlist.VideoInterclip.AssetID);
                // The interclip is held apart from the track, which still has only its two items.
                Assert.Equal(2, playlist.VideoTrack.ItemCount);
            }
        }

        private static MtsPlaylistItem Clip(string name, long seconds)
        {
            // A bare item with no asset or database; it plays from 0 to the given length in
            // TimeSpan ticks.
            return new MtsPlaylistItem { Name = name, ItemType = PlaylistItemType.Asset, In = 0, Out = TimeSpan.FromSeconds(seconds).Ticks };
        }

        [Fact]
        public void Track_AddMoveRemove_KeepsOrderTimesAndDuration()
        {
            // A playlist with no project or database; its tracks work on the items alone.
            MtsPlaylist playlist = new MtsPlaylist();
            MtsPlaylistItem a = Clip("a", 10), b = Clip("b", 20), c = Clip("c", 30);
            playlist.VideoTrack.AddItem(a);
            playlist.VideoTrack.AddItem(b);
            playlist.VideoTrack.AddItem(c);

            // Lengths add up along the track: 10 + 20 + 30 = 60 s, and c starts at 10 + 20 = 30 s.
            Assert.Equal(TimeSpan.FromSeconds(60).Ticks, playlist.VideoTrack.TotalDuration);
            Assert.Equal(TimeSpan.FromSeconds(30).Ticks, c.TimelineIn);

            // c moves to the front: the positions and timeline times follow
            playlist.VideoTrack.MoveItem(c, 0);
            // The order is now c, a, b, so b is at index 2 and a starts after c's 30 s.
            Assert.Equal(0, c.ItemIndex);
            Assert.Equal(2, b.ItemIndex);
            Assert.Equal(TimeSpan.FromSeconds(30).Ticks, a.TimelineIn);

            // an item of one track can't go into the other
            Assert.Throws<InvalidOperationException>(() => playlist.AudioTrack.AddItem(a));

            // Removing c clears its OwnerTrack, moves a back to index 0 and leaves 10 + 20 = 30 s,
            // and the track is marked modified.
            playlist.VideoTrack.RemoveItem(c);
            Assert.Null(c.OwnerTrack);
            Assert.Equal(0, a.ItemIndex);
            Assert.Equal(TimeSpan.FromSeconds(30).Ticks, playlist.VideoTrack.TotalDuration);
            Assert.True(playlist.VideoTrack.IsModified);

            // a copy takes the content, not the identity, and goes to the audio track
            a.ItemID = 7;
            a.FixedStartTime = TimeSpan.FromHours(8).Ticks;
            // The copy gets ItemID -1 but keeps the fixed start time, and adding it to the audio
            // track makes its track type Audio.
            MtsPlaylistItem copy = new MtsPlaylistItem(a, false);
            playlist.AudioTrack.AddItem(copy);
            Assert.Equal(-1, copy.ItemID);
            Assert.Equal(PlaylistTrackType.Audio, copy.TrackType);
            Assert.True(copy.HasFixedStartTime);
        }

        [Fact]
        public void Item_SchedulingValues_SurviveTheStoredText()
        {
            MtsPlaylistItem item = Clip("news", 5);
            // 19 hours in ticks with a DayOffset of 1; these values, the category and the extra
            // property are all written into AdditionalData.
            item.FixedStartTime = TimeSpan.FromHours(19).Ticks;
            item.DayOffset = 1;
            item.LoopClip = true;
            item.Category = "News";
            item.AdditionalProperties["GPINo"] = "3";

            // A fresh item given only that text reads every value back from it.
            MtsPlaylistItem stored = new MtsPlaylistItem { AdditionalData = item.AdditionalData };

            Assert.Equal(item.FixedStartTime, stored.FixedStartTime);
            Assert.Equal(1, stored.DayOffset);
            Assert.True(stored.LoopClip);
            Assert.Equal("News", stored.Category);
            Assert.Equal("3", stored.AdditionalProperties["GPINo"]);
            // StartEarlier was never set, so it reads back as -1.
            Assert.Equal(-1, stored.StartEarlier);
        }

        [Fact]
        public void Censors_AMalformedEntryIsSkippedAndTheRestRead()
        {
            // the second entry has no end; the censors around it are kept, in order
            List<CasCensorData> censors = MtsCensorHelper.CreateCensorsFromString("1:3;4;10:12", CasCensorType.Audio);

            // Entries are split on ';' and each start and end on ':'; "4" has no end and is
            // dropped, leaving 1-3 and 10-12 in input order.
            Assert.Equal("1-3 10-12", string.Join(" ", censors.Select(c => c.Start + "-" + c.End)));
            // The censor type passed in is applied to every entry read.
            Assert.All(censors, c => Assert.Equal(CasCensorType.Audio, c.CensorType));
        }

        [Fact]
        public void Cmx3600_WrittenAndReadBack()
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".edl");
            try
            {
                // One cut event from reel AX; the A2_V edit mode carries video and one audio
                // channel, which is checked after reading.
                MtsEDL edl = new MtsEDL { Title = "cut" };
                edl.Events.Add(new EDLEvent
                {
                    ReelName = "AX",
                    EditMode = EditMode.A2_V,
                    TransitionType = TransitionType.C,
                    SourceIn = new CasTimeCode(10.48, 25),
                    SourceOut = new CasTimeCode(12.0, 25)
                });
                // Record times start at 3600 s, one hour, at 25 fps; the source runs from 10.48 s
                // (10 s and 0.48 × 25 = 12 frames) to 12.0 s, or 38 frames, so record out lands 1
                // s and 13 frames after record in.
                edl.CalculateRecordTimes(25, 3600);
                // Save reports success as a bool; the file is then read by a separate CMXReader.
                Assert.True(edl.Save(path, EDLType.CMX_3600));

                // CMXReader parses the file from scratch, so each field checked below made it
                // through the text form.
                MtsEDL read = new CMXReader().Read(path);

                Assert.Equal("cut", read.Title);
                EDLEvent ev = Assert.Single(read.Events);
                Assert.True(ev.IsValid);
                Assert.Equal(EditMode.A2_V, ev.EditMode);
                Assert.True(EDLUtility.IsEditModeHasVideo(ev.EditMode));
                Assert.Equal(1, EDLUtility.GetAudioChannelCount(ev.EditMode));
                Assert.Equal("AX", ev.ReelName);
                Assert.Equal(TransitionType.C, ev.TransitionType);
                // the timecodes come back as written, hh:mm:ss:ff (10 s and 12 frames in; 1.52 s long from one hour)
                Assert.Equal("00:00:10:12 00:00:12:00 01:00:00:00 01:00:01:13", string.Join(" ", Array.ConvertAll(new[] { ev.SourceIn, ev.SourceOut, ev.RecordIn, ev.RecordOut },
                    tc => string.Format("{0:00}:{1:00}:{2:00}:{3:00}", tc.Hours, tc.Minutes, tc.Seconds, tc.Frame))));
            }
            finally
            {
                // The EDL file is removed whether or not the checks pass.
                File.Delete(path);
            }
        }
    }
}
