/*
 * Reads nethasp.ini in the given folder and returns the first line that names a license server
 * address, or a fixed message when the file is missing, has no such line, or cannot be read.
 */
using System;
using System.IO;

namespace Elnenor.Utility
{
    public static class HaspServer
    {
        public static string GetLicenseServerNames(string path)
        {
            try
            {
                string fileName = "nethasp.ini";
                string fullFilePath = Path.Combine(path, fileName);
                if (!File.Exists(fullFilePath))
                {
                    return "Auto mode.";
                }
                string licenseServerMatchText = "NH_SERVER_ADDR";
                string[] lines = File.ReadAllLines(fullFilePath);
                foreach (string line in lines)
                {
                    // The prefix match is case-sensitive, and the whole line, key included, is
                    // returned.
                    if (line.StartsWith(licenseServerMatchText))
                    {
                        return line;
                    }
                }
                return "Please check " + fullFilePath ;
            }
            catch (Exception)
            {
                return "";
            }

        }
    }
}
