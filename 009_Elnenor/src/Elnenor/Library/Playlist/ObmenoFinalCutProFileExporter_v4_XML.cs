/*
 * Exports a playlist as an xmeml sequence document. WritePlaylistFile builds one sequence whose
 * media element holds a video and an audio track element. writeVideoTracks and writeAudioTracks
 * fill these, depending on the flags in TracksToWrite. It then prepends an XML declaration and
 * doctype and writes the text in the chosen encoding. Both track writers walk the playlist items,
 * keep a running frame position (start/end) on the timeline, and share usedIds so that clip ids
 * generated in one export don't repeat. Frame-rate and path errors thrown by the helpers are
 * reported by the catch in WritePlaylistFile.
 */
using System;
using Elnenor.Library;
using System.IO;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Elnenor.Library.Enums;
using System.Xml.Linq;

namespace Elnenor.Library.Playlist {
	class ObmenoFinalCutProFileExporter_v4_XML : PlaylistFileExporter {

		public override string DefaultExtension {
			get {
				return ".xml";
			}
		}

		/// <summary>
		/// Ids handed out during the current export; cleared at the start of each
		/// WritePlaylistFile, so a name may repeat across exports but gets a suffix within one.
		/// </summary>
		private readonly List<string> usedIds = new List<string>();

		public override void Pause() {
		}

		public override void Stop() {
		}

		public override void Cancel() {
		}

		protected override bool WritePlaylistFile() {
			usedIds.Clear();

			try {

				// Used both as the sequence duration and as its out point, in frames.
				var totalDuration = Playlist.GetTotalDuration();

				var xdoc = new XDocument();

				var vTrack = new XElement("track");
				var aTrack = new XElement("track");

				var mediaElement = new XElement("media");
				// The video pass can also put bare reference clips into aTrack when audio isn't
				// exported on its own, so both containers are checked after it.
				if ((TracksToWrite & RealizeTrackOption.VideoTrack) == RealizeTrackOption.VideoTrack) {
					writeVideoTracks(vTrack, aTrack);
					if (vTrack.Elements().Count() > 0) {
						mediaElement.Add(new XElement("video", vTrack));
					}
					if (aTrack.Elements().Count() > 0) {
						mediaElement.Add(new XElement("audio", aTrack));
					}
				}
				// The audio pass appends its clips to the same aTrack element that the video pass
				// used.
				if ((TracksToWrite & RealizeTrackOption.AudioTrack) == RealizeTrackOption.AudioTrack) {
					writeAudioTracks(vTrack, aTrack);
					if (aTrack.Elements().Count() > 0) {
						mediaElement.Add(new XElement("audio", aTrack));
					}
				}


				xdoc.Add(new XElement("xmeml",
									new object[] {
										new XAttribute("version","1"),
										new XElement("sequence",
											new object[]{
												new XAttribute("id",Playlist.ObjectName),
												new XElement("name",Playlist.ObjectName),
												new XElement("duration",totalDuration.TotalFrames),
												new XElement("rate",
													new object[] {
														new XElement("timebase",Playlist.FrameRate)
													}),
												new XElement("in",0),
												new XElement("out",totalDuration.TotalFrames),
												mediaElement
											})
									}));

				System.Text.StringBuilder finalOutput = new System.Text.StringBuilder();

				// setting encoding
				System.Text.Encoding encoding = ExportSettings.UseDefaultEncoding ? System.Text.Encoding.Default : ExportSettings.FileEncoding;

				// XDocument.ToString() emits no declaration, so it is written by hand here
				// together with the doctype, naming the encoding by its WebName (for example
				// utf-8).
				finalOutput.AppendLine(@"<?xml version=""1.0"" encoding=""" + encoding.WebName + @"""?>");
				finalOutput.AppendLine(@"<!DOCTYPE xmeml>");
				finalOutput.AppendLine(xdoc.ToString());

				// The encoding named in the declaration matches the chosen file encoding.
				System.IO.File.WriteAllText(TargetFilePath, finalOutput.ToString(), encoding);

				return true;

			} catch (Exception ex) {
				// Any exception, including the frame-rate and path errors thrown by the helpers,
				// is passed to the application informer and turned into a false result.
				MAM.Services.ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new ObmenoExceptionArg(ex));
				return false;
			}


		}

		/// <summary>
		/// Lays the audio track's clips end to end in frames. Event items write nothing but push
		/// the position forward by their OutTC. Example: an event of 50 frames, then a clip with
		/// asset duration 250, In 25 and Out 125 frames. Start becomes 50, end becomes 50 +
		/// min(250, 100) = 150, and the next item starts at 150. The videoTrack parameter is not
		/// used here.
		/// </summary>
		private void writeAudioTracks(XElement videoTrack, XElement audioTrack) {
			long start = 0;
			long end = 0;
			MtsPlaylistTrack track = this.Playlist.AudioTrack;

			for (int i = 0; i < track.ItemCount; i++) {
				MtsPlaylistItem item = track.Items[i];
				if (item.ItemType == PlaylistItemType.Event) {
					start += item.OutTC.TotalFrames;
					end = start;
				} else {
					double frameRate = GetFrameRate(item);
					// Audio clips advance by the shorter of asset length and trimmed In/Out range.
					long duration = new CasTimeCode(GetDuration(item), frameRate).TotalFrames;
					end += Math.Min(duration, new CasTimeCode(item.Out, frameRate).TotalFrames - new CasTimeCode(item.In, frameRate).TotalFrames);

					string itemName = item.GetItemName();
					string uniqueId = generateUniqueClipID(itemName);
					// Registering the id before the next call is what makes generateUniqueClipID
					// pick a new suffix when the same name comes up again.
					usedIds.Add(uniqueId);

					XElement clip = new XElement("clipitem",
											new object[] {
												new XAttribute("id",uniqueId),
												new XElement("name",itemName),
												new XElement("duration",duration),
												new XElement("rate",new object[]{
													new XElement("timebase",frameRate)
												}),
												new XElement("in",new CasTimeCode(item.In,frameRate).TotalFrames),
												new XElement("out",new CasTimeCode(item.Out,frameRate).TotalFrames),
												new XElement("start",start),
												new XElement("end",end),
												new XElement("file",
													new object[]{
													new XAttribute("id",string.Format("{0} File",uniqueId)),
													new XElement("name",itemName),
													new XElement("pathurl",GetPlaylistItemPath(item))
													})
											});

					start = end;
					audioTrack.Add(clip);
				}
			}
		}

		/// <summary>
		/// Times clips the same way as writeAudioTracks, but also adds two link elements per clip,
		/// for video and audio track 1. Both links carry the same clip index, which starts at 1 and
		/// rises by one per clip. Events only advance the position.
		/// </summary>
		private void writeVideoTracks(XElement videoTrack, XElement audioTrack) {

			bool hasAudioTracks = (TracksToWrite & RealizeTrackOption.AudioTrack) == RealizeTrackOption.AudioTrack;
			int clipIndex = 1;

			long start = 0;
			long end = 0;

			for (int i = 0; i < this.Playlist.VideoTrack.ItemCount; i++) {
				MtsPlaylistItem item = this.Playlist.VideoTrack.Items[i];
				if (item.ItemType == PlaylistItemType.Event) {
					start += item.OutTC.TotalFrames;
					end = start;
				} else {
					double frameRate = GetFrameRate(item);
					string itemName = item.GetItemName();
					string uniqueId = generateUniqueClipID(itemName);
					usedIds.Add(uniqueId);

					int itemInPoint = new CasTimeCode(item.In, frameRate).TotalFrames;
					int itemOutPoint = new CasTimeCode(item.Out, frameRate).TotalFrames;
					long duration = new CasTimeCode(GetDuration(item), frameRate).TotalFrames;
					end += Math.Min(duration, itemOutPoint - itemInPoint);

					XElement clip = new XElement("clipitem",
											new object[] {
												new XAttribute("id",uniqueId),
												new XElement("name",itemName),
												new XElement("duration",duration),
												new XElement("rate",new object[]{
													new XElement("timebase",frameRate)
												}),
												new XElement("in",itemInPoint),
												new XElement("out",itemOutPoint),
												new XElement("start",start),
												new XElement("end",end),
												new XElement("link",new object[] {
													new XElement("mediatype","video"),
													new XElement("trackindex",1),
													new XElement("clipindex",clipIndex)
												}),
												new XElement("link",new object[] {
													new XElement("mediatype","audio"),
													new XElement("trackindex",1),
													new XElement("clipindex",clipIndex++)
												}),
												new XElement("file",
													new object[]{
													new XAttribute("id",string.Format("{0} File",uniqueId)),
													new XElement("name",itemName),
													new XElement("pathurl",GetPlaylistItemPath(item))
													})
											});

					start = end;
					videoTrack.Add(clip);

					// When audio isn't exported separately, a minimal clipitem reusing the video
					// clip's id and file id is added to the audio track, giving it one entry per
					// video clip.
					if (!hasAudioTracks) {
						XElement audioClipRef = new XElement("clipitem",
															new object[]{
														new XAttribute("id",uniqueId),
														new XElement("file",
															new XAttribute("id",string.Format("{0} File",uniqueId)))
														});
						audioTrack.Add(audioClipRef);
					}
				}
			}
		}

		/// <summary>
		/// Returns the name unchanged if unused, otherwise tries "name 1", "name 2" and so on until
		/// one is free. Example: with "Intro" and "Intro 1" taken, it returns "Intro 2". It does
		/// not record the result; callers add it to usedIds.
		/// </summary>
		private string generateUniqueClipID(string name) {
			int i = 0;
			string addition = name + " {0}";
			while (usedIds.Contains(name)) {
				name = string.Format(addition, ++i);
			}
			return name;
		}

		/// <summary>
		/// For gaps (no asset) returns the item's Out value; for assets returns metadata field
		/// 1081, or 0 when no metadata is loaded. Unlike GetFrameRate, it never loads metadata.
		/// </summary>
		private static long GetDuration(MtsPlaylistItem item) {
			long l = 0;
			if (item.Asset == null) {
				// for gaps, place stopper
				l = item.Out;
			} else {
				if (item.Asset.Metadata != null) {
					l = item.Asset.Metadata.GetLong(1081);
				}
			}
			return l;
		}

		/// <summary>
		/// Reads the rate from the metadata field matching the asset type, then falls back to the
		/// first stream row. It throws if the rate is still 0, which aborts the whole export.
		/// Metadata is loaded on demand, and the result is rounded to three decimals, e.g.
		/// 29.97002997 becomes 29.97.
		/// </summary>
		private static double GetFrameRate(MtsPlaylistItem item) {
			double d = 0;
			if (item.Asset == null) {
				// for gaps, the rate their own times are counted in (the playlist's)
				d = item.OutTC.FrameRate;
			} else {
				if (item.Asset.Metadata == null) {
					item.Asset.LoadMetadata();
				}
				if (item.Asset.Metadata != null) {
					if (item.Asset.AssetType == CasObjectType.Video) {
						d = item.Asset.Metadata.GetDouble(1137);
					}
					if (item.Asset.AssetType == CasObjectType.Audio) {
						d = item.Asset.Metadata.GetDouble(1122);
					}
				}
			}

			if (d == 0) {
				d = GetFrameRateFromStreams(item.Asset);
			}

			if (d == 0) {
				throw new Exception("FinalCutProPlayListExport: " + item.Name + ": Could not read frame rate information.");
			}

			return Math.Round(d, 3);
		}

		/// <summary>
		/// Takes the DataTable in metadata field 1214 and returns the first row's value in the
		/// column whose field ID is 1137, the same ID the video rate is read from. Returns 0 when
		/// there is no table, no row or no such column, or when any cast or conversion fails.
		/// </summary>
		private static double GetFrameRateFromStreams(CasObject currentObject) {
			DataTable streams = (DataTable)currentObject.Metadata.GetObject(1214);
			if (streams == null) {
				return 0;
			}
			DataRow firstRow = streams.Rows.Cast<DataRow>().FirstOrDefault();
			if (firstRow == null) {
				return 0;
			}
			try {
				for (int i = 0; i < streams.Columns.Count; i++) {
					MtsDataColumn column = (MtsDataColumn)streams.Columns[i];
					CasField field = (CasField)column.Tag;
					if (field.ID == 1137) {
						return Convert.ToDouble(firstRow[column]);
					}
				}
			} catch (Exception) {
			}
			return 0;
		}

		private string GetPlaylistItemPath(MtsPlaylistItem item) {
			if (item.Asset == null) {
				return "";
			}
			if (item.Asset.Metadata == null) {
				item.Asset.LoadMetadata();
			}
			string fullPath = item.Asset.Metadata.GetFullPath();
			if (string.IsNullOrEmpty(fullPath)) {
				throw new Exception("path data could not be read from the playlist item");
			}
			if (!string.IsNullOrEmpty(ExportSettings.CentContLocationUNC) && !string.IsNullOrEmpty(ExportSettings.CentContLocationLocal) &&
				fullPath.IndexOf(ExportSettings.CentContLocationUNC) == 0) {
				fullPath = fullPath.Remove(0, ExportSettings.CentContLocationUNC.Length).TrimStart(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
				fullPath = Path.Combine(ExportSettings.CentContLocationLocal, fullPath);
			}
			var uri = new Uri(fullPath, UriKind.Absolute);
			var stringUri = Uri.EscapeUriString(uri.ToString());
			// EscapeUriString leaves ';' alone as a reserved character, so it is encoded
			// separately.
			stringUri = stringUri.Replace(";", "%3B");
			return stringUri;
		}

	}
}
