/*
 * Collects user records for the members of a named LDAP group. GetUsersFromADGroup binds once,
 * finds each group entry with that cn under the domain's base DN, and passes each one to
 * addMembers. addMembers reads every member DN with a base-scope search, then either recurses into
 * nested groups or turns the entry into a CasUser. One case-insensitive set of visited DNs is
 * shared across the whole walk, so each DN is fetched at most once and groups that contain each
 * other do not loop.
 */
using System;
using System.Collections.Generic;
using System.DirectoryServices.Protocols;
using System.Net;
using Elnenor.Library;

namespace Elnenor.Win32.Network
{
    /// <summary>
    /// Reads the users of a directory group over LDAP (the domain's server and port, its
    /// credentials, SSL when asked).
    /// </summary>
    public static class MtsActiveDirectory
    {
        /// <summary>
        /// The users (person entries) that are members of the group; with includeSubGroups the
        /// members of its member groups too.
        /// </summary>
        public static List<CasUser> GetUsersFromADGroup(string groupName, DomainInfo domain, bool includeSubGroups)
        {
            List<CasUser> users = new List<CasUser>();
            // An empty Server falls back to the domain name as the host.
            string server = string.IsNullOrEmpty(domain.Server) ? domain.DomainName : domain.Server;
            using (LdapConnection connection = new LdapConnection(new LdapDirectoryIdentifier(server, domain.PortNo)))
            {
                connection.SessionOptions.ProtocolVersion = 3;
                connection.SessionOptions.SecureSocketLayer = domain.UseSSL;
                // Without a user name no credential is set, so Bind uses the connection's default
                // authentication.
                if (!string.IsNullOrEmpty(domain.UserName))
                {
                    connection.AuthType = AuthType.Basic;
                    connection.Credential = new NetworkCredential(domain.UserName, domain.Password);
                }
                connection.Bind();

                // For example, "Sales (EU)" becomes "(&(objectClass=group)(cn=Sales \28EU\29))".
                string filter = "(&(objectClass=group)(cn=" + escape(groupName) + "))";
                SearchResponse groups = (SearchResponse)connection.SendRequest(new SearchRequest(domain.GetDistinguishedName(), filter, SearchScope.Subtree, "member"));
                HashSet<string> seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                foreach (SearchResultEntry group in groups.Entries)
                    addMembers(connection, group, includeSubGroups, seen, users, domain);
            }
            return users;
        }

        private static void addMembers(LdapConnection connection, SearchResultEntry group, bool includeSubGroups, HashSet<string> seen, List<CasUser> users, DomainInfo domain)
        {
            if (!group.Attributes.Contains("member"))
                return;
            foreach (string member in group.Attributes["member"].GetValues(typeof(string)))
            {
                // Add returns false for a DN already visited, so a user in two groups is added
                // once.
                if (!seen.Add(member))
                    continue;
                SearchResponse response = (SearchResponse)connection.SendRequest(new SearchRequest(member, "(objectClass=*)", SearchScope.Base,
                    "objectClass", "sAMAccountName", "uid", "cn", "displayName", "mail", "member"));
                foreach (SearchResultEntry entry in response.Entries)
                {
                    string[] classes = (string[])entry.Attributes["objectClass"].GetValues(typeof(string));
                    if (Array.Exists(classes, c => string.Equals(c, "group", StringComparison.OrdinalIgnoreCase)))
                    {
                        // Without includeSubGroups a nested group is skipped entirely and never
                        // becomes a user.
                        if (includeSubGroups)
                            addMembers(connection, entry, true, seen, users, domain);
                        continue;
                    }
                    CasUser user = new CasUser();
                    // The fallback order is sAMAccountName, then uid, then cn.
                    user.Username = first(entry, "sAMAccountName") ?? first(entry, "uid") ?? first(entry, "cn");
                    user.FullName = first(entry, "displayName") ?? first(entry, "cn");
                    user.Email = first(entry, "mail");
                    user.DomainName = domain.DomainName;
                    user.IsFromActiveDirectory = true;
                    // An entry that has none of the three name attributes is dropped.
                    if (user.Username != null)
                        users.Add(user);
                }
            }
        }

        private static string first(SearchResultEntry entry, string attribute)
        {
            // Only the first value of a multi-valued attribute is returned.
            return entry.Attributes.Contains(attribute) ? (string)entry.Attributes[attribute].GetValues(typeof(string))[0] : null;
        }

        private static string escape(string value)
        {
            // The backslash is replaced first; otherwise the backslashes added by the later
            // replacements would be escaped again, so "a*" would become "a\5c2a" instead of
            // "a\2a".
            return value.Replace("\\", "\\5c").Replace("*", "\\2a").Replace("(", "\\28").Replace(")", "\\29");
        }
    }
}
