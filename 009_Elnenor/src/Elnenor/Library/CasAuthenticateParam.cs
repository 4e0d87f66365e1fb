/*
 * Bundles the inputs for one authentication request: the object and permission type to check,
 * three behaviour flags and optionally a user. The two constructors differ only in whether User is
 * set.
 */
using Elnenor.Library.Enums;

namespace Elnenor.Library
{
    public class CasAuthenticateParam
    {
        public bool blnSilentAuthenticate;
        public bool blnShowLoginForm;
        public bool blnReloadSecurity;

        public CasObject obj;
        public CasPermissionType permissionType;

        /// <summary>
        /// Left null by the first constructor.
        /// </summary>
        public CasUser User;

        /// <summary>
        /// Creates login parameters
        /// </summary>
        /// <param name="obj">The MAM object to authenticate against, can be null</param>
        /// <param name="permissionType">The access permsission</param>
        /// <param name="silent"></param>
        /// <param name="showLogin"></param>
        /// <param name="reloadSecurity"></param>
        public CasAuthenticateParam(CasObject obj, CasPermissionType permissionType, bool silent, bool showLogin, bool reloadSecurity)
        {
            this.obj = obj;
            this.permissionType = permissionType;

            blnSilentAuthenticate = silent;
            blnShowLoginForm = showLogin;
            blnReloadSecurity = reloadSecurity;
        }

        /// <summary>
        /// Takes the user before the permission type, and is the only constructor that fills User.
        /// </summary>
        public CasAuthenticateParam(CasObject obj, CasUser user, CasPermissionType permissionType, bool silent, bool showLogin, bool reloadSecurity)
        {
            this.obj = obj;
            this.permissionType = permissionType;
            blnSilentAuthenticate = silent;
            blnShowLoginForm = showLogin;
            blnReloadSecurity = reloadSecurity;
            User = user;
        }
    }

}
