/*
 * A ProjectView subclass that adds nothing; the item goes to the base constructor.
 */
namespace ProjectDetailViews
{
    class ProjectDetailView : ProjectViews.ProjectView
    {
        public ProjectDetailView(ProjectOutput.ProjectOutputItem item) : base(item)
        {
        }
    }
}
