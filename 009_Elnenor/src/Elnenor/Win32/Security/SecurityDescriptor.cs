using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Security.Principal;

namespace Elnenor.Win32.Security
{
    /// <summary>Access rights of an ACE (the Win32 standard and generic rights).</summary>
    [Flags]
    public enum AccessType : uint
    {
        DELETE = 0x00010000,
        READ_CONTROL = 0x00020000,
        WRITE_DAC = 0x00040000,
        WRITE_OWNER = 0x00080000,
        SYNCHRONIZE = 0x00100000,
        MAXIMUM_ALLOWED = 0x02000000,
        GENERIC_ALL = 0x10000000,
        GENERIC_EXECUTE = 0x20000000,
        GENERIC_WRITE = 0x40000000,
        GENERIC_READ = 0x80000000
    }

    /// <summary>The access mask of a native ACE (same bits as AccessType).</summary>
    [Flags]
    public enum AccessMask : uint
    {
        DELETE = AccessType.DELETE,
        READ_CONTROL = AccessType.READ_CONTROL,
        WRITE_DAC = AccessType.WRITE_DAC,
        WRITE_OWNER = AccessType.WRITE_OWNER,
        SYNCHRONIZE = AccessType.SYNCHRONIZE,
        MAXIMUM_ALLOWED = AccessType.MAXIMUM_ALLOWED,
        GENERIC_ALL = AccessType.GENERIC_ALL,
        GENERIC_EXECUTE = AccessType.GENERIC_EXECUTE,
        GENERIC_WRITE = AccessType.GENERIC_WRITE,
        GENERIC_READ = AccessType.GENERIC_READ
    }

    /// <summary>Inheritance flags of an ACE. INHERIT_ACE is inheritance by the files below.</summary>
    [Flags]
    public enum AceFlags : byte
    {
        OBJECT_INHERIT_ACE = 0x01,
        CONTAINER_INHERIT_ACE = 0x02,
        NO_PROPAGATE_INHERIT_ACE = 0x04,
        INHERIT_ONLY_ACE = 0x08,
        INHERITED_ACE = 0x10,
        INHERIT_ACE = OBJECT_INHERIT_ACE
    }

    /// <summary>The parts of a security descriptor read or written.</summary>
    [Flags]
    public enum SECURITY_INFORMATION : uint
    {
        OWNER_SECURITY_INFORMATION = 0x1,
        GROUP_SECURITY_INFORMATION = 0x2,
        DACL_SECURITY_INFORMATION = 0x4,
        SACL_SECURITY_INFORMATION = 0x8
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct ACE_HEADER
    {
        public byte AceType;
        public byte AceFlags;
        public ushort AceSize;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct ACCESS_ALLOWED_ACE
    {
        public ACE_HEADER Header;
        public AccessMask Mask;
        public uint SidStart;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct ACCESS_DENIED_ACE
    {
        public ACE_HEADER Header;
        public AccessMask Mask;
        public uint SidStart;
    }

    /// <summary>
    /// An account's security identifier, looked up by name (on a given system or the local
    /// one); "Everyone" is the world SID.
    /// </summary>
    public class Sid
    {
        public Sid(string accountName) : this(accountName, null)
        {
        }

        public Sid(string accountName, string systemName)
        {
            if (string.Equals(accountName, "Everyone", StringComparison.OrdinalIgnoreCase))
                Identifier = new SecurityIdentifier(WellKnownSidType.WorldSid, null);
            else if (string.IsNullOrEmpty(systemName) || accountName.Contains("\\"))
                Identifier = (SecurityIdentifier)new NTAccount(accountName).Translate(typeof(SecurityIdentifier));
            else
                Identifier = (SecurityIdentifier)new NTAccount(systemName, accountName).Translate(typeof(SecurityIdentifier));
        }

        public SecurityIdentifier Identifier { get; private set; }

        /// <summary>The SID in its S-1-... form.</summary>
        public string SidString { get { return Identifier.Value; } }
    }

    /// <summary>An access-allowed ACE: a SID, its rights and inheritance.</summary>
    public class AceAccessAllowed
    {
        public AceAccessAllowed(Sid sid, AccessType access) : this(sid, access, 0)
        {
        }

        public AceAccessAllowed(Sid sid, AccessType access, AceFlags flags)
        {
            Sid = sid;
            Access = access;
            Flags = flags;
        }

        public Sid Sid { get; private set; }
        public AccessType Access { get; private set; }
        public AceFlags Flags { get; private set; }

        internal CommonAce ToAce()
        {
            return new CommonAce((System.Security.AccessControl.AceFlags)Flags, AceQualifier.AccessAllowed, unchecked((int)Access), Sid.Identifier, false, null);
        }
    }

    /// <summary>The discretionary ACL of a security descriptor.</summary>
    public class Dacl
    {
        internal Dacl(RawAcl acl)
        {
            Acl = acl ?? new RawAcl(GenericAcl.AclRevision, 1);
        }

        internal RawAcl Acl { get; private set; }

        public void AddAce(AceAccessAllowed ace)
        {
            Acl.InsertAce(Acl.Count, ace.ToAce());
        }

        /// <summary>Removes every ACE of the SID.</summary>
        public void RemoveAces(Sid sid)
        {
            for (int i = Acl.Count - 1; i >= 0; i--)
            {
                KnownAce ace = Acl[i] as KnownAce;
                if (ace != null && ace.SecurityIdentifier == sid.Identifier)
                    Acl.RemoveAce(i);
            }
        }

        public void Clear()
        {
            for (int i = Acl.Count - 1; i >= 0; i--)
                Acl.RemoveAce(i);
        }
    }

    /// <summary>
    /// A security descriptor of a file, folder or share: read from a file or from native
    /// memory, its DACL changed, and written back to a file or handed on as native memory (Ptr,
    /// alive as long as this object).
    /// </summary>
    public class SecurityDescriptor
    {
        private RawSecurityDescriptor m_Descriptor;
        private IntPtr m_Ptr = IntPtr.Zero;

        [DllImport("advapi32.dll")]
        private static extern int GetSecurityDescriptorLength(IntPtr pSecurityDescriptor);

        private SecurityDescriptor(RawSecurityDescriptor descriptor)
        {
            m_Descriptor = descriptor;
        }

        /// <summary>
        /// Wraps a self-relative descriptor in native memory; with copy the bytes are copied (the
        /// memory may be freed afterwards), else it is read where it is the same way.
        /// </summary>
        public SecurityDescriptor(IntPtr ptr, bool copy)
        {
            byte[] bytes = new byte[GetSecurityDescriptorLength(ptr)];
            Marshal.Copy(ptr, bytes, 0, bytes.Length);
            m_Descriptor = new RawSecurityDescriptor(bytes, 0);
        }

        ~SecurityDescriptor()
        {
            if (m_Ptr != IntPtr.Zero)
                Marshal.FreeHGlobal(m_Ptr);
        }

        public Dacl Dacl { get { return new Dacl(m_Descriptor.DiscretionaryAcl); } }

        public void SetDacl(Dacl dacl)
        {
            m_Descriptor.DiscretionaryAcl = dacl.Acl;
            m_Descriptor.SetFlags(m_Descriptor.ControlFlags | ControlFlags.DiscretionaryAclPresent);
        }

        /// <summary>The descriptor as self-relative native memory.</summary>
        public IntPtr Ptr
        {
            get
            {
                byte[] bytes = new byte[m_Descriptor.BinaryLength];
                m_Descriptor.GetBinaryForm(bytes, 0);
                if (m_Ptr != IntPtr.Zero)
                    Marshal.FreeHGlobal(m_Ptr);
                m_Ptr = Marshal.AllocHGlobal(bytes.Length);
                Marshal.Copy(bytes, 0, m_Ptr, bytes.Length);
                return m_Ptr;
            }
        }

        public static SecurityDescriptor GetFileSecurity(string path)
        {
            return GetFileSecurity(path, SECURITY_INFORMATION.DACL_SECURITY_INFORMATION | SECURITY_INFORMATION.OWNER_SECURITY_INFORMATION | SECURITY_INFORMATION.GROUP_SECURITY_INFORMATION);
        }

        public static SecurityDescriptor GetFileSecurity(string path, SECURITY_INFORMATION info)
        {
            FileSystemSecurity security = Directory.Exists(path)
                ? (FileSystemSecurity)new DirectorySecurity(path, sections(info))
                : new FileSecurity(path, sections(info));
            return new SecurityDescriptor(new RawSecurityDescriptor(security.GetSecurityDescriptorBinaryForm(), 0));
        }

        public void SetFileSecurity(string path, SECURITY_INFORMATION info)
        {
            byte[] bytes = new byte[m_Descriptor.BinaryLength];
            m_Descriptor.GetBinaryForm(bytes, 0);
            if (Directory.Exists(path))
            {
                DirectorySecurity security = new DirectorySecurity();
                security.SetSecurityDescriptorBinaryForm(bytes, sections(info));
                Directory.SetAccessControl(path, security);
            }
            else
            {
                FileSecurity security = new FileSecurity();
                security.SetSecurityDescriptorBinaryForm(bytes, sections(info));
                File.SetAccessControl(path, security);
            }
        }

        private static AccessControlSections sections(SECURITY_INFORMATION info)
        {
            AccessControlSections s = AccessControlSections.None;
            if ((info & SECURITY_INFORMATION.OWNER_SECURITY_INFORMATION) != 0) s |= AccessControlSections.Owner;
            if ((info & SECURITY_INFORMATION.GROUP_SECURITY_INFORMATION) != 0) s |= AccessControlSections.Group;
            if ((info & SECURITY_INFORMATION.DACL_SECURITY_INFORMATION) != 0) s |= AccessControlSections.Access;
            if ((info & SECURITY_INFORMATION.SACL_SECURITY_INFORMATION) != 0) s |= AccessControlSections.Audit;
            return s;
        }
    }
}
