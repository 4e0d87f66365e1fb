/*
 * Exports a bin from the asset database into a local or FTP folder tree, optionally descending
 * into generic sub-bins. Export reloads the bin, counts its assets for progress, then exportBin
 * creates one folder per bin. For each asset the user can read, it writes the media file, the
 * proxy, a rendered storyboard JPEG and a metadata XML, as the Can* flags allow. Target names come
 * from buildGroupedFileNames and the CustomNameFormatter, and every write goes through the lazily
 * created Storage handler. Progress, log lines, errors and completion are reported through events,
 * and Cancel stops the loop between assets.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;

using Elnenor.Utility;
using Elnenor.Library.Enums;
using Elnenor.Library.Playlist;
using PridaRex.Classes.Utilities;
using Elnenor.MAM.Enums;


namespace Elnenor.Library
{
	/// <summary>
	/// Adds no behavior of its own; the constructor only forwards its arguments to MtsBaseExporter.
	/// </summary>
	public class MtsBinExporter : MtsBaseExporter
	{
		public MtsBinExporter(CasObject bintoExport, string targetFolder, bool exportSubBins) : base(bintoExport, targetFolder, exportSubBins)
		{

		}
	}


	public class MtsBaseExporter
	{

		/// <summary>
		/// The bin to export; Export replaces it with a freshly loaded copy fetched by its
		/// ObjectID.
		/// </summary>
		private CasObject m_Bin;
		protected string m_TargetFolder;
		private readonly bool m_ExportSubBins;
		/// <summary>
		/// Asset total computed by childAssetCount before exporting starts; it is the denominator
		/// for PercentCompleted.
		/// </summary>
		private int m_TotalAssets;
		private bool m_Canceled;

		/// <summary>
		/// Running count of assets visited across all recursive exportBin calls, including assets
		/// skipped for lack of read access.
		/// </summary>
		private int m_CurrentAssetIndex;

		public event EventHandler Finished;
		public event EventHandler PercentChanged;
		public delegate void AssetFileHandler(MtsBinExporter sender, CasObject currentObject, string targetFilePath);
		public event AssetFileHandler CopyFileStarted;
		public event Action<string> LogMessage;

		public event System.IO.ErrorEventHandler ErrorOccured;

		/// <summary>
		/// Reports an exception to ErrorOccured subscribers; with no subscriber attached, the
		/// exception is dropped.
		/// </summary>
		private void onError(Exception ex)
		{
			if (ErrorOccured != null)
				ErrorOccured(this, new System.IO.ErrorEventArgs(ex));
		}

	
		private IMtsExportStorageHandler m_Storage = null;
		/// <summary>
		/// Created on first use from m_TargetFolder and then reused, so Cancel closes the same
		/// handler the export is writing through.
		/// </summary>
		protected IMtsExportStorageHandler Storage
		{
			get
			{
				if (m_Storage == null)
				{
					m_Storage = GetStorageHandlerFor(m_TargetFolder);
				}

				return m_Storage;
			}
		}


		private MtsCustomNameFormatter m_CustomNameFormatter = new MtsCustomNameFormatter();
		public MtsCustomNameFormatter CustomNameFormatter
		{
			get { return m_CustomNameFormatter; }
			set { m_CustomNameFormatter = value; }
		}

		public MtsBaseExporter()
		{
		}

		public MtsBaseExporter(CasObject bintoExport, string targetFolder, bool exportSubBins)
		{
			if (targetFolder == null)
			{
				throw new ArgumentNullException("targetFolder");
			}

			m_Bin = bintoExport;
			m_TargetFolder = targetFolder;
			m_ExportSubBins = exportSubBins;



		}



		/// <summary>
		/// Folders starting with the FTP scheme name get an FTP handler; any other string gets the
		/// file-system handler, which takes no folder argument.
		/// </summary>
		public IMtsExportStorageHandler GetStorageHandlerFor(string folder)
		{
			if (folder.StartsWith(Uri.UriSchemeFtp))
			{
				return new ObmenoFtpStorageHandler(folder);
			}
		
			
			return new ObmenoFileStorageHandler();
		}

	

		/// <summary>
		/// Sets the flag that exportBin checks before each asset, and closes the storage handler if
		/// one was created.
		/// </summary>
		public void Cancel()
		{
			m_Canceled = true;
			if (m_Storage != null)
				m_Storage.Close();
		}

		public bool Canceled
		{
			get { return m_Canceled; }
		}

		public int PercentCompleted { get; private set; }

		public bool CanExportFile { get; set; }
		public bool CanExportStoryBoard { get; set; }
		public bool CanExportProxy { get; set; }
		public bool CanExportMetadata { get; set; }

		public bool OverwriteIfAnyExists { get; set; }

		public MtsOperationResult ExportResult { get; private set; }

		public string CreatedFolder {get;private set;}

		public ExportStoryBoardParams ExportStoryBoardParams { get; set; }

		#region Methods

		/// <summary>
		/// Resets all per-run state first, so the same exporter instance can be run again.
		/// </summary>
		public virtual void Export()
		{
			m_TotalAssets = 0;
			m_Canceled = false;
			PercentCompleted = 0;
			m_CurrentAssetIndex = 0;
			CreatedFolder = null;

			// An empty naming format is filled with the database default before any target names
			// are built.
			if(m_Bin != null && string.IsNullOrEmpty(CustomNameFormatter.NamingFormat))
				m_CustomNameFormatter.NamingFormat = MtsCustomNameFormatter.GetDefaultNamingFormat(m_Bin.OwnerProject.Database);

			this.ExportResult = MtsOperationResult.NotSet;

			// Any exception from loading, counting or exporting is reported through ErrorOccured
			// and sets the result to Failed; with no bin set, the reload below throws and ends up
			// here.
			try
			{
				m_Bin = m_Bin.OwnerProject.Database.ObjectGet(m_Bin.ObjectID);
				m_Bin.LoadMetadata();
				m_Bin.LoadSecurity();

				//get which assets will be exported 
				this.childAssetCount(m_Bin, ref m_TotalAssets, m_ExportSubBins);

				//now export bin and sub objects into target folder
				CreatedFolder = this.exportBin(m_Bin, m_TargetFolder);

				// A cancel that arrived during exportBin yields Cancelled instead of Succeded.
				ExportResult = this.Canceled ? MtsOperationResult.Cancelled : MtsOperationResult.Succeded;
			}
			catch (Exception ex)
			{
				onError(ex);
				this.ExportResult = MtsOperationResult.Failed;

			}

			
			// Finished fires after success or failure, but not after a cancel.
			if (this.Finished != null && !this.Canceled)
				this.Finished(this, EventArgs.Empty);
		}

		/// <summary>
		/// Creates a folder named after the bin under curFolder and returns its path, or
		/// string.Empty if the folder cannot be made. Generic sub-bins are exported recursively
		/// before this bin's own assets.
		/// </summary>
		private string exportBin(CasObject bin, string curFolder)
		{
			string curFolderNextPath = Storage.Combine(curFolder,bin.ObjectName);

			try
			{
				Storage.MakeFolder(curFolderNextPath);
			}
			catch (Exception ex)
			{
				onError(ex);
				return string.Empty;
			}


			// Reloads all children unfiltered, because childAssetCount left the collection holding
			// bins only.
			bin.OwnerProject.Database.ObjectGetChildObjects(bin);
			if (bin.ChildObjects.Count == 0)
			{
				return curFolderNextPath;
			}

			var assets = new List<CasObject>();

			for (int i = 0; i < bin.ChildObjects.Count; i++)
			{
				CasObject child = bin.ChildObjects[i];
				child.LoadMetadata();
				// Only GenericBin sub-bins are descended into; the folder path returned by the
				// sub-export is not used here.
				if (m_ExportSubBins && child.ObjectType == CasObjectType.Bin && child.ObjectSubType == CasObjectType.GenericBin)
				{
					exportBin(child, curFolderNextPath);
				}
				if (child.ObjectType == CasObjectType.Asset)
					assets.Add(child);
			}

			// Names are computed up front for all assets, so assets sharing one source file
			// collapse into a single target. When a file is shared, media names get " (ids)" and
			// proxy names get "_Proxy(ids)".
			var mediaFiles = buildGroupedFileNames(curFolderNextPath, assets, getSourceFilePath, string.Empty, "{0} ({1})");
			var proxyFiles = buildGroupedFileNames(curFolderNextPath, assets, getProxyFileName, "_Proxy", "{0}({1})");


			for (int i = 0; i < assets.Count; i++)
			{
				// Cancel is honoured only here, between assets; the folder path reached so far is
				// returned.
				if (this.Canceled)
					return curFolderNextPath;

				CasObject curObj = assets[i];
				// Counted before the permission check, so skipped assets still advance the
				// progress.
				m_CurrentAssetIndex++;
				calculatePercentage();

				CasAuthenticateParam cAuthenticateParam = new CasAuthenticateParam(curObj, CasPermissionType.ReadAccess, true, false, true);
				// Assets failing the read-access check are skipped silently, with no log line or
				// error.
				if (curObj.OwnerProject.Authenticate(cAuthenticateParam) >= 1)
				{
					OnLogMessage(string.Format(CasLang.GetStatement("MtsBinExporter", "ExportingAsset"), curObj.ObjectName));

					try
					{
						string mediaFileName;
						// Looked up before the CanExportFile test so the proxy below can reuse the
						// media file's folder; it stays null for assets with no media entry.
						mediaFiles.TryGetValue(curObj, out mediaFileName);

						if (CanExportFile && mediaFiles.ContainsKey(curObj))
						{
							// Passed by ref because exportFile may shorten or sanitize the name
							// and Storage.Copy may change it; the final value decides the folder
							// below.
							var exportedMediaFile = this.exportFile(curObj, ref mediaFileName,null);

							//set current folder if some problem occured at any file export.
							if (exportedMediaFile && !string.IsNullOrEmpty(mediaFileName))
							{
								// Storyboard and metadata files for this asset and the following
								// ones go to the folder the media file actually landed in.
								curFolderNextPath = Path.GetDirectoryName(mediaFileName);
								curFolderNextPath = Storage.Fix(curFolderNextPath);
							}
						}
							

						if (CanExportProxy && proxyFiles.ContainsKey(curObj))
						{
							string proxyFileName = proxyFiles[curObj];
							//same folder path of the above media file.
							if (!string.IsNullOrEmpty(mediaFileName))
							{
								// Keeps the proxy next to the media file; Storage.Fix converts the
								// backslash-joined path into the handler's form.
								proxyFileName = Path.GetDirectoryName(mediaFileName) + "\\" + Path.GetFileName(proxyFileName);
								proxyFileName = Storage.Fix(proxyFileName);  //for FTP 

							}
							exportProxy(curObj,  proxyFileName, null);

						}
							


						if (this.CanExportStoryBoard)
							exportStoryBoard(curObj, curFolderNextPath);

						if (this.CanExportMetadata)
							exportMetadata(curObj, curFolderNextPath);
					}
					catch (Exception ex)
					{
						// An error in one asset is reported, and the loop moves on to the next
						// asset.
						onError(ex);
					}


				}
			}
			return curFolderNextPath;

		}


		/// <summary>
		/// Groups assets by the source path the getter returns, dropping empty paths. A path used
		/// by one asset is named with its custom name plus the suffix. A shared path keeps the
		/// source file's base name and appends the IDs of all sharing assets. Only the first asset
		/// of the group gets an entry, so the others get no target for that file. Example: assets 7
		/// and 9 on clip.mxf, with an empty suffix and format "{0} ({1})", give "clip (7,9).mxf"
		/// keyed to asset 7.
		/// </summary>
		protected Dictionary<CasObject, string> buildGroupedFileNames(string curFolder, IEnumerable<CasObject> objects, Func<CasObject, string> sourceFileNameGetter, string suffix,string multipleGroupSuffix)
		{
			var fileNames = new Dictionary<CasObject, string>();
			var fileGroups = 
					from obj in objects
					let f = new { Asset = obj, FileName = sourceFileNameGetter(obj)}
					where f.FileName != string.Empty
					group f by f.FileName into g
					select g;
			
			foreach (var fileGroup in fileGroups)
			{
				string curSuffix = suffix;
				string fileNameSuffix = Path.GetFileNameWithoutExtension(fileGroup.Key);

				if (fileGroup.Count() > 1)
				{
					//we have objects that use the same file, so we append IDs 
					string ids = string.Join(",", fileGroup.Select(n=> n.Asset.ObjectID.ToString()).ToArray());
					curSuffix = string.Format(multipleGroupSuffix, curSuffix,ids);
				}
				else
                {
						fileNameSuffix = CustomNameFormatter.GetCustomName(fileGroup.First().Asset);
				}

				var fileExtension = Path.GetExtension(fileGroup.Key);

				
				var targetFilePath = Storage.Combine(curFolder,$"{fileNameSuffix}{curSuffix}{fileExtension}");
				// Add cannot collide on the key, because each asset belongs to exactly one group.
				fileNames.Add(fileGroup.First().Asset, targetFilePath);

			}

			return fileNames;
		}

		/// <summary>
		/// Returns string.Empty when file export is off or the metadata yields no path;
		/// buildGroupedFileNames drops such assets.
		/// </summary>
		protected string getSourceFilePath(CasObject obj)
		{
			if (!this.CanExportFile)
				return string.Empty;

		

			string curFilePath = null;

			if (!obj.Metadata.GetOneOfPath(ref curFilePath))
			{
				return string.Empty;
			}

			return curFilePath;

		}

		/// <summary>
		/// Empty when proxy export is off or boolean metadata field 1072 is false; otherwise the
		/// string in field 1092 is used as the proxy's source path.
		/// </summary>
		protected string getProxyFileName(CasObject obj)
		{
			if (!this.CanExportProxy)
				return string.Empty;

			if (!obj.Metadata.GetBool(1072))
				return string.Empty;

			return obj.Metadata.GetString(1092);
		}

		#region Metadata

		/// <summary>
		/// Writes the asset's metadata to an XML file in the temp folder, then copies it into the
		/// target folder. The name is the custom name, then the local file's extension, then
		/// ".xml". All exceptions are swallowed, and an existing target is left alone unless
		/// OverwriteIfAnyExists is set.
		/// </summary>
		protected void exportMetadata(CasObject _curObj, string _folderPath)
		{
			string fileName = $"{CustomNameFormatter.GetCustomName(_curObj)}{Path.GetExtension(_curObj.Metadata.GetFullLocalPath())}.xml";
			string targetPath = Storage.Combine(_folderPath, fileName);

			try
			{
				CasObjectCollection _colTemp = new CasObjectCollection();
				_colTemp.Add(_curObj);

				string tempFilePath = System.IO.Path.Combine(System.IO.Path.GetTempPath(),fileName);
				_colTemp.ExportMetadata(tempFilePath,false);

				if (Storage.Exists(targetPath))
				{
					if (OverwriteIfAnyExists)
					{
						Storage.Delete(targetPath);
					}
					else
					{
						return;
					}
				}

			    Storage.Copy(tempFilePath,ref targetPath);
				System.IO.File.Delete(tempFilePath);
			}
			catch (Exception)
			{
			}
		}

		#endregion

		#region FileCopy

		/// <summary>
		/// Returns false when there is no target name or source path, or when any step throws. It
		/// returns true without copying when the target exists and overwrite is off. A null
		/// trimParam means a plain copy; otherwise Storage.Trim writes a trimmed file.
		/// </summary>
		protected bool exportFile(CasObject curObj,ref string targetFileName, CasTrimParamater trimParam)
		{
			if (string.IsNullOrEmpty(targetFileName))
				return false;

			string sourceFilePath = getSourceFilePath(curObj);
			if (string.IsNullOrEmpty(sourceFilePath))
				return false;

		
			try
			{
				if (this.Storage.Exists(targetFileName))
				{
					if (this.OverwriteIfAnyExists == true)
					{
						Storage.Delete(targetFileName);
					}
					else
					{
						return true;
					}
				}
				
				char[] invalidChars = { '"', '*', '/', '<', '>', '?', '|' }; //':' removed due film extensions not works //'\\' removed
				int filePathTotalLenght = 245;
				// Names over 249 characters are cut to their first 245 plus the extension; for
				// example, a 260-character name ending in .mxf becomes 245 + 4 = 249 characters.
				int lenghtDiff = targetFileName.Length - 249;
				if (lenghtDiff > 0)
				{
					targetFileName = targetFileName.Substring(0,filePathTotalLenght)+Path.GetExtension(targetFileName);
				}
				if(!targetFileName.StartsWith("ftp://")) 	// for FTP chracters are not shown so on range checking below it arised error
				for (int i = 0; i < invalidChars.Length; i++)
				{
					// Skips only a character equal to the platform separator; where that separator
					// is '\\', '/' is replaced like the rest.
					if (invalidChars[i] == Path.DirectorySeparatorChar) // the folder separator of this system stays
						continue;
					targetFileName = targetFileName.Replace(invalidChars[i], '_');
				}
				
			

				bool fileExported = false;
				
				if (trimParam==null)
				{
					// Copy takes the name by ref and may report a different final path back to the
					// caller.
					fileExported = Storage.Copy(sourceFilePath,ref targetFileName);
				}
				else
				{
					fileExported = Storage.Trim(sourceFilePath, targetFileName, trimParam);
				}

				return fileExported;
			}
			catch (Exception)
			{
				return false;
			}
		}


		/// <summary>
		/// Follows exportFile but without shortening or sanitizing the name. It returns true when
		/// proxy export is disabled, or when the target exists and overwrite is off. It returns
		/// false when the asset has no proxy path or a step throws.
		/// </summary>
		protected bool exportProxy(CasObject _curObj,  string targetPath, CasTrimParamater trimParam)
		{
			if (!this.CanExportProxy)
				return true;

			string sourceFilePath = getProxyFileName(_curObj);
			if (string.IsNullOrEmpty(sourceFilePath))
				return false;

			try
			{
				bool fileExported = false;
				
				if(this.Storage.Exists(targetPath))
				{
					if(OverwriteIfAnyExists)
					{
						Storage.Delete(targetPath);
					}
					else
					{
						return true;
					}
				}
				
				if(trimParam == null)
				{
					fileExported = Storage.Copy(sourceFilePath,ref targetPath);
				}
				else
				{
					
					fileExported = Storage.Trim(sourceFilePath, targetPath, trimParam);
				}
				return fileExported;
			}
			catch(Exception)
			{
				return false;
			}
		}



		#endregion

		#region Storyboard

		/// <summary>
		/// Renders the storyboard to a JPEG in the temp folder and copies it into the target
		/// folder; default layout parameters are created on first use and kept on the exporter. A
		/// missing rendered file, an existing target without overwrite, or any exception ends the
		/// method quietly.
		/// </summary>
		protected void exportStoryBoard(CasObject _curObj, string _folderPath)
		{
			if (this.ExportStoryBoardParams == null)
				this.ExportStoryBoardParams = new ExportStoryBoardParams();

			try
			{
				string targetFileName = $"{CustomNameFormatter.GetCustomName(_curObj)}_Storyboard.jpg";
				string targetFilePath = Storage.Combine(_folderPath, targetFileName);

				if (_curObj.Storyboard == null)
				{
					_curObj.LoadStoryboard();
				}

				string tempFilePath = Path.Combine(Path.GetTempPath(), targetFileName);

				MtsBaseExporter.ExportStoryBoard(_curObj.Storyboard, tempFilePath, this.ExportStoryBoardParams);

				// The static renderer writes nothing for a missing or empty storyboard, so this is
				// the nothing-to-export exit.
				if (!File.Exists(tempFilePath))
					return;
				

				if (Storage.Exists(targetFilePath))
				{
					if (OverwriteIfAnyExists)
					{
						Storage.Delete(targetFilePath);
					}
					else
					{
						return;
					}
				}

				Storage.Copy(tempFilePath, ref targetFilePath);

				if (File.Exists(tempFilePath))
				{
					File.Delete(tempFilePath);
				}
			}
			catch (Exception)
			{
			}

		}

		/// <summary>
		/// Lays the thumbnails out in a grid of ColumnCount columns, draws each tile at Width by
		/// Height with its time code in gold, and saves the grid as one image.
		/// </summary>
		public static void ExportStoryBoard(CasStoryboard storyboard, string fileName, ExportStoryBoardParams exportParams)
		{
			if (storyboard == null)
				return;

			if (storyboard.Count == 0)
				return;

			int count = storyboard.Count;
			
			// Height is recomputed from the first thumbnail and written back into exportParams, so
			// the change persists for later calls. For example, a 320x240 thumbnail with Width 200
			// gives a ratio of 0.75 and a Height of 150.
			if (exportParams.KeepAspectRatio)
			{
				double _ratio = (double)storyboard[0].ThumbImage.Height / (double)storyboard[0].ThumbImage.Width;
				exportParams.Height = (int)(exportParams.Width * _ratio);
			}

			// Rows are rounded up: 12 thumbnails in 5 columns give (12+5)/5 = 3 rows, or 450
			// pixels at height 150, while 10 thumbnails give exactly 2 rows.
			int maxH = count % exportParams.ColumnCount == 0 ? (count / exportParams.ColumnCount) * exportParams.Height : ((count + exportParams.ColumnCount) / exportParams.ColumnCount) * exportParams.Height;
			// Fewer thumbnails than columns narrow the canvas: 3 thumbnails give 600 pixels at
			// width 200, while 5 or more give the full 1000.
			int maxW = count > exportParams.ColumnCount ? exportParams.ColumnCount * exportParams.Width : (count * exportParams.Width);

			using (Bitmap canvas = new Bitmap(maxW, maxH, PixelFormat.Format24bppRgb))
			{

				using (Graphics g = Graphics.FromImage(canvas))
				{
					Font _timeCodeFont = new Font("Tahoma", 9.75F, FontStyle.Bold);
					for (int i = 0; i < count; i++)
					{
						int _curColumn = i % exportParams.ColumnCount;
						int _curRow = i / exportParams.ColumnCount;


						CasThumbnail tnImage = storyboard[i];
						g.DrawImage(tnImage.ThumbImage, new Rectangle(_curColumn * exportParams.Width, _curRow * exportParams.Height, exportParams.Width, exportParams.Height));
						g.DrawString(tnImage.TimeCode.ToString(), _timeCodeFont, Brushes.Gold, new Rectangle(_curColumn * exportParams.Width, _curRow * exportParams.Height, exportParams.Width, exportParams.Height));
					}

				}

				string targetFilePath = fileName;
				// A .jpg extension is added only when the name has none.
				if (string.IsNullOrEmpty(Path.GetExtension(targetFilePath)))
					targetFilePath = targetFilePath + ".jpg";

				CasThumbnailHelper.SaveToFile(canvas, targetFilePath, exportParams.OverwriteExisting);
			}
		}
		#endregion

		/// <summary>
		/// Adds the container's non-bin children: the total child count minus the children loaded
		/// with the Bin filter, so 10 children including 3 bins add 7. When recursing, it first
		/// removes bins whose subtype is neither GenericBin nor GenericContainer from the loaded
		/// collection, then descends into the rest.
		/// </summary>
		private void childAssetCount(CasObject _containerObj, ref int _assetCount, bool _applyToSubBins)
		{
			_assetCount = _assetCount + _containerObj.OwnerProject.Database.ObjectGetChildCount(_containerObj.ObjectID);

			_containerObj.OwnerProject.Database.ObjectGetChildObjects(_containerObj, CasObjectType.Bin);
			_assetCount = _assetCount - _containerObj.ChildObjects.Count;

			if (_applyToSubBins)
			{
				for (int i = 0; i < _containerObj.ChildObjects.Count; i++)
				{
					CasObject childObj = _containerObj.ChildObjects[i];
					if (childObj.ObjectSubType != CasObjectType.GenericBin && childObj.ObjectSubType != CasObjectType.GenericContainer)
					{
						_containerObj.ChildObjects.Remove(childObj);
						i--;
					}
				}

				foreach (CasObject _newcurObj in _containerObj.ChildObjects)
				{
					childAssetCount(_newcurObj, ref _assetCount, _applyToSubBins);
				}
			}
		}

		/// <summary>
		/// Integer percentage of assets visited; 3 of 7 gives 300 / 7 = 42. PercentChanged fires
		/// only when the value changes, and nothing happens while the total is zero.
		/// </summary>
		private void calculatePercentage()
		{
			if (this.m_TotalAssets == 0)
				return;

			int PercCompl = m_CurrentAssetIndex * 100 / m_TotalAssets;
			if (PercCompl != this.PercentCompleted)
			{
				this.PercentCompleted = PercCompl;
				if (this.PercentChanged != null)
				{
					this.PercentChanged(this, EventArgs.Empty);
				}
			}
		}



		private void OnLogMessage(string msg)
		{
			if (LogMessage != null)
			{
				LogMessage(msg);
			}
		}

		#endregion

	}

	/// <summary>
	/// Storyboard layout defaults: 5 columns of 200 by 150 pixel tiles, no aspect fitting and no
	/// overwrite.
	/// </summary>
	public class ExportStoryBoardParams
	{
		public ExportStoryBoardParams()
		{
			this.ColumnCount = 5;
			this.Width = 200;
			this.Height = 150;
		}

		public int Width { get; set; }
		public int Height { get; set; }
		public int ColumnCount { get; set; }
		public bool KeepAspectRatio { get; set; }
		public bool OverwriteExisting { get; set; }
	}
}
