/*
 * Creates proxy images as an ImageTranscodeJob whose type is ImageCreateProxy and whose progress
 * task is CreateProxy. After a transcode finishes, a cancelled job is rolled back, and otherwise
 * proxy metadata is attached to the object before the base completion runs.
 */
using System;
using System.Xml.Serialization;
using System.Diagnostics;
using Elnenor;
using Elnenor.Library;
using Elnenor.Library.Enums;
using Elnenor.Utility;

namespace Elnenor.Servers.MPS
{
	#region proxy image jab class
	[Serializable]
	public class ImageProxyJob : ImageTranscodeJob
	{		
		public ImageProxyJob(MPSPackage pack)
			:base(pack)
		{ 
			JobType = MPSJobType.ImageCreateProxy;
		}

		#region proxy specific methods
		bool addProxyMetadata()
		{
			bool ok = true;
			
			try
			{
				// The object is loaded on demand. For ARCHIVE projects no metadata is written and
				// the result is true.
				if (CurrentObject == null)
					LoadObject();
				if (CurrentObject.OwnerProject.ProjectType == CasProjectType.ARCHIVE)
					return true;
				
				long diskSN = 0;
				if (Package.ParameterCollection.ContainsKey("DiskSerialNumber"))
				{
					// The serial number must be stored as a boxed long. Without it, 0 is passed.
					diskSN = (long)Package.ParameterCollection["DiskSerialNumber"];
				}
				Elnenor.Library.CasObject.PutProxyMetadata(CurrentObject, TargetFilePath, TargetFilePathLocal, diskSN, ForWebProxy);
                CurrentObject.Metadata.Save(false);
			}
			catch(Exception ex)
			{
				// Failures are logged and return false, but the caller still goes on to base
				// completion.
				ok = false;
				OnLogMessage("(AddProxyMetadata) Failed. Exception:" + ex.Message, EventLogEntryType.Error);
			}
			return ok;
		}
		#endregion

		#region Abstract class implementation
		protected override void OnInitProgressValues()
		{
			base.OnInitProgressValues();
			this.ProgressArg.Task = InfoMessage.CreateProxy;
		}

		protected override void OnTranscodeCompleted()
		{
			// A cancelled job rolls back and returns without running the base completion.
			if (IsCancelled)
			{
				Rollback();
				return;
			}
			
			addProxyMetadata();
			
			base.OnTranscodeCompleted();
		}
		#endregion
	}
	#endregion
}
