using System.Collections.Generic;

namespace Elnenor.Library
{
    /// <summary>
    /// The measurement units of the project database last connected to.
    /// </summary>
    public static class AllUnits
    {
        private static List<CasUnit> s_Units = new List<CasUnit>();

        public static IList<CasUnit> Units
        {
            get { return s_Units.AsReadOnly(); }
        }

        public static void LoadUnits(MLProject project)
        {
            if (project == null || project.Database == null)
                return;
            s_Units = project.Database.UnitGetAll() ?? new List<CasUnit>();
        }
    }
}
