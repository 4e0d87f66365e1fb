/*
 * Writes thumbnail images to disk or to an FTP location, choosing the image format from the
 * extension of the target path. Paths that StartsWithFtp accepts are first rendered to a local
 * temporary file, which FileCopyClass then transfers. Local paths are written directly. The two
 * SaveToFile overloads differ only in how they treat an existing file: one always keeps it and
 * picks a new name, while the other can delete it first.
 */
using System;
using System.IO;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;
using Elnenor.Library.Enums;
using Elnenor.Utility;

using Elnenor.MAM.Services;
using Elnenor.Servers;
using Elnenor.Extensions;

namespace Elnenor.Library
{
    /// <summary>
    /// Provides helper methods for Thumnails.
    /// </summary>
    public static class CasThumbnailHelper
    {
        /// <summary>
        /// Saves the image as the specified path.
        /// </summary>
        /// <param name="image"></param>
        /// <param name="path"></param>
        public static void SaveToFile(Image image, string path)
        {
            if (path.StartsWithFtp())
            {
                SaveToFTP(image, path);
                return;
            }

            // FileMode.CreateNew throws if the file exists. An existing file is therefore kept,
            // and the image goes to the name that GetNewNameOfFileForRetrieve returns.
            if (File.Exists(path))
                path = CasArchiveServerManager.GetNewNameOfFileForRetrieve(path);

            using (FileStream stream = new FileStream(path, FileMode.CreateNew))
            {
                // The image is copied into a new Bitmap and that copy is saved and disposed, so
                // the caller's Image is not disposed here.
                using (Bitmap bmp = new Bitmap(image))
                {
                    bmp.Save(stream, CasThumbnail.GetFormatFromExt(Path.GetExtension(path)));
                }
            }
        }

        /// <summary>
        /// Saves to the system temp folder under a new GUID name with the URI's extension, copies
        /// that file to the URI, then deletes it. The existing-file handling of SaveToFile does not
        /// apply on this path.
        /// </summary>
        public static void SaveToFTP(Image image, string uri)
        {
            string tempFilePath = Path.GetTempPath();
            tempFilePath = tempFilePath + Guid.NewGuid().ToString() + Path.GetExtension(uri);

            using (FileStream stream = new FileStream(tempFilePath, FileMode.CreateNew))
            {
                using (Bitmap bmp = new Bitmap(image))
                {
                    bmp.Save(stream, CasThumbnail.GetFormatFromExt(Path.GetExtension(uri)));
                }
            }

            FileCopyClass fCopy = new FileCopyClass();
            fCopy.Copy(tempFilePath, uri);
            if (File.Exists(tempFilePath))
                File.Delete(tempFilePath);

            fCopy.Dispose();
        }
        /// <summary>
        /// Saves the image as the specified path.
        /// </summary>
        /// <param name="image"></param>
        /// <param name="path"></param>
        /// <param name="overwriteoldFile"></param>
        public static void SaveToFile(Image image, string path, bool overwriteoldFile)
        {
            if (path.StartsWithFtp())
            {
                SaveToFTP(image, path);
                return;
            }
            // With overwriteoldFile false this behaves like the two-argument overload. With true,
            // an existing file is deleted first. If that delete fails, the error is swallowed and
            // CreateNew then throws because the file is still there.
            if (!overwriteoldFile && File.Exists(path))
                path = CasArchiveServerManager.GetNewNameOfFileForRetrieve(path);
            else if (File.Exists(path))
                try
                {
                    File.Delete(path);
                }
                catch (Exception) { }

            using (FileStream stream = new FileStream(path, FileMode.CreateNew))
            {
                using (Bitmap bmp = new Bitmap(image))
                {
                    bmp.Save(stream, CasThumbnail.GetFormatFromExt(Path.GetExtension(path)));
                }
            }
        }	
    }
}
