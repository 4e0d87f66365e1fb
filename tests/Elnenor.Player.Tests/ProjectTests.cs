using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Base;
using Data;
using Elnenor.Player.Engine.Playlist;
using Elnenor.Player.Operations;
using Elnenor.Player.Project;
using Elnenor.Player.Services;
using Net;
using Playout;
using Project.Settings;
using ProjectOutput;
using Xunit;

namespace Elnenor.Player.Tests
{
    [Collection("Player domain")]
    public class ProjectTests
    {
        /// <summary>
        /// A project with two clips in its playlist (one trimmed), the end operation Loop and a
        /// rundown with its output settings and an item is saved; the File menu's New Project
        /// empties the Player and leaves no clip cued; opening the file brings it all back. A file that is no project does
        /// not open and leaves the open project as it is. The opened clips hold their files' media
        /// details (a mono and a stereo WAV).
        /// </summary>
        [Fact]
        public void AProjectIsSavedAndOpenedWithItsPlaylistRundownsAndOutputSettings()
        {
            string projectFile = Path.Combine(Path.GetTempPath(), "elnenor-player-project.xml");
            string[] log = PlayerDomain.Run(args =>
            {
                PlayerDomain.OpenFile(args[0]);
                PlayerDomain.OpenFile(args[1]);
                var controller = ServiceLocator.GetService<PlaybackController>();
                controller.Items[1].SetRange(new TimeCode(2L), new TimeCode(8L));
                controller.Cue(1);
                var projects = ServiceLocator.GetService<IProjectManager>();
                ServiceLocator.GetService<IProjectSettings>().PlaylistEndOperation = PlaylistEndOperationType.Loop;
                var rundown = new ProjectOutputItem { Name = "Evening" };
                rundown.SetOutputSettings(new ProjectOutputSettings { DeviceName = "Output 1", VideoFormatName = "HD 1080i 50" });
                rundown.AddSlot(projects.CreatePlaylistItem(new ProjectPlaylistItem { Name = "Opener", SourcePath = args[0], InTime = new TimeCode(0L), OutTime = new TimeCode(5L) }));
                projects.AddRundown(rundown);
                var result = new List<string> { "changed " + projects.CanSave() };

                projects.SaveProject(args[2]);
                result.Add("saved " + projects.CanSave() + " " + projects.GetCurrentProject().Name);
                ServiceLocator.GetService<IOperationManager>().GetOperation("New Project").Run();
                result.Add("new " + controller.Items.Count + " " + projects.RundownList.Count + " " + controller.PlaylistEndOperation + " " + controller.CurrentIndex);

                result.Add("opened " + projects.ImportProject(args[2]));
                result.AddRange(controller.Items.Select(clip => clip.Name + " " + clip.InTime.TotalFrames + "-" + clip.OutTime.TotalFrames + " " + (clip.SourcePath == args[1]) + " " + clip.GetMediaDetails()?.AudioChannelCount));
                var opened = projects.GetCurrentRundown();
                var output = opened.GetOutputSettings();
                var slot = opened.GetSlots().Single();
                result.Add(opened.Name + " " + output.DeviceName + " " + output.VideoFormatName + " " + slot.Name + " " + slot.OutTime.TotalFrames + " " + (slot.OwnerRundown == opened));
                result.Add(controller.PlaylistEndOperation + " " + projects.CanSave());

                File.WriteAllText(args[3], "no project");
                result.Add("other " + projects.ImportProject(args[3]) + " " + controller.Items.Count + " " + projects.GetCurrentProject().Name);
                return result.ToArray();
            }, PlayerDomain.MakeClip("project-first", 0.4, 0.5), PlayerDomain.MakeClip("project-second", 0.4, 0.5, 0.25), projectFile, projectFile + ".txt");

            Assert.Equal(new[]
            {
                "changed True",
                "saved False elnenor-player-project",
                "new 0 0 None -1",
                "opened True",
                "elnenor-player-project-first 0-10 False 1",
                "elnenor-player-project-second 2-8 True 2",
                "Evening Output 1 HD 1080i 50 Opener 5 True",
                "Loop False",
                "other False 2 elnenor-player-project"
            }, log);
        }

        /// <summary>
        /// New Project on a project with unsaved changes asks first: Cancel keeps it, the first
        /// button (yes) saves it to its file before the new one, No drops the changes.
        /// </summary>
        [Fact]
        public void ClosingAProjectWithUnsavedChangesAsksToSaveThem()
        {
            string projectFile = Path.Combine(Path.GetTempPath(), "elnenor-player-unsaved.xml");
            string[] log = PlayerDomain.Run(args =>
            {
                var projects = ServiceLocator.GetService<IProjectManager>();
                var items = ServiceLocator.GetService<PlaybackController>().Items;
                var window = Application.OpenForms.OfType<Elnenor.Player.UI.FrmMain>().First();
                var result = new List<string>();
                PlayerDomain.OpenFile(args[0]);
                projects.SaveProject(args[1]);
                foreach (string button in new[] { "cancelButton", "okButton", "noButton" })
                {
                    PlayerDomain.OpenFile(args[0]);
                    var newProject = window.BeginInvoke((Action)(() => ServiceLocator.GetService<IOperationManager>().GetOperation("New Project").Run()));
                    PlayerDomain.WaitFor(() => Application.OpenForms.OfType<MessageForm>().Any());
                    var message = Application.OpenForms.OfType<MessageForm>().Single();
                    window.Invoke((Action)(() => ((Button)typeof(MessageForm).GetField(button, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(message)).PerformClick()));
                    // New Project goes on once the message's loop has ended.
                    newProject.AsyncWaitHandle.WaitOne(10000);
                    result.Add(button + " " + items.Count + " " + projects.CanSave());
                }
                projects.ImportProject(args[1]);
                result.Add("file " + items.Count);
                return result.ToArray();
            }, PlayerDomain.MakeClip("unsaved", 0.2, 0.5), projectFile);

            Assert.Equal(new[] { "cancelButton 2 True", "okButton 0 False", "noButton 0 False", "file 3" }, log);
        }
    }
}
