/*
 * Declares a delegate that takes one object and returns another object.
 */
using System.Xml.Serialization;
using System.Web;
using System.Windows.Forms;

using Elnenor.Utility;
using Elnenor.Library;
using PridaRex;
using PridaRex.Classes;

using PridaRex.AI;

namespace PridaRex.FlashNetSGL
{
	public delegate object FlashNetSGLHandler(object obj);

}
