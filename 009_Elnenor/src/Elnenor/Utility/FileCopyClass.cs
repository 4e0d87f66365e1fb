/*
 * Copies one file from a source path to a local destination or an FTP target and reports progress
 * and the outcome to subscribers. The `Copy(CopyParam)` method first tries the special multi-file
 * formats that `CopyParam` enables, and each of these hands the work to an `ISeperateFile` handler
 * whose progress is relayed. FTP destinations go to `UploadFTP`. Everything else is streamed block
 * by block through the shared `m_bytes` buffer, with an optional checksum. `Cancel` sets a flag
 * that the copy loops poll, and it forwards the cancel to the FTP client and the active handler.
 * `CopyWithThread` runs the same copy on a separate thread and reports the result through
 * `OnResult`.
 */
using System;
using System.IO;
using System.Management;
using System.Collections.Generic;

using System.Security.Cryptography;

using Elnenor.Extensions;
using Elnenor.Library;
using Elnenor.MAM.Services;

namespace Elnenor.Utility
{
	public sealed class FileCopyClass : IDisposable
	{
		/// <summary>
		/// Last percentage reported, from 0 to 100; -1 means no block has been copied yet in the
		/// current run.
		/// </summary>
		private int m_lastProgress = -1;

		private CopyParam	m_CopyParam;

		private string		m_Destination;
		private string		m_ErrorMessage;
		private string		m_Source;

		/// <summary>
		/// Set by `Cancel`, possibly from another thread, and polled between the read, write and
		/// hash steps of the copy loops. The copy methods reset it to false when they start and
		/// after they handle a cancel.
		/// </summary>
		private bool		m_bCancel;

		private CasProgress m_progress;
		/// <summary>
		/// Block buffer shared by both `Copy` overloads. The parameter overload sizes it from
		/// `BlockSize`. The path overload allocates 1 MiB only when no buffer exists yet, so it
		/// reuses whatever size an earlier call left.
		/// </summary>
		private byte[]		m_bytes;

		PridaRex.Classes.Utilities.ObmenoFtpClient m_FtpClient;

		/// <summary>
		/// Handler for the special format being copied. It is kept in a field so that `Cancel` can
		/// forward to it.
		/// </summary>
		private ISeperateFile m_SeperateFile;

		public event FileCopyClassEventHander OnProgress;
		public event FileCopyResultHandler OnResult;
		public int LastProgress
		{
			get { return m_lastProgress; }
		}
		public string Destination { get { return m_Destination; } }
		public string ErrorMessage { get { return m_ErrorMessage; } }

		public CopyParam CopyParam
		{
			get { return m_CopyParam; }
		}

		private Exception LastCopyException { get; set; }

		public FileCopyStatus Status { get; set; }
		//---------------------------------------------------------------

		public bool Copy(CopyParam param)
		{
			m_bCancel = false;
			m_CopyParam = param;

			#region Seperate File Copy

			try
			{
            	// A failure inside this detection or inside a helper that throws is only logged,
            	// and control then falls through to the plain copy below. An `.mxf` file that
            	// matches none of the three checks is also copied plainly.
            	if (param.ConsiderSeparateFile)
				{
					if ( String.Compare(Path.GetExtension(param.SourcePath), ".mxf", true) == 0 )
					{
						if (P2File.IsP2(param.SourcePath))
						{
							return copyP2(param);
						}
						else if (P2UHDFile.IsP2UHD(param.SourcePath))
						{
							return copyP2UHD(param);
						}			
						else if (CanonFileHelper.IsCanonVideoFile(param.SourcePath))
						{
							return copyCanonVideoFile(param);														
						}
					}
					else     
					{
						if (param.IsSequence || 	ImageSequenceFile.IsSequencePath(param.SourcePath))
                		{
	                		return copySequence(param);
                		}
                		else if (SmoothStreamingFile.IsSmoothStreamingPath(param.SourcePath))
                		{
	                		return copySmoothStreamingFile(param);
                		}
                		else if (DNxHDFile.IsDNxHD(param.SourcePath))
                		{
                			return copyDNxHDFile(param);
                		}
                		else if (HLSFile.IsHLSFile(param.SourcePath))
                		{
                			return copyHLSFile(param);
                		}
                		else if (SMILFile.IsSMILFile(param.SourcePath))
                		{
                			return copySMILFile(param);
                		}
                		else if (REDFile.IsREDFile(param.SourcePath))
                		{
                			return copyREDFile(param);
                		}
					}
				}
            }
			catch (FileLoadException ex)
			{
				if (ServiceLocator.GetService<IApplicationInformer>() != null)
					ServiceLocator.GetService<IApplicationInformer>()
						.WriteLog("P2 Control in Copy Class <FileLoadException>: " + ex.ToString());  	
			}  
			catch (Exception ex)
			{
				if (ServiceLocator.GetService<IApplicationInformer>() != null)
					ServiceLocator.GetService<IApplicationInformer>()
						.WriteLog("P2 Control in Copy Class: " + ex.ToString());            	
            }
			#endregion

			#region Normal File Copy Operation

			if (StringExtensions.StartsWithFtp(param.DestinationPath))
			{
				return UploadFTP(param);
			}
						
			FileStream sourceStream = null, destStream = null;
			bool copyResult = true;

			HashAlgorithm hashingAlgorithm = null;

            DateTime lastDateTime = DateTime.Now;
			try
			{
				FileInfo f1 = new FileInfo(param.SourcePath);
				// A zero-length source returns false here without changing `Status` and without
				// opening any stream.
				if (f1.Length < 1)
				{
					if (ServiceLocator.GetService<IApplicationInformer>() != null)
						ServiceLocator.GetService<IApplicationInformer>()
							.WriteLog("File length is zero!. " + f1.FullName);

					return false;
				}

				m_bytes = new byte[param.BlockSize];

				m_lastProgress = -1;
				bool firstProgress = true;

				m_bCancel = false;

				// Mount/Local dosyayı okuyup buffer'a alma
				sourceStream = new FileStream(param.SourcePath, FileMode.Open, FileAccess.Read, FileShare.Read);
				// Progress is expressed as a percentage, so `TotalSize` is fixed at 100 and
				// `TransferredSize` holds the percent.
				m_progress.TotalSize = 100;
				m_progress.TransferredSize = 0;


				destStream = new FileStream(param.DestinationPath, FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite);

				int bytesRead = 1;
				long totalRead = 0;

				if (param.CreateChecksum)
				{
					hashingAlgorithm = createHashingAlgorithm(param.ChecksumAlgorithm);
				}

				Status = FileCopyStatus.InProgress;
				while (bytesRead > 0)
				{
					// cancel if we are asked to
					if (m_bCancel)
						break;

					// At end of file `Read` returns 0. That zero-byte write is harmless and ends
					// the loop.
					bytesRead = sourceStream.Read(m_bytes, 0, m_bytes.Length);

					if (m_bCancel)
						break;

					destStream.Write(m_bytes, 0, bytesRead);

					// create checksum of the file, if needed
					if (hashingAlgorithm != null)
					{
						hashingAlgorithm.TransformBlock(m_bytes, 0, bytesRead, null, 0);
					}

					// cancel if we are asked to
					if (m_bCancel)
						break;

					if (OnProgress != null)
					{
						totalRead += bytesRead;
						// Example: 3 MB read of a 12 MB file gives 100*3/12 = 25. The
						// multiplication is done in long, so large files do not overflow before
						// the division.
						m_lastProgress = (int)((100 * totalRead) / f1.Length);

						///! Send event only once in a period of time
						if (firstProgress || (m_lastProgress == 100) || (lastDateTime.AddSeconds(2) < DateTime.Now))
						{
							firstProgress = false;
							lastDateTime = DateTime.Now;

							//! Send once if progress changed
							if (m_lastProgress != m_progress.TransferredSize)
							{
								m_progress.TransferredSize = m_lastProgress;
								OnProgress(this, m_progress);
							}
						}
					}
                    // Paces the copy by pausing `WaitTime` after every block.
                    System.Threading.Thread.Sleep(param.WaitTime);
				}

				if (!m_bCancel)
				{
					if (param.CopyAlternateStreams)
					{
						copyAlternateDataStreams(param.SourcePath, param.DestinationPath);
					}

					if (hashingAlgorithm != null)
					{
						// Finalizes the hash with an empty block. The digest is then written as
						// lowercase hex, two characters per byte; for example, the byte 0xAB
						// becomes "ab".
						hashingAlgorithm.TransformFinalBlock(m_bytes, 0, 0);
						var sb = new System.Text.StringBuilder();
						foreach (Byte b in hashingAlgorithm.Hash)
						{
							sb.Append(b.ToString("X2").ToLower());
						}

						param.Checksum = sb.ToString();

						hashingAlgorithm.Dispose();
						hashingAlgorithm = null;
					}
				}
			}
			catch (Exception ex)
			{
				Status = FileCopyStatus.Error;
				m_ErrorMessage = ex.Message;
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                    ServiceLocator.GetService<IApplicationInformer>()
                        .ExceptionMessage(this, new ObmenoExceptionArg(
                                        
                            String.Format("An error occured while coping a file. Source: {0}, Target: {1}", 
											param.SourcePath, param.DestinationPath) ,ex));
                copyResult = false;
			}
			finally
			{
				if (sourceStream != null)	sourceStream.Close();
				if (destStream != null)		destStream.Close();

				// Disposes the hash here only when an exception or a cancel prevented the success
				// path from disposing it and setting it to null.
				if (hashingAlgorithm != null) hashingAlgorithm.Dispose();

				// On cancel, the partial destination file is deleted and the result is forced to
				// false, whatever happened in the loop.
				if (m_bCancel)
				{
					Status = FileCopyStatus.Canceled;
					deleteDestination(param.DestinationPath);
					m_bCancel = false;
					copyResult = false;
				}

				// Set in every outcome, including error and cancel.
				param.FinalPathAfterCopy = param.DestinationPath;
            }

			#endregion

			#region Copy Result

			if (copyResult)
			{
				Status = FileCopyStatus.Succeeded;
			}

			return copyResult;

			#endregion
		}

		//---------------------------------------------------------------

		HashAlgorithm createHashingAlgorithm(String algorithmName)
		{
			try
			{
				// For a name that `HashAlgorithm.Create` does not know, this returns null without
				// throwing. In that case the copy goes ahead with no checksum.
				return HashAlgorithm.Create(algorithmName);
			}
			catch (Exception ex)
			{
				if (ServiceLocator.GetService<IApplicationInformer>() != null)
					ServiceLocator.GetService<IApplicationInformer>()
						.ExceptionMessage(this, new ObmenoExceptionArg(
							"An error occured while creating the hashing algorithm. Algorithm name:" + algorithmName, ex));
				return null;
			}
		}
		//---------------------------------------------------------------

		public bool Copy(string sourcePath, string destinationPath)
		{
			m_bCancel = false;

			if (StringExtensions.StartsWithFtp(destinationPath))
			{
				// Wraps the paths in a `CopyParam` so that the shared FTP upload path can be used.
				CopyParam param = new CopyParam(sourcePath, destinationPath, true, false);
				return UploadFTP(param);
			}

			FileStream sourceStream = null, destStream = null;
			
			if (m_bytes == null)
			{
				m_bytes = new byte[1048576];
			}

			bool copyResult = true;

			try
			{
				FileInfo f1 = new FileInfo(sourcePath);
				if (f1.Length < 1)
				{
					return false;
				}

				m_lastProgress = -1;
				
				m_bCancel = false;

				sourceStream = new FileStream(sourcePath, FileMode.Open, FileAccess.Read, FileShare.Read);
				m_progress.TotalSize = 100;
				m_progress.TransferredSize = 0;

				destStream = new FileStream(destinationPath, FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite);

				int bytesRead = 1;
				long totalRead = 0;

				while (bytesRead > 0)
				{
					// cancel if we are asked to
					if (m_bCancel)
						break;

					bytesRead = sourceStream.Read(m_bytes, 0, m_bytes.Length);

					// cancel if we are asked to
					if (m_bCancel)
						break;

					destStream.Write(m_bytes, 0, bytesRead);

					// cancel if we are asked to
					if (m_bCancel)
						break;

					totalRead += bytesRead;
					m_lastProgress = (int)((100 * totalRead) / f1.Length);
					if (OnProgress != null)
					{
						if (m_lastProgress != m_progress.TransferredSize)
						{
							m_progress.TransferredSize = m_lastProgress;
							OnProgress(this, m_progress);
						}
					}
				} 
				
				copyAlternateDataStreams(sourcePath, destinationPath);

			}
			catch (Exception)
			{
				// Any exception just makes the result false; nothing is logged.
				copyResult = false;
			}
			finally
			{
				if (sourceStream != null) sourceStream.Close();
				if (destStream != null) destStream.Close();

				if (m_bCancel)
				{	
					deleteDestination(destinationPath);
					m_bCancel = false;
					copyResult = false;
				}
			}

			return copyResult;
		}
		//---------------------------------------------------------------

		void copyAlternateDataStreams(string sourcePath, string destinationPath)
		{
			try
			{
				if (string.IsNullOrEmpty(sourcePath)) return;
				if (string.IsNullOrEmpty(destinationPath)) return;

				// Reads the NTFS named streams of the source and copies each one to
				// "destination:streamName". Any error is swallowed, so the main copy still counts
				// as done.
				List<PridaRex.Classes.IO.AlternateDataStream> streams = PridaRex.Classes.IO.NTFS.ReadStreams(sourcePath);
				if (streams != null && streams.Count > 0)
				{
					for (int i = 0; i < streams.Count; i++)
					{
						PridaRex.Classes.IO.AlternateDataStream stream = streams[i];

						PridaRex.Classes.IO.NTFS.CopyStream(stream.FullStreamName, destinationPath + ":" + stream.StreamName, stream.Size);
					}
				}
			}
			catch (Exception) { }
		}
		//---------------------------------------------------------------

		private bool UploadFTP(CopyParam param)
		{
			Uri uri = new Uri(param.DestinationPath);
			string sConnection = uri.GetLeftPart(UriPartial.Authority);

			uri = new Uri(sConnection);

			try
			{
				m_FtpClient = PridaRex.Classes.Utilities.ObmenoFtpClient.Connect(uri);
			}
			catch (Exception ex)
			{
				Status = FileCopyStatus.Error;
				LastCopyException = ex;
				return false;
			}
			
			// Try to login user in server
			if (m_FtpClient.CheckLogin().IsError)
			{
				Status = FileCopyStatus.Error;
				LastCopyException = m_FtpClient.LastException;
				return false;
			}

			// FTP directory length must be minimum 8 chars
			// wrong, -> "ftp://x/"
			// true,  -> "ftp://x//"
			string dir = Path.GetDirectoryName(param.DestinationPath).Replace("\\", "/");
			if (dir.StartsWith("ftp:/", StringComparison.OrdinalIgnoreCase))
				dir = "ftp://" + dir.Substring(5);

			PridaRex.Classes.Utilities.FtpResult<System.Collections.Generic.IList<PridaRex.Classes.Utilities.FtpEntry>>
				res = m_FtpClient.ListDirectoryDetails(dir);

			// if the specified path not exist create it
			if (res.IsError)
			{
				PridaRex.Classes.Utilities.FtpResult<bool> result = m_FtpClient.MakeAllDirectories(dir);
				if (result.IsError)
				{
					Status = FileCopyStatus.Error;
					m_ErrorMessage = result.StatusDescription;

					LastCopyException = m_FtpClient.LastException;
					return false;
				}
			}

			m_progress.TotalSize = 100;
			m_progress.TransferredSize = 0;

			// Progress arrives through `client_Progressed`, which must be attached before the
			// upload starts.
			m_FtpClient.Progressed += client_Progressed;

			Status = FileCopyStatus.InProgress;
			PridaRex.Classes.Utilities.FtpResult<bool> resultUpload = m_FtpClient
				.UploadFile(param.SourcePath, param.DestinationPath);

			// Success depends only on the boolean value the upload returns. `FinalPathAfterCopy`
			// is set only in this branch.
			if (resultUpload.Value)
			{
                param.FinalPathAfterCopy = param.DestinationPath;
                Status = FileCopyStatus.Succeeded;
			}
			else
			{
				Status = FileCopyStatus.Error;
				m_ErrorMessage = resultUpload.StatusDescription;

				LastCopyException = m_FtpClient.LastException;

				ServiceLocator.GetService<IApplicationInformer>()
					.WriteLog("FTP Upload Error: " + resultUpload.StatusDescription);
			}
			
			return resultUpload.Value;
		}
		//---------------------------------------------------------------

		private bool copySmoothStreamingFile(CopyParam param)
		{
			try
			{
				// Same pattern in each format helper below: create the handler, relay its
				// progress, delegate the copy, and on success record its final path in
				// `m_Destination`. Any exception is logged and the helper returns false.
				m_SeperateFile = new SmoothStreamingFile();
				m_SeperateFile.OnProgress += new FileCopyClassEventHander(m_SeperateFile_OnProgress);

				bool res = m_SeperateFile.Copy(param);
				if (res)
				{
					m_Destination = param.FinalPathAfterCopy;
				}

				return res;
			}
			catch (Exception ex)
			{
				if (ServiceLocator.GetService<IApplicationInformer>() != null)
					ServiceLocator.GetService<IApplicationInformer>().WriteLog("Smooth Streaming Copy: " + ex.ToString());
				return false;
			}
		}

		private bool copySequence(CopyParam param)
		{
			try
			{
				m_SeperateFile = new ImageSequenceFile();
				m_SeperateFile.OnProgress += new FileCopyClassEventHander(m_SeperateFile_OnProgress);

				bool res = m_SeperateFile.Copy(param);
				if (res)
				{
					m_Destination = param.FinalPathAfterCopy;
				}

				return res;
			}
			catch (Exception ex)
			{
				if (ServiceLocator.GetService<IApplicationInformer>() != null)
					ServiceLocator.GetService<IApplicationInformer>().WriteLog("Sequence Copy: " + ex.ToString());
				return false;
			}
		}

		/// <summary>
		/// Passes the handler's percentage straight through and raises `OnProgress` on every call,
		/// with no check for duplicates.
		/// </summary>
		private void m_SeperateFile_OnProgress(object sender, CasProgress progress)
		{
			m_lastProgress		= (int) progress.TransferredSize;

			m_progress.TotalSize = 100;
			m_progress.TransferredSize = progress.TransferredSize;

			if (OnProgress != null)
			{
				OnProgress(this, m_progress);
			}
		}

		private bool copyDNxHDFile(CopyParam param)
		{
			try
			{
				m_SeperateFile = new DNxHDFile();
				m_SeperateFile.OnProgress += new FileCopyClassEventHander(m_SeperateFile_OnProgress);
								
				bool res = m_SeperateFile.Copy(param);
				if (res)
				{
					m_Destination = param.FinalPathAfterCopy;
				}
				
				return res;			
			}
			catch (Exception ex)
			{
				if (ServiceLocator.GetService<IApplicationInformer>() != null)
					ServiceLocator.GetService<IApplicationInformer>().WriteLog("DNxHD Copy: " + ex.ToString());            	
				return false;			
			}
		}
		private bool copyHLSFile(CopyParam param)
		{
			try
			{
				m_SeperateFile = new HLSFile();
				m_SeperateFile.OnProgress += new FileCopyClassEventHander(m_SeperateFile_OnProgress);
								
				bool res = m_SeperateFile.Copy(param);
				if (res)
				{
					m_Destination = param.FinalPathAfterCopy;
				}							
				return res;
			}
			catch (Exception ex)
			{
				if (ServiceLocator.GetService<IApplicationInformer>() != null)
					ServiceLocator.GetService<IApplicationInformer>().WriteLog("HLS Copy: " + ex.ToString());            	
				return false;
			}			
		}

		private bool copySMILFile(CopyParam param)
		{
			try
			{
				m_SeperateFile = new SMILFile();
				m_SeperateFile.OnProgress += new FileCopyClassEventHander(m_SeperateFile_OnProgress);
								
				bool res = m_SeperateFile.Copy(param);
				if (res)
				{
					m_Destination = param.FinalPathAfterCopy;
				}							
				return res;
			}
			catch (Exception ex)
			{
				if (ServiceLocator.GetService<IApplicationInformer>() != null)
					ServiceLocator.GetService<IApplicationInformer>().WriteLog("SMIL Copy: " + ex.ToString());            	
				return false;
			}
		}

		private bool copyREDFile(CopyParam param)
		{
			try
			{
				m_SeperateFile = new REDFile();
				m_SeperateFile.OnProgress += new FileCopyClassEventHander(m_SeperateFile_OnProgress);
												
				bool res = m_SeperateFile.Copy(param);
				if (res)
				{
					m_Destination  = param.FinalPathAfterCopy;
				}
				
				return res;			
			}
			catch (Exception ex)
			{
				if (ServiceLocator.GetService<IApplicationInformer>() != null)
					ServiceLocator.GetService<IApplicationInformer>().WriteLog("RED Copy: " + ex.ToString());            	
				return false;			
			}
		}

		private bool copyCanonVideoFile(CopyParam param)
		{
			try
			{
				m_SeperateFile = new CanonFileHelper();
				m_SeperateFile.OnProgress += new FileCopyClassEventHander(m_SeperateFile_OnProgress);
												
				bool res = m_SeperateFile.Copy(param);
				if (res)
				{
					m_Destination = param.FinalPathAfterCopy;
				}
				
				return res;			
			}
			catch (Exception ex)
			{
				if (ServiceLocator.GetService<IApplicationInformer>() != null)
					ServiceLocator.GetService<IApplicationInformer>().WriteLog("Canon File Copy: " + ex.ToString());            	
				return false;			
			}
		}
        //---------------------------------------------------------------

		private bool copyP2(CopyParam param)
		{
			
			try
			{				
				// Must be set before the copy starts, because `_p2Copy_OnProgress` divides by it.
				m_progress.TotalSize = 100;
				// The P2 helpers do not update `m_Destination`.
				m_SeperateFile = new P2File();
				m_SeperateFile.OnProgress += new FileCopyClassEventHander(_p2Copy_OnProgress);

				return m_SeperateFile.Copy(param);
			}
			catch (Exception ex)
			{
				if (ServiceLocator.GetService<IApplicationInformer>() != null)
					ServiceLocator.GetService<IApplicationInformer>().WriteLog("P2 Copy Procedure: " + ex.ToString());
				return false;
			}
		}

		private bool copyP2UHD(CopyParam param)
		{
			try
			{
				m_progress.TotalSize = 100;
				m_SeperateFile = new P2UHDFile();
				m_SeperateFile.OnProgress += new FileCopyClassEventHander(_p2Copy_OnProgress);

				return m_SeperateFile.Copy(param);
			}
			catch (Exception ex)
			{
				if (ServiceLocator.GetService<IApplicationInformer>() != null)
					ServiceLocator.GetService<IApplicationInformer>().WriteLog("P2 UHD Copy Procedure: " + ex.ToString());
				return false;
			}
		}
		private void _p2Copy_OnProgress(object sender, CasProgress progress)
		{
			// With `TotalSize` at 100, this equals the incoming value; for example, 40 gives
			// 100*40/100 = 40.
			m_lastProgress = (int)(100 * progress.TransferredSize / m_progress.TotalSize);
			m_progress.TransferredSize = progress.TransferredSize;
			
			if (OnProgress != null)
			{
				OnProgress(this, m_progress);
			}
		}
		//---------------------------------------------------------------

		private void _muxer_OnProgress(int _Progress)
		{
			m_progress.TransferredSize = _Progress;
			if (OnProgress != null)
				OnProgress(this, m_progress);
		}
		//---------------------------------------------------------------

		private void client_Progressed(object sender, PridaRex.Classes.Utilities.FtpProgressEventArgs e)
		{
			// The transferred size is updated even when the duplicate check below returns early.
			// The event is raised with the FTP client as sender, not this object.
			m_progress.TransferredSize = e.Percentage;

			if (m_lastProgress == e.Percentage) return;

			m_lastProgress = e.Percentage;
			
			if (OnProgress != null)
				OnProgress(sender, m_progress);
		}
		//---------------------------------------------------------------

		private void deleteDestination(string path)
		{
			try
			{
				System.IO.File.Delete(path);
			}
			catch
			{
				// delete module may cause exception on the main thread
				// it caused the application to crash
			}
		}
		//---------------------------------------------------------------

		public bool CopyWithThread(CopyParam param)
		{
			m_CopyParam = param;

			m_Source		= param.SourcePath;
			m_Destination	= param.DestinationPath;

			// Returns true as soon as the thread starts. The real result comes later through
			// `OnResult`, raised on the copy thread.
			System.Threading.Thread copyThrd = new System.Threading.Thread(new System.Threading.ThreadStart(copyWithThread));
			copyThrd.Name = "FileCopyThread";
			copyThrd.Start();
			return true;
		}
		//---------------------------------------------------------------

		void copyWithThread()
		{
			bool result = false;
			try
			{
				// An exception escaping `Copy` is swallowed, so subscribers then get false.
				result = Copy(m_CopyParam);
			}
			catch
			{
			}

			if (OnResult != null)
				OnResult(this, result);
		}
		//---------------------------------------------------------------

		public void Stop()
		{		
		}
		//---------------------------------------------------------------

		public void Cancel()
		{
			// The loops see the flag only at their next poll. Calling `Cancel` before `Copy` has
			// no effect, because `Copy` clears the flag when it starts.
			Status = FileCopyStatus.Canceled;

			m_bCancel = true;

			if (m_FtpClient != null)
				m_FtpClient.Cancel();

			if(m_SeperateFile != null)
				m_SeperateFile.Cancel();
		}
		//---------------------------------------------------------------

		public static string GetNewNameForFile(string destination, string fileNameWithoutExtension, string extension)
		{
			
			// Tries the plain name first, then name#1, name#2 and so on. For example, if
			// "clip.mxf" exists and "clip#1.mxf" does not, it returns the path of "clip#1.mxf".
			// The search stops at #999.
			int index = 0;

			string destinationPathWithName = Path.Combine(destination, fileNameWithoutExtension + extension);

			while (index < 999)
			{
				index ++;

				if (!File.Exists(destinationPathWithName))
				{
					break;
				}

				destinationPathWithName = Path.Combine(
					destination, fileNameWithoutExtension + "#" + index.ToString() + extension);
			}

			return destinationPathWithName; 
		}

		public void Dispose()
		{
			// Clears the event subscribers and drops the references so that this object no longer
			// holds its callers or its buffer.
			OnProgress = null;
			OnResult = null;
			m_bytes = null;
			m_FtpClient = null;
			m_CopyParam = null;
            LastCopyException = null;
		}
	}
}
