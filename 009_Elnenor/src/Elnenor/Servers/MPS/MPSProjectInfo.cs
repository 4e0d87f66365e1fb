/*
 * Flattens a project into a serializable struct: its GUID, name, type and connection string, plus
 * the database location, user, password and name. The constructor always sets FilePath to null.
 * Both the project and its Database must be non-null, since the constructor reads through them.
 */
using System;

using Elnenor.Library;
using Elnenor.Library.Enums;

namespace Elnenor.Servers.MPS
{
    /// <summary>
    /// 
    /// </summary>
    [Serializable]
    public struct MPSProjectInfo
    {
        /// <summary>
        /// 
        /// </summary>
        public string ProjectID;

        /// <summary>
        /// 
        /// </summary>
        public string ProjectName;

        /// <summary>
        /// 
        /// </summary>
        public string FilePath;

        /// <summary>
        /// 
        /// </summary>
        public string ServerName;

        /// <summary>
        /// 
        /// </summary>
        public string DbUser;
        
        /// <summary>
        /// 
        /// </summary>
        public string DbPwd;

        /// <summary>
        /// 
        /// </summary>
        public string ConnectionString;
        
        /// <summary>
        /// 
        /// </summary>
        public string OracleDBName;

        /// <summary>
        /// 
        /// </summary>
        public CasProjectType ProjectType;

        /// <summary>
        /// 
        /// </summary>
        /// <param name="project"></param>
        public MPSProjectInfo(MLProject project)
        {
            ProjectID = project.GUID;
            ProjectName = project.ObjectName;
            FilePath = null;
            // DbLocation is stored as ServerName and DbName as OracleDBName; the constructor
            // copies them whatever the project type is.
            ServerName = project.Database.DbLocation;
            DbUser = project.Database.DbUsername;
            DbPwd = project.Database.DbPassword;
            ConnectionString = project.ConnectionString;
            OracleDBName = project.Database.DbName;
            ProjectType = project.ProjectType;
        }
    }
}
