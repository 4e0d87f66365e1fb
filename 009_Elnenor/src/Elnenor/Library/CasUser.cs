using System;
using Elnenor.Library.Enums;

namespace Elnenor.Library
{
    /// <summary>
    /// A user account of a project. IsAdded is true until the user is stored; the database
    /// and the XML user manager clear it when they load or add the user.
    /// </summary>
    [Serializable]
    public class CasUser
    {
        public CasUser()
        {
            IsAdded = true;
            Active = true;
            CreationDate = DateTime.Now;
            SecurityLevel = CasSecurityLevel.User;
        }

        public string UserID { get; set; }

        public string Username { get; set; }

        /// <summary>
        /// The plain password; the stores encrypt it themselves.
        /// </summary>
        public string Password { get; set; }

        public string FullName { get; set; }

        public string Description { get; set; }

        public string DomainName { get; set; }

        public string Department { get; set; }

        public string Notes { get; set; }

        public string Email { get; set; }

        public string Address { get; set; }

        public string Phone { get; set; }

        public short CityID { get; set; }

        /// <summary>
        /// Birth date as ticks.
        /// </summary>
        public long BirthDate { get; set; }

        public Gender Gender { get; set; }

        public CasUser CreatedBy { get; set; }

        public DateTime CreationDate { get; set; }

        public DateTime PasswordResetDate { get; set; }

        public bool Active { get; set; }

        public bool Deleted { get; set; }

        public int Status { get; set; }

        public bool SystemUser { get; set; }

        public CasSecurityLevel SecurityLevel { get; set; }

        public bool IsFromActiveDirectory { get; set; }

        public bool IsTwoFactorAuthenticationEnabled { get; set; }

        public string TwoFactorAuthenticationRecoveryCode { get; set; }

        public bool IsAdded { get; set; }

        public override string ToString()
        {
            return string.IsNullOrEmpty(FullName) ? Username : FullName;
        }
    }
}
