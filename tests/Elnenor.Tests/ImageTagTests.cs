/*
 * Builds a 40x30 JPEG carrying hand-written EXIF and IPTC blocks and checks what
 * MtsLEADTagConverter reads from it. WriteTaggedJpeg assembles both blocks with the Entry, Segment
 * and Iptc helpers and splices them in after the encoder's start marker. The test then reads the
 * tags as field values keyed by field ID, and loads them as comments on a RasterImage.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text;
using Elnenor.MAM.Media.Metadata;
using Elnenor.Media;
using Leadtools;
using Leadtools.Codecs;
using Xunit;

namespace Elnenor.Tests
{
    public class ImageTagTests : IDisposable
    {
        /// <summary>
        /// The GUID keeps each instance's file apart. Dispose deletes the file, and File.Delete
        /// does nothing if it was never written.
        /// </summary>
        readonly string m_File = Path.Combine(Path.GetTempPath(), "elnenor-tags-" + Guid.NewGuid().ToString("N") + ".jpg");

        public void Dispose()
        {
            File.Delete(m_File);
        }

        /// <summary>
        /// Writes one 12-byte IFD entry in the host's byte order. The value is either the value
        /// itself or, when the value needs more than four bytes, its offset from the start of the
        /// TIFF header.
        /// </summary>
        static void Entry(List<byte> ifd, int tag, int type, int count, int value)
        {
            ifd.AddRange(BitConverter.GetBytes((ushort)tag));
            ifd.AddRange(BitConverter.GetBytes((ushort)type));
            ifd.AddRange(BitConverter.GetBytes(count));
            ifd.AddRange(BitConverter.GetBytes(value));
        }

        static byte[] Segment(int marker, List<byte> body)
        {
            // The marker 0xFF xx is followed by a big-endian length that counts its own two bytes
            // but not the marker, so a body of n bytes gives n + 2.
            List<byte> segment = new List<byte> { 0xFF, (byte)marker, (byte)((body.Count + 2) >> 8), (byte)(body.Count + 2) };
            segment.AddRange(body);
            return segment.ToArray();
        }

        static void Iptc(List<byte> records, int dataset, string value)
        {
            byte[] text = Encoding.UTF8.GetBytes(value);
            // Each dataset is 0x1C, record 2, the dataset number and a two-byte big-endian length
            // whose high byte is fixed at 0, so a value must stay under 256 UTF-8 bytes.
            records.AddRange(new byte[] { 0x1C, 2, (byte)dataset, 0, (byte)text.Length });
            records.AddRange(text);
        }

        /// <summary>
        /// A 40x30 JPEG with EXIF (camera make, colour space, exposure program, f-number) and IPTC
        /// (object name, two keywords, creation date) as a camera and a photo desk write them.
        /// </summary>
        void WriteTaggedJpeg()
        {
            // Offsets count from the "II" after the six-byte Exif prefix. The header takes 8
            // bytes, IFD0's count and two entries take 26, and its next-IFD link takes 4, so the
            // make text starts at 38 and the Exif IFD at 44. That IFD's 2 + 36 + 4 bytes put the
            // FNumber rational 28/10 at 86.
            List<byte> tiff = new List<byte>(Encoding.ASCII.GetBytes("Exif\0\0II*\0"));
            tiff.AddRange(BitConverter.GetBytes(8));
            tiff.AddRange(BitConverter.GetBytes((ushort)2));
            Entry(tiff, 271, 2, 6, 38);           // Make, at 38
            Entry(tiff, 0x8769, 4, 1, 44);        // the Exif IFD, at 44
            tiff.AddRange(BitConverter.GetBytes(0));
            tiff.AddRange(Encoding.ASCII.GetBytes("Canon\0"));
            tiff.AddRange(BitConverter.GetBytes((ushort)3));
            Entry(tiff, 40961, 3, 1, 1);          // ColorSpace sRGB
            Entry(tiff, 34850, 3, 1, 2);          // ExposureProgram normal
            Entry(tiff, 33437, 5, 1, 86);         // FNumber, at 86
            tiff.AddRange(BitConverter.GetBytes(0));
            tiff.AddRange(BitConverter.GetBytes(28));
            tiff.AddRange(BitConverter.GetBytes(10));

            List<byte> records = new List<byte>();
            Iptc(records, 5, "Final");
            Iptc(records, 25, "news");
            Iptc(records, 25, "sport");
            Iptc(records, 55, "20230115");
            // This is image resource 0x0404 with an empty padded name and a four-byte big-endian
            // size of which only the low byte is written. The four records above total 10 + 9 + 10
            // + 13 = 42 bytes.
            List<byte> photoshop = new List<byte>(Encoding.ASCII.GetBytes("Photoshop 3.0\08BIM"));
            photoshop.AddRange(new byte[] { 4, 4, 0, 0, 0, 0, 0, (byte)records.Count });
            photoshop.AddRange(records);

            MemoryStream jpeg = new MemoryStream();
            using (Bitmap picture = new Bitmap(40, 30))
                picture.Save(jpeg, ImageFormat.Jpeg);
            byte[] body = jpeg.ToArray();
            using (FileStream file = File.Create(m_File))
            {
                // The first two bytes are the start-of-image marker. The APP1 (EXIF) and APP13
                // (IPTC) segments go straight after it, ahead of the encoder's own segments.
                file.Write(body, 0, 2);
                foreach (byte[] segment in new[] { Segment(0xE1, tiff), Segment(0xED, photoshop) })
                    file.Write(segment, 0, segment.Length);
                file.Write(body, 2, body.Length - 2);
            }
        }

        /// <summary>
        /// The tags of an image file become the library's field values: texts as they are, known
        /// EXIF numbers as their meaning, rationals as numbers, repeated IPTC keywords joined by
        /// ';', IPTC dates as dates, and the picture's size; the comments are also kept with a
        /// loaded image.
        /// </summary>
        [Fact]
        public void ImageTagsAreReadAsFieldValuesAndKeptWithTheImage()
        {
            WriteTaggedJpeg();
            // ToDictionary throws on a repeated FieldID, so the two keyword datasets have to
            // arrive as a single field.
            Dictionary<int, object> tags = MtsLEADTagConverter.GetTags(m_File).ToDictionary(t => t.FieldID, t => t.FieldValue);

            Assert.Equal("Canon", tags[1115]);
            Assert.Equal("sRGB", tags[1474]);
            Assert.Equal("Normal program", tags[1495]);
            Assert.Equal("2.8", tags[1500]);
            Assert.Equal("Final", tags[5204]);
            Assert.Equal("news;sport", tags[5212]);
            Assert.Equal(new DateTime(2023, 1, 15), tags[5224]);
            Assert.Equal(40, tags[1103]);
            Assert.Equal("40 x 30", tags[1105]);

            // LoadTags fills Comments from the same file. The make comes back as raw bytes,
            // decoded here as UTF-8, and Single fails if that comment is missing or doubled.
            RasterImage image = new RasterImage();
            MtsLEADTagConverter.LoadTags(new RasterCodecs(), image, m_File);
            Assert.Contains(image.Comments, c => c.Type == RasterCommentMetadataType.IptcKeywords);
            Assert.Equal("Canon", Encoding.UTF8.GetString(image.Comments.Single(c => c.Type == RasterCommentMetadataType.ImageEquipMake).GetData()));
        }
    }
}
