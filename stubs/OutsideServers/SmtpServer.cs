// Stand-in for an SMTP server (the mail relay 009's ObmenoEMail sends through): ESMTP on 127.0.0.1
// and a free port, AUTH LOGIN/PLAIN against the one account it is given (mail is refused before a
// login), no TLS. Each message it accepts is kept in Messages with its envelope and its text.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace OutsideServers
{
    public class SmtpServer : IDisposable
    {
        public class Message
        {
            public string User;
            public string From;
            public List<string> To = new List<string>();
            public string Data;
        }

        private readonly TcpListener m_Listener = new TcpListener(IPAddress.Loopback, 0);
        private readonly string m_User;
        private readonly string m_Password;
        private readonly List<Message> m_Messages = new List<Message>();

        public int Port { get; private set; }

        public SmtpServer(string user, string password)
        {
            m_User = user;
            m_Password = password;
            m_Listener.Start();
            Port = ((IPEndPoint)m_Listener.LocalEndpoint).Port;
            new Thread(Accept) { IsBackground = true }.Start();
        }

        public Message[] Messages
        {
            get { lock (m_Messages) return m_Messages.ToArray(); }
        }

        private void Accept()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = m_Listener.AcceptTcpClient();
                }
                catch (Exception)
                {
                    return;
                }
                new Thread(() => Serve(client)) { IsBackground = true }.Start();
            }
        }

        private void Serve(TcpClient client)
        {
            using (client)
            using (StreamReader reader = new StreamReader(client.GetStream(), Encoding.UTF8))
            using (StreamWriter writer = new StreamWriter(client.GetStream(), new UTF8Encoding(false)) { NewLine = "\r\n", AutoFlush = true })
            {
                try
                {
                    writer.WriteLine("220 127.0.0.1 ESMTP stand-in");
                    string user = null;
                    Message message = null;
                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        string verb = (line.Length < 4 ? line : line.Substring(0, 4)).ToUpperInvariant();
                        string arg = line.Length > 5 ? line.Substring(5).Trim() : string.Empty;
                        // Only AUTH is announced, with no SIZE, PIPELINING or 8BITMIME, so a
                        // client that depends on those extensions sees a server without them.
                        if (verb == "EHLO")
                            writer.WriteLine("250-127.0.0.1\r\n250 AUTH LOGIN PLAIN");
                        else if (verb == "HELO" || verb == "NOOP")
                            writer.WriteLine("250 OK");
                        else if (verb == "RSET")
                        {
                            message = null;
                            writer.WriteLine("250 OK");
                        }
                        else if (verb == "AUTH")
                        {
                            string[] parts = arg.Split(' ');
                            string name, password;
                            if (parts[0].ToUpperInvariant() == "PLAIN")
                            {
                                if (parts.Length < 2)
                                {
                                    writer.WriteLine("334 ");
                                    parts = new[] { "PLAIN", reader.ReadLine() };
                                }
                                string[] plain = Encoding.UTF8.GetString(Convert.FromBase64String(parts[1])).Split('\0');
                                name = plain[1];
                                password = plain[2];
                            }
                            else
                            {
                                writer.WriteLine("334 VXNlcm5hbWU6");
                                name = Encoding.UTF8.GetString(Convert.FromBase64String(parts.Length > 1 ? parts[1] : reader.ReadLine()));
                                writer.WriteLine("334 UGFzc3dvcmQ6");
                                password = Encoding.UTF8.GetString(Convert.FromBase64String(reader.ReadLine()));
                            }
                            // A successful AUTH sets the session's login and a failed one clears
                            // it, and AUTH is answered again after a login; a standard SMTP server
                            // answers any AUTH after a successful one with 503.
                            bool ok = name == m_User && password == m_Password;
                            user = ok ? name : null;
                            writer.WriteLine(ok ? "235 Authentication succeeded" : "535 Authentication failed");
                        }
                        else if (verb == "MAIL")
                        {
                            if (user == null)
                                writer.WriteLine("530 Authentication required");
                            else
                            {
                                message = new Message { User = user, From = Address(arg) };
                                writer.WriteLine("250 OK");
                            }
                        }
                        else if (verb == "RCPT")
                        {
                            if (message == null)
                                writer.WriteLine("503 MAIL first");
                            else
                            {
                                message.To.Add(Address(arg));
                                writer.WriteLine("250 OK");
                            }
                        }
                        else if (verb == "DATA")
                        {
                            if (message == null || message.To.Count == 0)
                            {
                                writer.WriteLine("503 RCPT first");
                                continue;
                            }
                            writer.WriteLine("354 End data with <CR><LF>.<CR><LF>");
                            StringBuilder data = new StringBuilder();
                            while ((line = reader.ReadLine()) != null && line != ".")
                                data.Append(line.StartsWith(".") ? line.Substring(1) : line).Append("\r\n");
                            // The text is stored as the client sent it, with dot-stuffing removed.
                            // A standard SMTP server that accepts a message adds a Received trace
                            // line at its start, which this stub never does.
                            message.Data = data.ToString();
                            lock (m_Messages)
                                m_Messages.Add(message);
                            message = null;
                            writer.WriteLine("250 OK queued");
                        }
                        else if (verb == "QUIT")
                        {
                            writer.WriteLine("221 Bye");
                            return;
                        }
                        else
                            writer.WriteLine("502 Command not implemented");
                    }
                }
                catch (IOException)
                {
                }
            }
        }

        /// <summary>The address in "FROM:&lt;a@b&gt;" or "TO:&lt;a@b&gt;".</summary>
        private static string Address(string arg)
        {
            int start = arg.IndexOf('<'), end = arg.IndexOf('>');
            return start >= 0 && end > start ? arg.Substring(start + 1, end - start - 1) : arg.Substring(arg.IndexOf(':') + 1).Trim();
        }

        public void Dispose()
        {
            m_Listener.Stop();
        }
    }
}
