using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using Elnenor.StorageManagement;

namespace Elnenor.Utility
{
    public static class MtsDriveHelper
    {
        [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
        private static extern bool GetVolumeInformationW(string rootPath, StringBuilder volumeName, int volumeNameSize, out uint serialNumber,
            out uint maxComponentLength, out uint flags, StringBuilder fileSystemName, int fileSystemNameSize);

        /// <summary>
        /// The fixed drives of this machine that are ready, as archive disks: name ("E:"), volume
        /// name, file system, sizes and the volume serial number. Off Windows the serial number is
        /// a stable number made from the mount point.
        /// </summary>
        public static MtsDiskList GetLocalDrives()
        {
            MtsDiskList disks = new MtsDiskList();
            foreach (DriveInfo drive in DriveInfo.GetDrives())
            {
                if (drive.DriveType != DriveType.Fixed || !drive.IsReady)
                    continue;

                MtsDisk disk = new MtsDisk();
                disk.Name = drive.Name.Length > 1 ? drive.Name.TrimEnd('\\', '/') : drive.Name;
                disk.VolumeName = drive.VolumeLabel;
                disk.DriveFormat = drive.DriveFormat;
                disk.TotalSize = drive.TotalSize;
                disk.FreeSpace = drive.TotalFreeSpace;
                disk.SerialNumber = serialNumber(drive.Name);
                disk.OSSerialNumber = disk.SerialNumber;
                disks.Add(disk);
            }
            return disks;
        }

        private static long serialNumber(string root)
        {
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
            {
                uint serial, maxLength, flags;
                if (GetVolumeInformationW(root, new StringBuilder(261), 261, out serial, out maxLength, out flags, new StringBuilder(261), 261))
                    return serial;
            }
            return BitConverter.ToUInt32(GuidUtils.Create(root).ToByteArray(), 0);
        }
    }
}
