/*
 * Runs an image transcode job and an image proxy job the way a processing server runs them. The
 * project database holds one asset, and a 40x30 PNG sits in a temporary folder made for each test.
 * The constructor registers an image transcoder factory that knows MtsImageTranscoder. Package
 * builds the Transcode package a job is made from. Run gives the job its project, a temp folder
 * and a progress argument, starts it, and requires it to finish with no error. AssertImage checks
 * the format and size of the file that was written. Dispose releases the project, clears the
 * locator and deletes the folder.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Elnenor.Library;
using Elnenor.Library.Enums;
using Elnenor.MAM.Media.Transcode;
using Elnenor.MAM.Services;
using Elnenor.Media.Transcode;
using Elnenor.Servers.MPS;
using Elnenor.Utility;
using Xunit;

namespace Elnenor.Tests
{
	/// <summary>
	/// Image jobs as a processing server runs them: it registers the image transcoder and makes
	/// the job of a package it was sent, on the project database holding the asset.
	/// </summary>
	public class ProcessingServerJobTests : IDisposable
	{
		/// <summary>
		/// Named with a new GUID; xUnit creates an instance for each test, so each test gets a
		/// folder of its own.
		/// </summary>
		readonly string m_Dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "mps" + Guid.NewGuid().ToString("N"))).FullName;
		readonly PgProject m_Project = new PgProject();
		readonly CasObject m_Asset;
		readonly string m_Source;

		public ProcessingServerJobTests()
		{
			ImageTranscoderFactory factory = new ImageTranscoderFactory();
			factory.RegisterTranscoder(typeof(MtsImageTranscoder));
			// Cleared first so that only this factory is found by the jobs.
			ServiceLocator.ClearAll();
			ServiceLocator.RegisterService<IImageTranscoderFactory>(factory);
			m_Asset = m_Project.Add("Poster", CasObjectType.Asset);
			m_Source = Path.Combine(m_Dir, "poster.png");
			// The 40x30 size is what AssertImage expects of every output, which shows the size
			// survives the transcode.
			using (Bitmap poster = new Bitmap(40, 30))
				poster.Save(m_Source, ImageFormat.Png);
		}

		public void Dispose()
		{
			m_Project.Dispose();
			ServiceLocator.ClearAll();
			Directory.Delete(m_Dir, true);
		}

		MPSPackage Package(CasFormat format)
		{
			MtsTranscodeProfile profile = MtsTranscodeProfile.Create(MtsTranscodeSystemType.ElnenorLibrary, MtsTranscodeProfileCategory.Image);
			// The profile is named after the requested format and converts to it, for example JPG
			// for the archive test.
			profile.SetProfile(new MtsImageTranscodeProfile { Name = format.ToString(), DestinationFormatElnenor = format });
			MPSPackage package = new MPSPackage(MPSMessageType.Transcode);
			package.ParameterCollection.Add("TranscodeProfile", profile.ToXML(true));
			package.ParameterCollection.Add("ObjectID", m_Asset.GUID);
			package.ParameterCollection.Add("AssetCreationMode", AssetCreationMode.DoNothing);
			// The package names the asset by its GUID; DoNothing is the creation mode.
			return package;
		}

		void Run(MPSJob job)
		{
			job.SourceProject = m_Project.Project;
			// Created inside the test folder and given with a trailing separator; the archive test
			// checks afterwards that it is empty.
			job.TempFolderPath = Directory.CreateDirectory(Path.Combine(m_Dir, "temp")).FullName + Path.DirectorySeparatorChar;
			job.ProgressArg = new MtsProgressArg();
			job.Start();
			Assert.Equal(MPSJobStatus.Finished, job.Status);
			Assert.Equal(CasMasError.None, job.Error);
			// A job passes only if its status, error and result all show success.
			Assert.Equal(MPSJobResult.Successful, job.Result);
		}

		static void AssertImage(string path, ImageFormat format)
		{
			using (Stream file = File.OpenRead(path))
			using (Image image = Image.FromStream(file))
			{
				// Compared by the decoded RawFormat GUID, so the content is checked, not the file
				// extension.
				Assert.Equal(format.Guid, image.RawFormat.Guid);
				Assert.Equal(new Size(40, 30), image.Size);
			}
		}

		[Fact]
		public void ImageTranscodeOfAnArchiveServersRetrieve()
		{
			// the archive server sends the archived file and the client's folder
			string folder = Directory.CreateDirectory(Path.Combine(m_Dir, "out")).FullName;
			// A file already sits at the client's target; it must still read "older" after the
			// job.
			File.WriteAllText(Path.Combine(folder, "poster.jpg"), "older");
			MPSPackage package = Package(CasFormat.JPG);
			package.ArchiverID = Guid.NewGuid().ToString();
			package.ArchiveJob = new CasArchiveJob { Task = CasArchiveCommand.Retrieve, ConnectionParam = new CasNetConnParam() };
			package.ParameterCollection.Add("SourceFilePath", m_Source);
			package.ParameterCollection.Add("TargetFilePathUnc", Path.Combine(folder, "poster.jpg"));

			ImageTranscodeJob job = new ImageTranscodeJob(package);
			Run(job);
			Assert.Equal("older", File.ReadAllText(Path.Combine(folder, "poster.jpg")));
			// The job writes somewhere other than the client's target path, and the file there
			// must be a JPEG.
			Assert.NotEqual(Path.Combine(folder, "poster.jpg"), job.TargetFilePath);
			AssertImage(job.TargetFilePath, ImageFormat.Jpeg);
			// The job leaves nothing behind in its temp folder.
			Assert.Empty(Directory.GetFiles(Path.Combine(m_Dir, "temp")));
		}

		[Fact]
		public void ImageProxyJobRecordsTheProxyInTheAsset()
		{
			// the project's supported files
			Assert.True(m_Project.Project.ExtensionManager.AddExtension(new CasExtension { Extension = ".png", Type = CasObjectType.Image, Format = CasFormat.PNG }));
			MPSPackage package = Package(CasFormat.PNG);
			package.ParameterCollection.Add("SourceFilePathLocal", m_Source);
			string proxy = Path.Combine(Directory.CreateDirectory(Path.Combine(m_Dir, "proxies")).FullName, "poster-proxy.png");
			package.ParameterCollection.Add("TargetFilePath", proxy);
			package.ParameterCollection.Add("DiskSerialNumber", 7001L);

			ImageProxyJob job = new ImageProxyJob(package);
			Run(job);
			AssertImage(job.TargetFilePath, ImageFormat.Png);
			// Read back from the database, so the checks see what the job stored and not the
			// object held in memory.
			CasObject read = m_Project.Reload(m_Asset.ObjectID);
			Assert.Equal(job.TargetFilePath, read.Metadata.GetString((int)FieldID.ArchiveProxyPath));
			// The DiskSerialNumber 7001 from the package is stored as the asset's proxy serial
			// number.
			Assert.Equal(7001, read.Metadata.GetLong((int)FieldID.ArchiveProxySerialNumber));
		}
	}
}
