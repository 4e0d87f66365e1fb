using System;
using System.Collections;
using Elnenor.Library;
using Elnenor.MAM;
using Elnenor.MAM.Media;
using Elnenor.MAM.Media.Edit;
using Elnenor.MAM.Services;
using Enums = Elnenor.Library.Enums;

namespace Elnenor.Utility
{
	/// <summary>
	/// Queues trim jobs and runs at most one at a time on a background thread; all shared state
	/// below is guarded by m_SyncObj.
	/// </summary>
	public static class MtsTrimManager
	{
		#region Member Variables

		private static object m_SyncObj;
		private static ArrayList m_TrimParamsList;

		/// <summary>
		/// True from the moment a job's thread is set up until finalizeTrim or killTrimmer clears
		/// it; Trim only starts a new job when this is false.
		/// </summary>
		private static bool m_Busy = false;

		private static IFileTrimmer				m_Trimmer;
		private static MtsProgressArg			m_ProgressArgs;
		/// <summary>
		/// Guards finalizeTrim so the end-of-trim work (asset creation, TrimEnded, starting the
		/// next job) runs once per job.
		/// </summary>
		private static bool m_TrimFinalized;

		public static event EventHandler TrimEnded;

		#endregion Member Variables

		#region Constructor

		static MtsTrimManager()
		{
			m_SyncObj = new object();
			m_TrimParamsList = new ArrayList( 4 );
		}

		#endregion Constructor

		#region Methods - Public

		/// <summary>
		/// Creates the progress entry in Waiting state, queues the job, and starts it straight away
		/// when no trim is running.
		/// </summary>
		public static void Trim(CasTrimParamater param)
		{
			lock( m_SyncObj )
			{
				// create the progress message arg for trimmer
				CasAViewTrimJob job = new CasAViewTrimJob();

				MtsProgressArg progArg = new MtsProgressArg( 0, 100);
				progArg.ServerName = CasServersStatics.FULL_COMPUTER_NAME;
				progArg.Status = Enums.InfoMessage.Waiting;
				progArg.Task = Enums.InfoMessage.Trim;
				progArg.ObjectName = System.IO.Path.GetFileNameWithoutExtension( param.DestinationPath );
				// Cancelling a queued job removes it from the list; cancelling the running job
				// cancels the trimmer.
				progArg.Cancelled += new ProgressArgHandler( m_ProgressArgs_Cancelled );

				// dispaly on the Windows Servers form
				ServiceLocator.GetService<IApplicationInformer>().CatchProgressEvent( null, progArg );
				job.ProgressArg = progArg;
				progArg.Start();

				job.TrimParam = param;

				// add it to trimmer list
				m_TrimParamsList.Add( job );
				// if there is not a trim job running, start this one
				if( !m_Busy )
					startNextTrim();

			}
		}

		#endregion Methods - Public

		#region Methods - Private
		
		private static IFileTrimmer createTrimmer( int formatId )
		{
			// The formatId argument is not passed on; the trimmer is always created with -1.
			IFileTrimmer trim = ServiceLocator.GetService<IFileFormatManager>().CreateTrimmer( -1 );

			trim.ProgressChanged += new TrimEventHander( Trimmer_OnProgress );
			trim.Finished += new TrimEventHander( Trimmer_OnStop );

			return trim;
		}

		/// <summary>
		/// Unhooks the handlers before cancelling so Cancel cannot re-enter finalizeTrim, then
		/// aborts the trim thread if it still runs. Errors are swallowed, and m_Busy is always
		/// cleared.
		/// </summary>
		private static void killTrimmer( IFileTrimmer trm )
		{
			try
			{
				trm.ProgressChanged -=new TrimEventHander( Trimmer_OnProgress );
				trm.Finished -= new TrimEventHander( Trimmer_OnStop );

				trm.Cancel();
				trm.Dispose();

				if( trm.Tag != null )
				{
					System.Threading.Thread t = trm.Tag as System.Threading.Thread;
					if( t.IsAlive )
					{
						try
						{
							t.Abort();
						}
						catch{}
					}
				}
			}
			catch(Exception)
			{
			}
			finally
			{
				m_Busy = false;
			}
		}

		/// <summary>
		/// start next Trim in the trim list
		/// </summary>
		private static void startNextTrim()
		{
			// Takes the oldest job (FIFO). If it fails to start, the method recurses until one
			// starts or the list is empty.
			lock( m_SyncObj )
			{
				if( m_TrimParamsList.Count <= 0 )
					return;

				CasAViewTrimJob job = m_TrimParamsList[0] as CasAViewTrimJob;
				CasTrimParamater param = job.TrimParam;
				m_TrimParamsList.Remove( job );

				// if the process could not be started, process the next one
				if( ! processParam( job ) )
					startNextTrim();
			}
		}

		/// <summary>
		/// trim the source media
		/// </summary>
		/// <param name="job">PROGRESS and PARAM info in container class</param>
		/// <returns>returns false when an exception occured (could not start the process); otherwise always return true</returns>
		private static bool processParam(CasAViewTrimJob job)
		{
			// returns false when an exception occured (could not start the process)
			bool returnValue = true;

			try
			{
				// Set before the thread starts so a Trim call made meanwhile only queues its job.
				m_Busy = true;
				System.Threading.Thread th = new System.Threading.Thread( new System.Threading.ParameterizedThreadStart( doTrim ) );
				th.Name = "Trim Thread";
				th.Priority = System.Threading.ThreadPriority.Normal;
				th.IsBackground = true;

				// create a new trimmer to be accessible by the cancel handler
				m_Trimmer = createTrimmer( (int)job.TrimParam.SourceAssetFormat );

				// store the thread into the trimmer, so it can be aborted when the trimmer is killed
				m_Trimmer.Tag = th;

				// Reset for each job so the new trim's Finished event is handled.
				m_TrimFinalized = false;

				// start the trim thread
				th.Start( job );
			}
			catch( Exception )
			{
				m_Busy = false;
				returnValue = false;
			}

			return returnValue;
		}

		/// <summary>
		/// the function issues the trime process
		/// </summary>
		/// <param name="param"></param>
		private static void doTrim(object param)
		{
			try
			{
				CasAViewTrimJob job = param as CasAViewTrimJob;
				CasTrimParamater trimParam = job.TrimParam;
				// The running job's progress arg becomes the current one, so the progress and
				// cancel handlers act on this job.
				MtsTrimManager.m_ProgressArgs	= job.ProgressArg;
				m_ProgressArgs.Status	= Enums.InfoMessage.Running;

				FileTrimParam ftp		= new FileTrimParam();
				ftp.IN				= trimParam.In;
				ftp.OUT				= trimParam.Out;
				ftp.SourcePath		= trimParam.SourcePath;
				ftp.TargetPath		= trimParam.DestinationPath;

				ftp.Tag	= trimParam;

                // Blocks this thread until the trim ends; completion is handled through the
                // Finished event, not the return value.
                bool trimRes = m_Trimmer.Trim( ftp );

            }
            catch ( Exception ex )
			{
				if(ServiceLocator.GetService<IApplicationInformer>() != null )
					ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage( null, new MtsExceptionArg( ex ) );

				// the trimmer will not raise Finished, so end this job here
				lock( m_SyncObj )
				{
					try { finalizeTrim( null ); } catch{}
				}
            }
		}

		/// <summary>
		/// when completing, creates asset on the database
		/// </summary>
		/// <param name="arg"></param>
		private static void finalizeTrim( CasTrimEventArg arg )
		{
			// make sure that finalize function is being called once
			if( m_TrimFinalized )
				return;
			m_TrimFinalized = true;
			try
			{
				// Unhooked first so a late cancel for this job cannot reach the next running
				// trimmer.
				m_ProgressArgs.Cancelled -= new ProgressArgHandler( m_ProgressArgs_Cancelled );

				// if the operation is cancelled, kill the thread
				if( m_ProgressArgs.IsCancelled)
				{				
					lock( m_SyncObj )
					{
						try 
						{ 
							killTrimmer( m_Trimmer );
						} 
						catch{}
					}
				}

				CasTrimEndArg trimEndArg = new CasTrimEndArg();

                // Read after a possible kill; the trimmer must still expose CurrentParameters and
                // LastTrimSuccess after Dispose.
                trimEndArg.TrimParam = (CasTrimParamater)m_Trimmer.CurrentParameters;
				
                trimEndArg.Succeeded = m_Trimmer.LastTrimSuccess;

                // create the asset on DB, if the trim is finSussessfully
                if ( trimEndArg.Succeeded && ((CasTrimParamater)m_Trimmer.CurrentParameters).CreateAsset )
				{
                    m_ProgressArgs.Status = Enums.InfoMessage.CreatingAsset;
					if( m_ProgressArgs.Message != null )
						m_ProgressArgs.Message.Message = ((CasTrimParamater)m_Trimmer.CurrentParameters).Message;
					CasObject obj = createAsset( (CasTrimParamater)m_Trimmer.CurrentParameters );

                    trimEndArg.NewObject = obj;

					obj?.DoLibraryOptionsAfterSave();
					
				}

				// A failed trim is shown as Canceled, with the trimmer's error message if the
				// event carries one.
				if( m_Trimmer.LastTrimSuccess )
				{
                    m_ProgressArgs.Status = Enums.InfoMessage.Finished;
					m_ProgressArgs.Current = 100;
				}
				else
				{
					m_ProgressArgs.Status = Enums.InfoMessage.Canceled;

					// send the error message if any
					if( arg != null
                        && arg.TrimParam != null )
                    {
                        if ( m_ProgressArgs.Message == null )
							m_ProgressArgs.Message = new MtsInfoMessageArg();
						m_ProgressArgs.Message.Message = arg.TrimParam.Message;
					}
                }

				if( TrimEnded != null )
					TrimEnded( null, trimEndArg );
			}
			catch(Exception)
			{
			}
			finally
			{
				// On cancel the trimmer was already killed above; otherwise it is killed here so
				// each job gets a fresh trimmer.
				if(!m_ProgressArgs.IsCancelled)
				{
					lock(m_SyncObj)
					{
						try{ killTrimmer( m_Trimmer ); } catch{}
					}
				}

				m_ProgressArgs = null;

				// make the busy flag false, so the next job can start
				m_Busy = false;

				// if another job is pending to be processed, start it
				MtsInvokerHandler yieldHandler = new MtsInvokerHandler( startNextTrim );
				// Invoke runs synchronously, so the next job starts on the thread that raised
				// Finished, still inside its lock.
				yieldHandler.Invoke();
			}
		}

		/// <summary>
		/// create asset on the database
		/// </summary>
		/// <param name="param"></param>
		private static CasObject createAsset( CasTrimParamater param )
		{
			if(String.IsNullOrEmpty(param.ProjectGUID))
				return null;

            Object projObj = CasStatics.OpenProjects[param.ProjectGUID];
            if (projObj == null)
				return null;

			MLProject proj = projObj as MLProject;

			CasObject parent = null;

			if( param.ParentObjID > 0 )
				parent = proj.Database.ObjectGet( param.ParentObjID );
			else
				parent = proj.Database.ObjectGetParent( param.ObjectID );
            if ( parent == null)
				return null;

			parent.LoadSecurity();
			CasAuthenticateParam auth = new CasAuthenticateParam( parent, Enums.CasPermissionType.Edit, true, false, true );

			if( parent.OwnerProject.Authenticate( auth ) < 1 )
				return null;

			string destPath = param.DestinationPath;

			// For .aaf output the object path gets an extra folder named after the file, e.g.
			// C:\out\a.aaf becomes C:\out\a\a.aaf.
			if( System.IO.Path.GetExtension( destPath ).ToLowerInvariant() == ".aaf" )
				destPath = System.IO.Path.Combine( System.IO.Path.GetDirectoryName( destPath ), System.IO.Path.GetFileNameWithoutExtension( destPath ), System.IO.Path.GetFileName( destPath ) );
            CasObject obj = new CasObject( destPath, false, proj, parent );

            obj.Analyze();

            if (obj.ObjectType == Enums.CasObjectType.File)
				obj.ObjectType = Enums.CasObjectType.Asset;

			obj.OwnerProject = proj;
			parent.OwnerProject = proj;
			obj.ParentObject = parent;
			proj.SetDynamicAttributes( obj );

			if( param.Object == null )
			{
				param.Object = proj.Database.ObjectGet( param.ObjectID ) as CasObject;
				param.Object.LoadMetadata();
			}

            
			// Copies custom metadata from the source object, then overrides the name when one was
			// given.
			if( param.Object != null )
			{
                CasObject.TransferRealCustomMetadata( param.Object, obj, true );
            	if( !string.IsNullOrWhiteSpace( param.ObjectName ) )
					obj.ObjectName = param.ObjectName;

			}

			obj.Metadata.AddItem( CFields.Elnenor_CreatedBy, proj.CurrentUser.Username );
			obj.Metadata.AddItem( CFields.Elnenor_ModifiedBy, proj.CurrentUser.Username );		
			obj.Metadata.AddItem( CFields.Elnenor_OSUser, Environment.UserDomainName + @"\" + Environment.UserName  );

			obj.Save();
            
            // send job to the sheduler
            if( obj.OwnerProject != null )
				obj.OwnerProject.FileSignatureWorker.AddJob( new MtsFileSignatureJob( obj.ObjectID, obj.Metadata.GetFullPath(), obj.OwnerProject, obj.ObjectName ) );
			
			if( m_ProgressArgs.Message != null )
				m_ProgressArgs.Message.Message = param.Message;

            return obj;
		}
		

		#endregion Methods - Private

		//------------------- EVENT HANDLER METHODS ---------------------

		#region Event Handler Methods

		private static void Trimmer_OnStop( object sender, object arg )
		{
			lock( m_SyncObj )
			{
				finalizeTrim( (CasTrimEventArg)arg );
			}
		}

		private static void Trimmer_OnProgress(object sender, object _arg)
		{
			CasTrimEventArg arg = (CasTrimEventArg)_arg;

			// Percent done; e.g. 512 of 2048 bytes gives 25. A TotalSize of zero gives a division
			// by zero as doubles, not an exception.
			int i = (int)((((double)arg.progress.TransferredSize) / ((double)arg.progress.TotalSize))*100);
			if(i > 100)
				i=100; // just in case...

			try
			{
				if( m_ProgressArgs != null )
					m_ProgressArgs.Current = i;
			}
			catch{}

		}

		private static void m_ProgressArgs_Cancelled(MtsProgressArg arg)
		{
			lock( m_SyncObj )
			{
				// if this cancel command is issued by an other application (ex: MorpheusView),
				// find the related object and remove it from the list
				if( m_ProgressArgs != null && arg.GUID != m_ProgressArgs.GUID )
				{
					CasAViewTrimJob job = null;
					for( int i = 0; i < m_TrimParamsList.Count; i++)
					{
						job = m_TrimParamsList[i] as CasAViewTrimJob;
						if( job.ProgressArg.GUID == arg.GUID )
						{
							job.ProgressArg.Status = Enums.InfoMessage.Canceled;
							m_TrimParamsList.RemoveAt( i );
							return;
						}
					}
					return;
				}

				if( m_Trimmer != null && m_Busy )
					m_Trimmer.Cancel();
			}
		}
		#endregion EventHandlers
	}
}
