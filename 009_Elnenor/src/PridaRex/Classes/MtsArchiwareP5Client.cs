using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace PridaRex.Classes
{
    /// <summary>
    /// Talks to an Archiware P5 server through its command line client nsdchat (which must be on
    /// the PATH, or set in NsdchatPath): the session is "awsock:/user:password@host:port", the
    /// commands are P5's CLI commands ("ArchiveEntry &lt;handle&gt; volume", "Volume names",
    /// "Volume &lt;id&gt; mode"...). An unavailable client gives empty answers.
    /// </summary>
    public class MtsArchiwareP5Client
    {
        public const int DefaultPort = 9001;

        public MtsArchiwareP5Client(string server, int port, string user, string password)
        {
            Server = server;
            Port = port;
            User = user;
            Password = password;
            NsdchatPath = "nsdchat";
            TimeoutMilliseconds = 30000;
        }

        public string Server { get; private set; }
        public int Port { get; private set; }
        public string User { get; private set; }
        public string Password { get; private set; }
        public string NsdchatPath { get; set; }
        public int TimeoutMilliseconds { get; set; }
        public string LastError { get; private set; }

        private string Session
        {
            get { return "awsock:/" + User + ":" + Password + "@" + Server + ":" + Port; }
        }

        /// <summary>Runs one CLI command; its trimmed output, or null on failure.</summary>
        public string Run(string command)
        {
            try
            {
                ProcessStartInfo psi = new ProcessStartInfo(NsdchatPath, "-s " + Session + " -c " + command);
                psi.UseShellExecute = false;
                psi.RedirectStandardOutput = true;
                psi.RedirectStandardError = true;
                psi.CreateNoWindow = true;
                using (Process p = Process.Start(psi))
                {
                    string output = p.StandardOutput.ReadToEnd();
                    if (!p.WaitForExit(TimeoutMilliseconds))
                    {
                        try { p.Kill(); } catch (Exception) { }
                        LastError = "nsdchat timed out";
                        return null;
                    }
                    if (p.ExitCode != 0)
                    {
                        LastError = p.StandardError.ReadToEnd();
                        return null;
                    }
                    return output.Trim();
                }
            }
            catch (Exception ex)
            {
                LastError = ex.Message;
                return null;
            }
        }

        /// <summary>The volume(s) holding an archive entry (by its handle); null when unknown.</summary>
        public string GetArchiveEntryVolume(string entryHandle)
        {
            if (string.IsNullOrEmpty(entryHandle))
                return null;
            string result = Run("ArchiveEntry " + Quote(entryHandle) + " volume");
            if (string.IsNullOrEmpty(result) || result == "<empty>")
                return null;
            return result.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)[0];
        }

        /// <summary>Each volume and whether it is online (in the library, mode "online").</summary>
        public Dictionary<string, bool> GetVolumeStates()
        {
            Dictionary<string, bool> states = new Dictionary<string, bool>(StringComparer.OrdinalIgnoreCase);
            string names = Run("Volume names");
            if (string.IsNullOrEmpty(names))
                return states;
            foreach (string v in names.Split(new[] { ' ', '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string mode = Run("Volume " + v + " mode");
                states[v] = string.Equals(mode, "online", StringComparison.OrdinalIgnoreCase);
            }
            return states;
        }

        private static string Quote(string s)
        {
            return "{" + s.Replace("}", "") + "}";
        }
    }
}
