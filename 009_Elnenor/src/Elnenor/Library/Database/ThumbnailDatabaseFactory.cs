/*
 * Keeps the thumbnail database builders registered with it and picks one by its type name to build
 * an IThumbnailDatabase from a configuration string. GetNullDatabase gives a fresh no-op store on
 * each call.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Elnenor.Library.Database
{
    public class ThumbnailDatabaseFactory : IThumbnailDatabaseFactory
    {
        #region IThumbnailDatabaseFactory Members

        private System.Collections.ObjectModel.ReadOnlyCollection<IThumbnailDbBuilder> m_roBuilders;
        private List<IThumbnailDbBuilder> m_Builders;

        public System.Collections.Generic.IList<IThumbnailDbBuilder> Builders
        {
            get { return m_roBuilders; }
        }

        public ThumbnailDatabaseFactory()
            : base()
        {
            m_Builders = new List<IThumbnailDbBuilder>();
            // Builders returns this wrapper, which reads through to m_Builders, so builders
            // registered later still show in it while callers cannot add to it directly.
            m_roBuilders = m_Builders.AsReadOnly();
        }

        public IThumbnailDatabase GetNullDatabase()
        {
            return new NullThumbnailDatabase();
        }

        public IThumbnailDatabase Create(string dbTypeName, string configString)
        {

            // Names must match exactly, case included. If two builders share a name, the first
            // registered wins.
            IThumbnailDbBuilder builder = Builders.FirstOrDefault(x => x.DbTypeName == dbTypeName);
            if (builder == null)
            {
                // An unknown name throws here rather than falling back to GetNullDatabase.
                throw new Exception("Unknown database type.");
            }
            IThumbnailDatabase retVal = builder.Build(configString);
            return retVal;

        }

        public void RegisterBuilder(IThumbnailDbBuilder dbBuilder)
        {
            // No duplicate check is made.
            m_Builders.Add(dbBuilder);
        }



        #endregion
    }
}
