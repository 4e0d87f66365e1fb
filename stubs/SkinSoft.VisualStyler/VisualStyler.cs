// Stand-in for SkinSoft.VisualStyler (a third-party WinForms skinning component that is not served).
// It joins the container it is given, as a designer component does, and applies no skin: the
// Player's windows keep the plain WinForms look.
using System.ComponentModel;

namespace SkinSoft.VisualStyler
{
    public class VisualStyler : Component
    {
        public VisualStyler(IContainer container)
        {
            container.Add(this);
        }
    }
}
