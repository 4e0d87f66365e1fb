/*
 * An immutable value holding the bytes sent, the upload status and any exception. All three are
 * set once by the constructor and exposed through read-only properties.
 */
using System;

namespace Elnenor.MAM.YouTube
{
	public struct VideoUploadProgress
	{
		readonly long m_BytesSent;
		readonly Exception m_Exception;
		readonly VideoUploadStatus m_UploadStatus;

		public long BytesSent
		{
			get { return m_BytesSent; }
		}

		public Exception Exception
		{
			get { return m_Exception; }
		}

		public VideoUploadStatus UploadStatus
		{
			get { return m_UploadStatus; }
		}

		public VideoUploadProgress(long bytesSent, VideoUploadStatus uploadStatus, Exception ex)
		{
			m_BytesSent = bytesSent;
			m_UploadStatus = uploadStatus;
			m_Exception = ex;
		}
	}
}
