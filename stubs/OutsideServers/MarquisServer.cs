// Stand-in for a Marquis indexing and partial-restore server, as 009's MarquisOperations uses it, for
// PCM WAV media (a BWF bext time reference gives the start timecode, else 00:00:00:00; 25 fps):
// GET /indexfile?filepath= indexes a file and answers its IndexerReport; GET /filestatus?filepath=
// answers the report of an indexed file (IndexResult NotIndexed for others). Conform: a MarquisEDL
// XML dropped in the input folder is cut from its clip's file between Start and End into the
// content folder (named after the clip's Title), and the XML is moved to Success (or Failure) in
// the output folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace OutsideServers
{
    public class MarquisServer : HttpStandIn
    {
        private const int FrameRate = 25;

        private class Wave
        {
            public byte[] Format;
            public int ByteRate;
            public int BlockAlign;
            public int SampleRate;
            public long DataOffset;
            public long DataLength;
            public double StartSeconds;
        }

        private readonly Dictionary<string, XElement> m_Index = new Dictionary<string, XElement>();
        private readonly string m_XmlInput;
        private readonly string m_XmlOutput;
        private readonly string m_ContentOutput;
        private volatile bool m_Stopped;

        public MarquisServer(string xmlInput, string xmlOutput, string contentOutput)
        {
            m_XmlInput = xmlInput;
            m_XmlOutput = xmlOutput;
            m_ContentOutput = contentOutput;
            Directory.CreateDirectory(m_XmlInput);
            Directory.CreateDirectory(Path.Combine(m_XmlOutput, "Success"));
            Directory.CreateDirectory(Path.Combine(m_XmlOutput, "Failure"));
            Directory.CreateDirectory(m_ContentOutput);
            new Thread(Watch) { IsBackground = true }.Start();
        }

        protected override int Handle(HttpListenerRequest request, string body, out string reply)
        {
            string path = request.QueryString["filepath"];
            string op = request.Url.AbsolutePath.Trim('/').ToLowerInvariant();
            if (string.IsNullOrEmpty(path) || (op != "indexfile" && op != "filestatus"))
            {
                reply = "<Error>Unknown request</Error>";
                return 404;
            }
            XElement report;
            lock (m_Index)
            {
                if (op == "indexfile")
                    m_Index[path] = Index(path);
                if (!m_Index.TryGetValue(path, out report))
                    report = new XElement("IndexerReport", new XAttribute("IndexResult", "NotIndexed"));
            }
            reply = report.ToString();
            return 200;
        }

        private static XElement Index(string path)
        {
            XElement report = new XElement("IndexerReport", new XAttribute("IndexTime", DateTime.Now.ToString("s")));
            try
            {
                Wave wave = ReadWave(path);
                report.Add(new XAttribute("IndexResult", "Succeeded"),
                    new XAttribute("FileStartTC", ToTimecode(wave.StartSeconds)),
                    new XAttribute("FileDuration", ToTimecode((double)wave.DataLength / wave.ByteRate)),
                    new XAttribute("FileFrameRate", FrameRate.ToString()));
            }
            catch (Exception)
            {
                report.Add(new XAttribute("IndexResult", "Failed"));
            }
            return report;
        }

        private void Watch()
        {
            while (!m_Stopped)
            {
                foreach (string xml in Directory.GetFiles(m_XmlInput, "*.xml"))
                {
                    XElement edl;
                    try
                    {
                        edl = XDocument.Load(xml).Root;
                    }
                    catch (Exception)
                    {
                        // A file still being written is taken on a later round.
                        if (DateTime.Now - File.GetLastWriteTime(xml) < TimeSpan.FromSeconds(2))
                            continue;
                        edl = null;
                    }
                    bool done = edl != null && Conform(edl);
                    File.Move(xml, Path.Combine(m_XmlOutput, done ? "Success" : "Failure", Path.GetFileName(xml)));
                }
                Thread.Sleep(200);
            }
        }

        /// <summary>Cuts the EDL's clip out of its file into the content folder.</summary>
        private bool Conform(XElement edl)
        {
            try
            {
                XElement clip = edl.Element("ClipList").Element("Clip");
                string source = (string)clip.Element("File");
                Wave wave = ReadWave(source);
                string rate = (string)edl.Element("FrameRate");
                double start = ToSeconds((string)clip.Element("Start"), rate) - wave.StartSeconds;
                double end = ToSeconds((string)clip.Element("End"), rate) - wave.StartSeconds;
                long from = (long)Math.Round(start * wave.SampleRate) * wave.BlockAlign;
                long to = (long)Math.Round(end * wave.SampleRate) * wave.BlockAlign;
                if (from < 0 || to <= from || to > wave.DataLength)
                    return false;

                byte[] data = new byte[to - from];
                using (FileStream input = File.OpenRead(source))
                {
                    input.Position = wave.DataOffset + from;
                    input.Read(data, 0, data.Length);
                }
                string target = Path.Combine(m_ContentOutput, (string)clip.Element("Title") + Path.GetExtension(source));
                using (BinaryWriter output = new BinaryWriter(File.Create(target)))
                {
                    output.Write(Encoding.ASCII.GetBytes("RIFF"));
                    output.Write(4 + 8 + wave.Format.Length + 8 + data.Length);
                    output.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
                    output.Write(wave.Format.Length);
                    output.Write(wave.Format);
                    output.Write(Encoding.ASCII.GetBytes("data"));
                    output.Write(data.Length);
                    output.Write(data);
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private static Wave ReadWave(string path)
        {
            Wave wave = new Wave();
            using (BinaryReader reader = new BinaryReader(File.OpenRead(path)))
            {
                if (Encoding.ASCII.GetString(reader.ReadBytes(4)) != "RIFF")
                    throw new InvalidDataException("Not a RIFF file");
                reader.ReadInt32();
                if (Encoding.ASCII.GetString(reader.ReadBytes(4)) != "WAVE")
                    throw new InvalidDataException("Not a WAVE file");
                while (reader.BaseStream.Position + 8 <= reader.BaseStream.Length)
                {
                    string id = Encoding.ASCII.GetString(reader.ReadBytes(4));
                    long size = reader.ReadUInt32();
                    long next = reader.BaseStream.Position + size + (size & 1);
                    if (id == "fmt ")
                    {
                        wave.Format = reader.ReadBytes((int)size);
                        wave.SampleRate = BitConverter.ToInt32(wave.Format, 4);
                        wave.ByteRate = BitConverter.ToInt32(wave.Format, 8);
                        wave.BlockAlign = BitConverter.ToInt16(wave.Format, 12);
                    }
                    else if (id == "bext" && size >= 346)
                    {
                        reader.BaseStream.Position += 338;
                        wave.StartSeconds = reader.ReadInt64();
                    }
                    else if (id == "data")
                    {
                        wave.DataOffset = reader.BaseStream.Position;
                        wave.DataLength = size;
                    }
                    reader.BaseStream.Position = next;
                }
            }
            if (wave.Format == null || wave.DataOffset == 0 || wave.ByteRate <= 0)
                throw new InvalidDataException("No PCM data");
            // bext gives the start in samples since midnight.
            wave.StartSeconds /= wave.SampleRate;
            return wave;
        }

        private static string ToTimecode(double seconds)
        {
            long frames = (long)Math.Round(seconds * FrameRate);
            return string.Format("{0:00}:{1:00}:{2:00}:{3:00}", frames / (3600 * FrameRate), frames / (60 * FrameRate) % 60, frames / FrameRate % 60, frames % FrameRate);
        }

        /// <summary>
        /// Seconds of a timecode HH:MM:SS:FF (or ;FF) at an EDL frame rate: 25, 50, NDF/DF (29.97),
        /// 60NDF/60DF (59.94), 24NDF/24DF (23.976).
        /// </summary>
        private static double ToSeconds(string timecode, string rate)
        {
            string[] parts = timecode.Split(':', ';');
            int h = int.Parse(parts[0]), m = int.Parse(parts[1]), s = int.Parse(parts[2]), f = int.Parse(parts[3]);
            int nominal = rate.StartsWith("60") ? 60 : rate.StartsWith("24") ? 24 : rate.Contains("DF") ? 30 : int.Parse(rate);
            long frames = ((h * 60L + m) * 60 + s) * nominal + f;
            if (!rate.Contains("DF"))
                return (double)frames / nominal;
            if (!rate.Contains("NDF") && nominal != 24)
            {
                long minutes = h * 60L + m;
                frames -= nominal / 15 * (minutes - minutes / 10);
            }
            return frames * 1.001 / nominal;
        }

        public override void Dispose()
        {
            m_Stopped = true;
            base.Dispose();
        }
    }
}
