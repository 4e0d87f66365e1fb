using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Threading;
using Elnenor.Library.Enums;
using Elnenor.MAM.Media.Transcode;
using MI2Settings;

namespace Elnenor.Media.Transcode
{
	/// <summary>
	/// Transcodes one image into the format of an MtsImageTranscodeProfile with System.Drawing,
	/// drawing the text items of an overlay preset on it.
	/// </summary>
	public class MtsImageTranscoder : IMtsImageTranscoder
	{
		static readonly Dictionary<CasFormat, ImageFormat> s_Formats = new Dictionary<CasFormat, ImageFormat>
		{
			{ CasFormat.JPG, ImageFormat.Jpeg },
			{ CasFormat.PNG, ImageFormat.Png },
			{ CasFormat.BMP, ImageFormat.Bmp },
			{ CasFormat.GIF, ImageFormat.Gif },
			{ CasFormat.TIF, ImageFormat.Tiff }
		};

		MtsTranscodeStatus m_Status = MtsTranscodeStatus.Idle;
		int m_Progress;
		string m_SourceFile;
		string m_OutputFile;
		ImageFormat m_Format;
		MtsOverlaySettings m_Overlay;
		volatile bool m_Cancel;

		public event ImgTranscodeStatusHandler StatusChanged;
		public event ImgTranscodeProgressedHandler ProgresChanged;

		public MtsTranscodeStatus Status { get { return m_Status; } }
		public object Progress { get { return m_Progress; } }
		public string SourceFile { get { return m_SourceFile; } }
		public string OutputFile { get { return m_OutputFile; } }

		public bool CanTranscode(int targetFormat)
		{
			return s_Formats.ContainsKey((CasFormat)targetFormat);
		}

		public bool SetParameters(string sourceFile, string outputFile, object profile, object overlay, Dictionary<string, object> context = null)
		{
			MtsImageTranscodeProfile imageProfile = profile as MtsImageTranscodeProfile;
			if (imageProfile == null || !s_Formats.TryGetValue(imageProfile.DestinationFormatElnenor, out m_Format))
				return false;
			m_SourceFile = sourceFile;
			m_OutputFile = outputFile;
			m_Overlay = overlay as MtsOverlaySettings;
			return true;
		}

		public void StartTranscode(bool asynchronous)
		{
			if (asynchronous)
				new Thread(Transcode) { IsBackground = true, Name = "MtsImageTranscoder" }.Start();
			else
				Transcode();
		}

		public void Cancel()
		{
			m_Cancel = true;
			if (m_Status == MtsTranscodeStatus.Idle)
				SetStatus(MtsTranscodeStatus.Cancelled);
		}

		void Transcode()
		{
			SetStatus(MtsTranscodeStatus.Starting);
			using (Stream source = File.OpenRead(m_SourceFile))
			using (Image image = Image.FromStream(source))
			using (Bitmap bitmap = new Bitmap(image))
			{
				SetStatus(MtsTranscodeStatus.Transcoding);
				SetProgress(50);
				if (m_Overlay != null)
					DrawOverlay(bitmap);
				if (m_Cancel)
				{
					SetStatus(MtsTranscodeStatus.Cancelled);
					return;
				}
				bitmap.Save(m_OutputFile, m_Format);
			}
			SetProgress(100);
			SetStatus(MtsTranscodeStatus.Completed);
		}

		void DrawOverlay(Bitmap bitmap)
		{
			using (Graphics g = Graphics.FromImage(bitmap))
				foreach (OverlayFilterItem item in m_Overlay.OverlayItems)
				{
					TextOverlayItem text = item as TextOverlayItem;
					if (text == null || string.IsNullOrEmpty(text.Content))
						continue;
					float x = text.Percentage ? bitmap.Width * text.Left / 100f : text.Left;
					float y = text.Percentage ? bitmap.Height * text.Top / 100f : text.Top;
					using (Font font = text.TextFont.ToSystemFont())
					using (Brush brush = new SolidBrush(text.ForeColor.ToSystemColor()))
						g.DrawString(text.Content, font, brush, x, y);
				}
		}

		void SetStatus(MtsTranscodeStatus status)
		{
			m_Status = status;
			if (StatusChanged != null)
				StatusChanged(this, status);
		}

		void SetProgress(int percent)
		{
			m_Progress = percent;
			if (ProgresChanged != null)
				ProgresChanged(this, percent);
		}

		public void Dispose()
		{
		}
	}
}
