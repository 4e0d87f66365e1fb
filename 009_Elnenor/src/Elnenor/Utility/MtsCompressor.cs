/*
 * Provides raw Deflate compression of byte arrays, and builds or extracts Open Packaging
 * Convention packages with each file stored as a flat part at the package root; both package
 * directions use CopyStream to move bytes between streams.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.IO.Packaging;
using System.Linq;

namespace Elnenor.Utility
{
	public static class MtsCompressor
	{
		public static byte[] Compress( byte[] data )
		{
			MemoryStream output = new MemoryStream();
			DeflateStream dss = new DeflateStream( output, CompressionMode.Compress );

			dss.Write( data, 0, data.Length );
			// Closing flushes the final compressed block into output; reading output before this
			// would give a truncated stream.
			dss.Close();

			return output.ToArray();
		}

		public static byte[] Decompress( byte[] data )
		{
			MemoryStream input = new MemoryStream();
			input.Write( data, 0, data.Length );
			// Rewind so the decompressor reads from the start of the copied data.
			input.Position = 0;

			DeflateStream gzip = new DeflateStream( input, System.IO.Compression.CompressionMode.Decompress );

			MemoryStream output = new MemoryStream();
			byte[] buff = new byte[1024];

			while(true)
			{
				int read = gzip.Read( buff, 0, buff.Length );
				if( read <= 0 )
					break;
				
				output.Write( buff, 0, read );
			}
			gzip.Close();

			return output.ToArray();
		}

		public static void Zip( string destFileName, IEnumerable<string> fileList )
		{
			Zip( destFileName, fileList.Select( s => new FileInfo( s ) ) );
		}

		public static void Zip(string destFileName, IEnumerable<FileInfo> fileList)
		{
			using( Package pack = Package.Open( destFileName, FileMode.Create ) )
			{
				foreach( FileInfo file in fileList )
				{
					if( file.Exists )
					{
						// Only the file name is kept, so two source files with the same name in
						// different folders map to the same part URI.
						PackagePart part = pack.CreatePart( new Uri( "/" + file.Name, UriKind.Relative ), "text/plain", CompressionOption.Normal );
						using( FileStream fs = file.OpenRead() )
						{
							CopyStream( fs, part.GetStream() );
						}
					}
				}
				pack.Flush();
			}
		}

		public static void Unzip( string zipFilePath, string destPath )
		{
			using( Package pack = Package.Open( zipFilePath, FileMode.Open ) )
			{
				PackagePartCollection parts = pack.GetParts();

				foreach( PackagePart part in parts )
				{
					// Path.GetFileName drops any folder structure from the part URI, so every part
					// lands directly in destPath, and an existing file of the same name there is
					// overwritten.
					string target = Path.Combine( destPath, Path.GetFileName( part.Uri.OriginalString ) );

					// copy
					using( FileStream fs = new FileStream( target, FileMode.Create ) )
					{
						CopyStream( part.GetStream(), fs );
					}
				}
			}
		}

		#region Copied from ZipPackage

		private static void CopyStream( Stream source, Stream target )
		{
			const int bufSize = 0x1000;
			byte[] buf = new byte[bufSize];
			int bytesRead = 0;
			// Copies in 4096-byte chunks until Read returns 0; neither stream is closed here.
			while( ( bytesRead = source.Read( buf, 0, bufSize ) ) > 0 )
			{
				target.Write( buf, 0, bytesRead );
			}
		}

		#endregion
		
	}
}
