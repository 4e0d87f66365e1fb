using System.Xml.Serialization;
using System.Web;
using System.Windows.Forms;

using FlashNetSGL;
using Elnenor.Hayalci;
using Elnenor.MIRClient;
using Elnenor.MIRClient.WCFService;
using Elnenor.MIRService1;
using Elnenor.Utility;
using Elnenor.MAM.Metadata;
using Elnenor.Library;
using Elnenor.MAM.Setting;
using Elnenor.MAM.Core;
using Elnenor.MAM.DataObjects;
using Elnenor.MAM.DataObjects.Bin;
using Elnenor.MAM.DataObjects.Member;
using PridaRex;
using PridaRex.Classes;

using Elnenor.MAM.Exceptions;
using Hayalci;
using PridaRex.Authorization;
using PridaRex.AI;
using Elnenor.MIRService.SearchIndex;
using Elnenor.SceneRetrieval;
using Elnenor.MAM.JobMgm.CasmoJob;

namespace PridaRex.FlashNetSGL
{
	/// <summary>
	/// Takes and returns an untyped object, so each handler and its caller must agree on the real
	/// types and cast them.
	/// </summary>
	public delegate object FlashNetSGLHandler(object obj);

}
