using System;
using System.Collections;
using Elnenor.Library;
using Elnenor.Library.Database;
using Elnenor.Library.Enums;
using Xunit;

namespace Elnenor.Tests
{
    /// <summary>
    /// The SQL Server project database where no server is needed: the T-SQL it and the search
    /// build, and its answers when the server can't be reached.
    /// </summary>
    public class CasSQLDatabaseTests
    {
        // port 1 on this machine: nothing listens there, so every connection is refused
        private const string Unreachable = "Data Source=127.0.0.1,1;Initial Catalog=Elnenor;User ID=u;Password=p;Connect Timeout=3";

        [Fact]
        public void ActionTableGetFilter_BuildsTSqlConditions()
        {
            var db = new CasSQLDatabase();
            var day = new DateTime(2024, 1, 31, 15, 30, 0);

            Assert.Null(db.ActionTableGetFilter(0, "u1", null, null, null, day, null));
            Assert.Null(db.ActionTableGetFilter(1, "", null, null, null, day, null));
            Assert.Equal("[UserID] = @pFilter", db.ActionTableGetFilter(1, "O'Brien", null, null, null, day, null));
            Assert.Equal("O'Brien", db.m_ActionFilterValues["@pFilter"]);
            Assert.Equal("[ObjectName] LIKE @pFilter", db.ActionTableGetFilter(3, null, null, "it's", null, day, null));
            Assert.Equal("%it's%", db.m_ActionFilterValues["@pFilter"]);
            // "=" is the whole day, ">" the days after it
            Assert.Equal("[ActionDate] >= @pFilterFrom AND [ActionDate] < @pFilterTo", db.ActionTableGetFilter(6, null, null, null, null, day, "="));
            Assert.Equal(new object[] { day.Date, day.Date.AddDays(1) }, new[] { db.m_ActionFilterValues["@pFilterFrom"], db.m_ActionFilterValues["@pFilterTo"] });
            Assert.Equal("[ActionDate] > @pFilterFrom", db.ActionTableGetFilter(6, null, null, null, null, day, ">"));
            Assert.Equal(day.Date.AddDays(1), db.m_ActionFilterValues["@pFilterFrom"]);
            Assert.Equal("[ObjectID] = @pFilter", db.ActionTableGetFilter(8, null, null, "1; DROP TABLE x", null, day, null));
            Assert.Equal("-10", db.m_ActionFilterValues["@pFilter"]);
        }

        [Fact]
        public void Connect_ReturnsFalse_WhenTheServerCannotBeReached()
        {
            // A connection string that is not Npgsql's opens the project on SQL Server.
            var db = MLProject.CreateDatabase(Unreachable, new MLProject());

            Assert.IsType<CasSQLDatabase>(db);
            Assert.False(db.Connect());
        }

        [Fact]
        public void CategorySearch_OnSqlServerProject_BuildsItsStatementAndSurvivesAFailingServer()
        {
            var project = new MLProject { GUID = null, DatabaseType = CasDatabaseType.SQL };
            project.Database = new CasSQLDatabase(Unreachable) { OwnerProject = project };
            var search = new CasSearch
            {
                SearchType = CasSearchType.Category,
                CategoryList = new ArrayList { 5, 9 },
                ProjectsToSearch = new CasObjectCollection { project }
            };

            search.Search();

            // both categories (AND), default filters: media assets only, not deleted, no master assets
            Assert.Equal(" SELECT DISTINCT  Top 1001  (O.ObjectID) FROM CATEGORIED_OBJECTS CO  INNER JOIN  [OBJECTS] O ON CO.ObjectID = O.ObjectID" +
                " WHERE CategoryID IN ( 5, 9 ) AND (( (O.AssetType = 8 OR O.AssetType = 9 OR O.AssetType = 10 OR O.AssetType = 11" +
                " OR O.AssetType = 25 OR O.AssetType = 26) AND (O.ObjectType != 23))) GROUP BY O.ObjectID HAVING Count(O.ObjectID) >= 2" +
                " ORDER BY O.ObjectID DESC", search.QueryString);
            Assert.Empty(search.ResultList);
        }
    }
}
