/*
 * Holds speech recognition output as a detected language, its probability and a list of timed text
 * segments, and separately loads images stored as manifest resources in an assembly chosen at run
 * time. MLResource keeps that assembly in a static field, so LoadAssembly must run before
 * FromResourcePath, which returns null when no resource has the requested name.
 */
using System.Collections.Generic;
using System.Net.Http;


namespace Elnenor.Library
{
    public class Speeches
    {
        public string language { get; set; }
        public double language_probability { get; set; }
        public List<SpeechSegment> segments { get; set; }
    }
    public class SpeechSegment
    {
        public double start_time { get; set; }
        public double end_time { get; set; }
        public string text { get; set; }

        /// <summary>
        /// Only the text and start time are set here, so end_time stays 0 until a caller assigns
        /// it.
        /// </summary>
        public SpeechSegment(string strText, double time)
        {
            text = strText;
            start_time = time;
        }
    }

    public class MLResource
    {
        static System.Reflection.Assembly m_Resource;
        public static void LoadAssembly(string assemblyFile)
        {
            m_Resource = System.Reflection.Assembly.LoadFrom(assemblyFile);
        }
        public static System.Drawing.Image FromResourcePath(string _resourcePath)
        {
            // The path gets a fixed prefix, so "Icons.play.png" is looked up as
            // "MLResource.Icons.play.png"; a null result means no embedded resource has that exact
            // name.
            System.IO.Stream imageStream = m_Resource.GetManifestResourceStream("MLResource." + _resourcePath);

            if (imageStream == null)
            {
                return null;
            }
            else
            {
                // The resource is copied into a memory stream that stays open for the image's
                // lifetime, as GDI+ expects; the resource stream itself is then closed.
                System.IO.MemoryStream imageData = new System.IO.MemoryStream();
                imageStream.CopyTo(imageData);
                System.Drawing.Image image = System.Drawing.Image.FromStream(imageData);
                imageStream.Close();
                return image;
            }
        }
    }

}
