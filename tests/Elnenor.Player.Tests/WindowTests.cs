using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Base;
using Clips;
using Data;
using Elnenor.Player.Operations;
using Elnenor.Player.Services;
using Elnenor.Player.UI;
using Elnenor.Player.UI.Menu;
using Elnenor.Player.UI.Options;
using Playout;
using VuMeters;
using Xunit;

namespace Elnenor.Player.Tests
{
    /// <summary>
    /// The Player's windows, run from its start: the main window's controls on the playlist the
    /// controller plays, and the windows its menu and buttons open.
    /// </summary>
    [Collection("Player domain")]
    public class WindowTests
    {
        /// <summary>
        /// An opened clip shows as a row of the playlist; played from the status buttons, the
        /// status shows the position and the program meters the clip's levels (0.5 and 0.25 of
        /// full scale); the clip edited from the playlist shows in the preview.
        /// </summary>
        [Fact]
        public void MainWindowShowsThePlaylistPreviewStatusAndMeters()
        {
            string[] seen = PlayerDomain.Run(clips =>
            {
                var window = Main();
                PlayerDomain.OpenFile(clips[0]);
                var shown = new List<string>();
                OnUi(() =>
                {
                    var grid = Find<DataGridView>(Find<CtrlPlaylist>(window));
                    shown.Add(grid.RowCount + " " + grid.Rows[0].Cells["nameColumn"].Value);
                    Find<Button>(Find<CtrlPlaylistStatus>(window), "btnPlay").PerformClick();
                });
                var meters = OnUi(() => Find<VuMeterPanel>(window).Meters);
                PlayerDomain.WaitFor(() => OnUi(() => meters.Channels[1].Level) == -12);
                OnUi(() =>
                {
                    shown.Add(string.Join(" ", meters.Channels.Take(3).Select(channel => channel.Level)));
                    shown.Add(Find<Label>(Find<CtrlPlaylistStatus>(window), "lblRemainderSeconds").Text);
                    var playlist = Find<CtrlPlaylist>(window);
                    playlist.SetSelectedIndex(0);
                    playlist.EditSelectedItem();
                });
                PlayerDomain.WaitFor(() => OnUi(() => Find<Label>(Find<CtrlPreviewPlayback>(window), "lblCueInOut").Text) != "");
                shown.Add(OnUi(() => Find<Label>(Find<CtrlPreviewPlayback>(window), "lblCueInOut").Text));
                ServiceLocator.GetService<PlaybackController>().Stop();
                return shown.ToArray();
            }, PlayerDomain.MakeClip("main-window", 2, 0.5, 0.25));

            Assert.Equal("1 elnenor-player-main-window", seen[0]);
            Assert.Equal("-6 -12 0", seen[1]);
            Assert.NotEqual("00.00:00", seen[2]);
            Assert.Equal("elnenor", seen[3]);
        }

        /// <summary>
        /// Tools/Options shows the six pages; the MOS and proxy pages, with no port saved yet (MOS
        /// off, no other settings saved), say so. The mirror page's settings are saved on OK, except a port that is not a number,
        /// and show again when the window opens next.
        /// </summary>
        [Fact]
        public void OptionsOpenFromTheMenuAndThePagesReadAndSaveTheirSettings()
        {
            string[] seen = PlayerDomain.Run(new[] { "MOSControlSettings.Enabled", "False" }, args =>
            {
                var shown = new List<string>();
                var options = OpenFromMenu<FrmOptions>("Tools", "Options...");
                OnUi(() =>
                {
                    shown.Add(string.Join(",", options.Pages.Select(page => page.GetType().Name)));
                    shown.Add(options.ErrorText);
                    var mirror = (Control)options.Pages.Single(page => page is CtrlMirrorModeSettings);
                    Find<CheckBox>(mirror, "chkChkUseMirror").Checked = true;
                    Find<TextBox>(mirror, "txtMirrorModeClientIP").Text = "mirror.local";
                    Find<TextBox>(mirror, "txtSignalPort").Text = "80a";
                    options.Apply();
                });
                var settings = ServiceLocator.GetService<ISettingsStore>().Settings;
                shown.Add(settings.GetString("MirrorModeSettings.IsMirrorModeEnabled") + " " + settings.GetString("MirrorModeSettings.MirrorModeClientIP") + " " + settings.GetString("MirrorModeSettings.MirrorModeSignalPort", "none"));
                shown.Add(File.ReadAllText(ServiceLocator.GetService<ISettingsStore>().GetRecentFolder()).Contains("mirror.local").ToString());
                options = OpenFromMenu<FrmOptions>("Tools", "Options...");
                OnUi(() =>
                {
                    var mirror = (Control)options.Pages.Single(page => page is CtrlMirrorModeSettings);
                    shown.Add(Find<TextBox>(mirror, "txtMirrorModeClientIP").Text);
                    options.Close();
                });
                return shown.ToArray();
            });

            Assert.Equal("CtrlMisc,CtrlLanguage,CtrlMATROXSourceSettings,CtrlMOSControlSettings,CtrlMirrorModeSettings,CtrlProxySettings", seen[0]);
            Assert.StartsWith("MOS Control: ", seen[1]);
            Assert.Contains(Environment.NewLine + "Proxy: ", seen[1]);
            Assert.Equal("True mirror.local none", seen[2]);
            Assert.Equal("True", seen[3]);
            Assert.Equal("mirror.local", seen[4]);
        }

        /// <summary>
        /// The status's Mix button opens the channel mix of the clip on the program output; a
        /// ticked output routes the input there as well, and OK gives the clip that mix.
        /// </summary>
        [Fact]
        public void TheAudioChannelMixDialogRoutesTheProgramClipsInputs()
        {
            string[] seen = PlayerDomain.Run(clips =>
            {
                PlayerDomain.OpenFile(clips[0]);
                var controller = ServiceLocator.GetService<PlaybackController>();
                controller.Cue(0);
                var window = Main();
                window.BeginInvoke((Action)(() => Find<Button>(Find<CtrlPlaylistStatus>(window), "btnOpenAudioMixer").PerformClick()));
                PlayerDomain.WaitFor(() => Application.OpenForms.OfType<FormAudioMixer>().Any());
                var mixer = Application.OpenForms.OfType<FormAudioMixer>().Single();
                OnUi(() =>
                {
                    var grid = Find<DataGridView>(mixer);
                    grid.Rows[0].Cells["colCh02"].Value = true;
                    Find<Button>(mixer, "btnOkay").PerformClick();
                });
                var mix = controller.CurrentClip.MixerSettings;
                return new[] { mixer.DialogResult.ToString(), mix.MixerInputArray[0].OutputSwitch.ToString(), mix.MixerInputArray[1].OutputSwitch.ToString() };
            }, PlayerDomain.MakeClip("mix", 1, 0.5, 0.25));

            Assert.Equal(new[] { "OK", "3", "2" }, seen);
        }

        /// <summary>
        /// Help/About shows the Player's version with the control server it answers on.
        /// </summary>
        [Fact]
        public void TheAboutBoxShowsTheVersionAndTheControlServer()
        {
            string text = PlayerDomain.Run(args =>
            {
                var about = OpenFromMenu<FrmAbout>("Help", "About...");
                string text = OnUi(() => about.Text + " | " + Find<Label>(about, "lblVersion").Text);
                OnUi(() => about.Close());
                PlayerDomain.WaitFor(() => !Application.OpenForms.OfType<FrmAbout>().Any());
                return text;
            });

            Assert.StartsWith("About Elnenor Player | Version 3.9.3.0 (", text);
            Assert.EndsWith(", http://localhost:5000/)", text);
        }

        /// <summary>
        /// A menu item made with an operation's name and no operation holds the operation
        /// registered under that name, and keeps the id and text it was given.
        /// </summary>
        [Fact]
        public void AMenuItemMadeWithAnOperationsNameHoldsThatOperation()
        {
            string[] seen = PlayerDomain.Run(args =>
            {
                var item = new ObmenoMenuItem("Menu.Tools.Settings", "Settings", false, "Options...");
                return new[] { item.Id + " " + item.Text + " " + item.OperationName, (item.Operation == ServiceLocator.GetService<IOperationManager>().GetOperation("Options...")).ToString() };
            });

            Assert.Equal(new[] { "Menu.Tools.Settings Settings Options...", "True" }, seen);
        }

        /// <summary>
        /// Clearing the playlist asks in the message window; No keeps the clips, the first button
        /// (yes) clears them.
        /// </summary>
        [Fact]
        public void TheMessageFormAsksBeforeThePlaylistIsCleared()
        {
            string[] seen = PlayerDomain.Run(clips =>
            {
                PlayerDomain.OpenFile(clips[0]);
                var window = Main();
                var shown = new List<string>();
                var items = ServiceLocator.GetService<PlaybackController>().Items;
                foreach (string button in new[] { "noButton", "okButton" })
                {
                    window.BeginInvoke((Action)(() => Find<Button>(Find<CtrlPlaylist>(window), "resetButton").PerformClick()));
                    PlayerDomain.WaitFor(() => Application.OpenForms.OfType<MessageForm>().Any());
                    var message = Application.OpenForms.OfType<MessageForm>().Single();
                    OnUi(() =>
                    {
                        shown.Add(Find<TextBox>(message).Text);
                        ((Button)typeof(MessageForm).GetField(button, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(message)).PerformClick();
                    });
                    PlayerDomain.WaitFor(() => !Application.OpenForms.OfType<MessageForm>().Any() && items.Count == (button == "okButton" ? 0 : 1));
                    shown.Add(items.Count.ToString());
                }
                return shown.ToArray();
            }, PlayerDomain.MakeClip("message", 0.2, 0.5));

            Assert.Equal(new[] { "Clear the playlist?", "1", "Clear the playlist?", "0" }, seen);
        }

        /// <summary>
        /// A Yes/No message window, with or without Cancel, answers Yes from its first button,
        /// which is so labelled, and No from its No button.
        /// </summary>
        [Fact]
        public void AYesNoMessageAnswersYesFromItsFirstButton()
        {
            string[] seen = PlayerDomain.Run(args =>
            {
                var window = Main();
                var box = ServiceLocator.GetService<IShellServices>().GetMessageBox();
                var shown = new List<string>();
                var dialogs = new Func<DialogResult>[]
                {
                    () => new MessageForm("Go on?", false).ShowDialog(),
                    () => box.Show("Go on?", MessageBoxButtons.YesNo, MessageBoxIcon.Question),
                    () => box.Show("Go on?", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question, false)
                };
                foreach (var dialog in dialogs)
                {
                    foreach (string button in new[] { "okButton", "noButton" })
                    {
                        var answer = window.BeginInvoke(dialog);
                        PlayerDomain.WaitFor(() => Application.OpenForms.OfType<MessageForm>().Any());
                        var message = Application.OpenForms.OfType<MessageForm>().Single();
                        OnUi(() =>
                        {
                            var clicked = (Button)typeof(MessageForm).GetField(button, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(message);
                            shown.Add(clicked.Text);
                            clicked.PerformClick();
                        });
                        shown.Add(window.EndInvoke(answer).ToString());
                    }
                }
                return shown.ToArray();
            });

            Assert.Equal(Enumerable.Repeat(new[] { "Yes", "Yes", "No", "No" }, 3).SelectMany(answers => answers), seen);
        }

        /// <summary>
        /// View > MAM Browser on a missing project file says so in the message window: the box
        /// holding the message lies within the window and is wide enough for it, and the OK
        /// button is labelled and inside the window.
        /// </summary>
        [Fact]
        public void TheMessageWindowShowsItsWholeTextAndALabelledButtonInside()
        {
            string[] seen = PlayerDomain.Run(new[] { "MAMBrowser.ProjectFile", "/no/such/news.mlp" }, args =>
            {
                var message = OpenFromMenu<MessageForm>("View", "MAM Browser");
                return OnUi(() =>
                {
                    var text = Find<TextBox>(message);
                    var ok = (Button)message.AcceptButton;
                    var shown = new[] { text.Text, message.ClientRectangle.Contains(text.Bounds) + " " + (text.Width > TextRenderer.MeasureText(text.Text, text.Font).Width), ok.Text + " " + message.ClientRectangle.Contains(ok.Bounds) };
                    message.Close();
                    return shown;
                });
            });

            Assert.Equal(new[] { "The MAM project could not be opened: /no/such/news.mlp", "True True", "OK True" }, seen);
        }

        internal static FrmMain Main()
        {
            return Application.OpenForms.OfType<FrmMain>().First();
        }

        internal static void OnUi(Action action)
        {
            Main().Invoke(action);
        }

        internal static T OnUi<T>(Func<T> function)
        {
            return (T)Main().Invoke(function);
        }

        /// <summary>
        /// Clicks the menu item and returns the window it opens.
        /// </summary>
        private static T OpenFromMenu<T>(string menu, string item) where T : Form
        {
            var window = Main();
            window.BeginInvoke((Action)(() =>
            {
                var group = window.MainMenuStrip.Items.Cast<ToolStripMenuItem>().Single(entry => entry.Text == menu);
                group.DropDownItems.Cast<ToolStripItem>().Single(entry => entry.Text == item).PerformClick();
            }));
            PlayerDomain.WaitFor(() => Application.OpenForms.OfType<T>().Any(form => form.Visible));
            return Application.OpenForms.OfType<T>().Single();
        }

        /// <summary>
        /// The first control of the type (with the name, when given) under the root.
        /// </summary>
        internal static T Find<T>(Control root, string name = null) where T : Control
        {
            foreach (Control child in root.Controls)
            {
                if (child is T && (name == null || child.Name == name))
                    return (T)child;
                var found = Find<T>(child, name);
                if (found != null)
                    return found;
            }
            return null;
        }
    }
}
