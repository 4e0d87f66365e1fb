/*
 * RadioButton subclass that adds nothing to the base control.
 */
namespace Elnenor.Forms.Controls
{
    public class ObmenoRadioButton : System.Windows.Forms.RadioButton
    {
    }
}
