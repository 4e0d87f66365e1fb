/*
 * Sets tooltip captions on controls, with an Active switch.
 */
namespace Elnenor.MAM.UI
{
    public interface IToolTipProvider
    {
        bool Active { get; set; }

        void SetToolTip(object control, string caption);

    }
}
