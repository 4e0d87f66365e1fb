using System;
using System.Security.Cryptography;
using System.Text;

namespace Elnenor.Utility
{
    public static class GuidUtils
    {
        /// <summary>
        /// A name-based GUID (RFC 4122 version 3, MD5): the same name always gives the same GUID.
        /// </summary>
        public static Guid Create(string name)
        {
            byte[] hash;
            using (MD5 md5 = MD5.Create())
                hash = md5.ComputeHash(Encoding.UTF8.GetBytes(name ?? ""));
            hash[6] = (byte)((hash[6] & 0x0F) | 0x30);
            hash[8] = (byte)((hash[8] & 0x3F) | 0x80);
            // Guid(byte[]) reads the first three fields little-endian.
            Array.Reverse(hash, 0, 4);
            Array.Reverse(hash, 4, 2);
            Array.Reverse(hash, 6, 2);
            return new Guid(hash);
        }
    }
}
