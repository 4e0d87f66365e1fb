// Stand-in for Leadtools.Codecs: reads the comments and information of an image file.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text;

namespace Leadtools.Codecs
{
    /// <summary>The size, resolution and depth of an image file.</summary>
    public class CodecsImageInfo
    {
        public int Width { get; internal set; }
        public int Height { get; internal set; }
        public int XResolution { get; internal set; }
        public int YResolution { get; internal set; }
        public int BitsPerPixel { get; internal set; }
    }

    public class RasterCodecs : IDisposable
    {
        /// <summary>Nothing is to be started: the reading is done by System.Drawing.</summary>
        public static void Startup()
        {
        }

        /// <summary>
        /// The comment of the given type on the page (only page 1 exists here); null when the file
        /// has none.
        /// </summary>
        public RasterCommentMetadata ReadComment(string fileName, int pageNumber, RasterCommentMetadataType type)
        {
            int tag;
            if (CommentSources.ExifTags.TryGetValue(type, out tag))
            {
                using (Image image = Image.FromFile(fileName))
                {
                    if (!image.PropertyIdList.Contains(tag))
                        return null;
                    PropertyItem item = image.GetPropertyItem(tag);
                    byte[] value = item.Value;
                    // an EXIF text ends with its terminating zero, which is no part of the text
                    if (item.Type == 2)
                        value = value.TakeWhile(b => b != 0).ToArray();
                    return new RasterCommentMetadata(type, dataType(item.Type), value);
                }
            }
            if (CommentSources.IptcDatasets.TryGetValue(type, out tag))
            {
                List<string> values = readIptc(fileName).Where(r => r.Key == tag).Select(r => r.Value).ToList();
                if (values.Count == 0)
                    return null;
                // repeated datasets (keywords) are joined with the ASCII separator 1
                return new RasterCommentMetadata(type, RasterCommentMetadataDataType.RM_COMMENT_METADATA_ASCII,
                    Encoding.UTF8.GetBytes(string.Join(((char)1).ToString(), values)));
            }
            return null;
        }

        /// <summary>
        /// The totalPages argument is ignored in this stub and no page count is given, whereas in
        /// Leadtools a true value makes GetInformation also count the pages of the file.
        /// </summary>
        public CodecsImageInfo GetInformation(string fileName, bool totalPages)
        {
            using (Image image = Image.FromFile(fileName))
            {
                return new CodecsImageInfo
                {
                    Width = image.Width,
                    Height = image.Height,
                    XResolution = (int)Math.Round(image.HorizontalResolution),
                    YResolution = (int)Math.Round(image.VerticalResolution),
                    BitsPerPixel = Image.GetPixelFormatSize(image.PixelFormat)
                };
            }
        }

        /// <summary>
        /// The body is empty in this stub because nothing is held, whereas Leadtools releases the
        /// resources of the codecs object when it is disposed.
        /// </summary>
        public void Dispose()
        {
        }

        private static RasterCommentMetadataDataType dataType(short exifType)
        {
            switch (exifType)
            {
                case 2: return RasterCommentMetadataDataType.RM_COMMENT_METADATA_ASCII;
                case 3: return RasterCommentMetadataDataType.RM_COMMENT_METADATA_SHORT;
                case 4:
                case 9: return RasterCommentMetadataDataType.RM_COMMENT_METADATA_LONG;
                case 5: return RasterCommentMetadataDataType.RM_COMMENT_METADATA_URATIONAL;
                case 10: return RasterCommentMetadataDataType.RM_COMMENT_METADATA_RATIONAL;
                default: return RasterCommentMetadataDataType.RM_COMMENT_METADATA_BYTE;
            }
        }

        /// <summary>
        /// The record 2 datasets of a JPEG's IPTC block (APP13, Photoshop resource 0x0404), in
        /// file order; none for other files.
        /// </summary>
        private static List<KeyValuePair<int, string>> readIptc(string fileName)
        {
            List<KeyValuePair<int, string>> records = new List<KeyValuePair<int, string>>();
            byte[] data = File.ReadAllBytes(fileName);
            if (data.Length < 4 || data[0] != 0xFF || data[1] != 0xD8)
                return records;
            int pos = 2;
            while (pos + 4 <= data.Length && data[pos] == 0xFF)
            {
                int marker = data[pos + 1];
                int length = (data[pos + 2] << 8) | data[pos + 3];
                if (marker == 0xDA || length < 2)
                    break;
                if (marker == 0xED)
                    readPhotoshopBlock(data, pos + 4, pos + 2 + length, records);
                pos += 2 + length;
            }
            return records;
        }

        private static void readPhotoshopBlock(byte[] data, int start, int end, List<KeyValuePair<int, string>> records)
        {
            const string header = "Photoshop 3.0\0";
            if (end - start < header.Length || Encoding.ASCII.GetString(data, start, header.Length) != header)
                return;
            int pos = start + header.Length;
            while (pos + 12 <= end && Encoding.ASCII.GetString(data, pos, 4) == "8BIM")
            {
                int id = (data[pos + 4] << 8) | data[pos + 5];
                int nameLength = data[pos + 6];
                int namePadded = (nameLength + 2) & ~1;
                int sizePos = pos + 6 + namePadded;
                int size = (data[sizePos] << 24) | (data[sizePos + 1] << 16) | (data[sizePos + 2] << 8) | data[sizePos + 3];
                int body = sizePos + 4;
                if (id == 0x0404)
                    readIptcRecords(data, body, Math.Min(end, body + size), records);
                pos = body + ((size + 1) & ~1);
            }
        }

        private static void readIptcRecords(byte[] data, int pos, int end, List<KeyValuePair<int, string>> records)
        {
            while (pos + 5 <= end && data[pos] == 0x1C)
            {
                int record = data[pos + 1];
                int dataset = data[pos + 2];
                int size = (data[pos + 3] << 8) | data[pos + 4];
                pos += 5;
                if (pos + size > end)
                    break;
                if (record == 2)
                    records.Add(new KeyValuePair<int, string>(dataset, Encoding.UTF8.GetString(data, pos, size)));
                pos += size;
            }
        }
    }
}
