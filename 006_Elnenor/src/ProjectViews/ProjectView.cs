/*
 * Keeps a project output item for a view, read through GetProject and replaced through SetProject.
 */
using ProjectOutput;
using App.Timestamps;

namespace ProjectViews
{
    class ProjectView : TimestampBase
    {
        ProjectOutputItem project;

        public ProjectOutputItem GetProject()
        {
            return project;
        }

        public void SetProject(ProjectOutputItem item)
        {
            project = item;
        }

        /// <summary>
        /// The item is not stored here; GetProject returns null until SetProject is called.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public ProjectView(ProjectOutputItem item)
        {
        }
    }
}
