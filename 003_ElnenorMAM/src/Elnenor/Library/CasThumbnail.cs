using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text;
using System.Windows.Forms;

using Elnenor.Library.Enums;

namespace Elnenor.Library
{
    /// <summary>
    /// Holds a preview as an encoded buffer, a decoded image, or both, and rebuilds either one from
    /// the other when it is missing. Dispose disposes the image held here.
    /// </summary>
    [Serializable]
    public sealed class CasThumbnail : IDisposable
    {
        // Font used to stamp numbers on
        private static Font m_NumberFont = null;

        // If we already have the high-quality image representation, otherwise regenerate it
        private byte[] m_Buffer;

        // This image is generated from an existing Buffer (if exists)
        private Image m_ThumbImage;

        // Used to regenerate Buffer if image is missing
        private int m_quality = 50;

        // Can be Manual or Video
        private CasStoryboardType m_Type;

        // Unique read-only GUID for identifying the thumbnail
        [NonSerialized]
        private string m_GUID;

        // Has the resources been disposed and freed
        private bool m_IsDisposed = false;

        // Used to encode the image to JPEG for better compression. Creating the codec is expensive,
        // for this reason it is only done once and saved for later use
        private static ImageCodecInfo JpegCodec = null;

        /// <summary>
        /// Not serialized, so this comes back as 0 after binary deserialization. The GUID likewise
        /// comes back null, because constructors do not run then.
        /// </summary>
        [NonSerialized]
        private int m_ObjectID;

        private bool m_FromStoryboard;

        public CasThumbnail()
        {
            m_GUID = Guid.NewGuid().ToString();
        }

        public CasThumbnail(byte[] bytes) : this()
        {
            m_Buffer = bytes;
        }

        public CasThumbnail(byte[] bytes, int quality) : this()
        {
            m_Buffer = bytes;
            m_quality = quality;
        }

        public CasThumbnail(byte[] bytes, CasTimeCode timecode)
            : this(bytes)
        {
            TimeCode = timecode;
        }

        /// <summary>
        /// With cloneImg false, the caller's image is held directly and will be disposed by
        /// Dispose.
        /// </summary>
        public CasThumbnail(Image img, bool cloneImg) : this()
        {
            if (cloneImg)
                m_ThumbImage = (Image)img.Clone();
            else
                m_ThumbImage = img;
        }

        public CasThumbnail(Image img) : this()
        {
            m_ThumbImage = (Image)img.Clone();
        }

        public CasThumbnail(Image img, int quality) : this()
        {
            m_ThumbImage = (Image)img.Clone();
            m_quality = quality;
        }

        /// <summary>
        /// The image is not cloned, so the thumbnail takes ownership of it.
        /// </summary>
        public CasThumbnail(Image img, CasTimeCode timecode) 
            : this()
        {
            TimeCode = timecode;
            m_ThumbImage = img;
        }

        /// <summary>
        /// A missing or unreadable file leaves an empty thumbnail, and errors are swallowed.
        /// Image.FromFile keeps the file locked until that image is disposed, which the resize
        /// below does.
        /// </summary>
        public CasThumbnail(string FilePath, int width, int height) : this()
        {
            if (System.IO.File.Exists(FilePath))
            {
                try
                {
                    m_ThumbImage = Image.FromFile(FilePath);
                    
                    string ext = Path.GetExtension(FilePath);
                    ImageFormat imageFormat = GetFormatFromExt(ext);

                    // TimeCode and Type are set only when a size was given.
                    if (width != 0 && height != 0)
                    {
                        setImageSize(width, height, imageFormat);

                        this.TimeCode = new CasTimeCode("00:00:00.00");
                        this.Type = CasStoryboardType.Manual;
                    }
                }
                catch (System.Exception)
                {
                }
            }
        }

        /// <summary>
        /// With a zero width or height nothing is decoded and the buffer is not kept, so the
        /// thumbnail stays empty.
        /// </summary>
        public CasThumbnail(byte[] buffer, int width, int height, int quality, ImageFormat format) : this()
        {
            try
            {
                if (width != 0 && height != 0)
                {
                    using (MemoryStream thumbStream = new MemoryStream(buffer))
                    {
                        // Be Kind Rewind!
                        thumbStream.Position = 0;

                        // Make image from the input buffer stream. NOTE: This has a EXTREMELY bad performance 
                        // when working with HUGE streams (rare)!
                        using (Image streamImage = Image.FromStream(thumbStream))
                            m_ThumbImage = new Bitmap(streamImage);

                        if (m_ThumbImage != null)
                        {
                            m_Buffer = buffer;
                            setImageSize(width, height, format);
                        }
                    }
                }
            }
            catch (System.Exception)
            { }
        }

        /// <summary>
        /// Keeps the larger requested side and derives the other from the source ratio; on a tie
        /// the width is kept. For example, a 640x480 source asked for 160x160 becomes 160x120, and
        /// asked for 100x200 becomes 266x200.
        /// </summary>
        private void setImageSize(int width, int height, ImageFormat format)
        {
            if (m_ThumbImage.Width == width && m_ThumbImage.Height == height)
                return;

            // Scale image by its longest axis, keeping fractional ratio
            double fractionalRatio = (double)m_ThumbImage.Width / (double)m_ThumbImage.Height;
            if (width > height)
                height = (int)(width * (1.0 / fractionalRatio));
            else if (width < height)
                width = (int)(height * fractionalRatio);
            else
                height = (int)(width * (1.0 / fractionalRatio));

            // Resize image by drawing it onto a smaller canvas
            Bitmap newImg = new Bitmap(width, height);
            using (Graphics graphics = Graphics.FromImage(newImg))
            {
                graphics.DrawImage(m_ThumbImage, 0, 0, width, height);
            }

            // The old image is disposed only after drawing, because DrawImage reads from it.
            m_ThumbImage.Dispose();
            m_ThumbImage = newImg;

            // Refresh buffer for later use
            SetBuffer(format);            
        }

        /// <summary>
        /// Reading Buffer encodes the image as JPEG when no buffer exists yet. Returns null when
        /// there is neither a buffer nor an image. The copy gets a new GUID, and FromDB,
        /// FromStoryboard and ObjectID are not carried over.
        /// </summary>
        public static CasThumbnail Clone(CasThumbnail thumb)
        {
            CasThumbnail newThumb = null;
            if (thumb.Buffer != null)
            {
                byte[] newThumbBuff = new byte[thumb.Buffer.Length];
                Array.Copy(thumb.Buffer, newThumbBuff, newThumbBuff.Length);
                CasTimeCode timeCode = null;
                if (thumb.TimeCode != null)
                {
                    if (thumb.TimeCode.FrameRate != 0)
                        timeCode = new CasTimeCode(thumb.TimeCode.TotalSeconds, thumb.TimeCode.FrameRate);
                    else
                        timeCode = new CasTimeCode(thumb.TimeCode.ToString());
                }

                newThumb = new CasThumbnail(newThumbBuff, timeCode);
                newThumb.Type = thumb.Type;
            }

            return newThumb;
        }

        /// <summary>
        /// Same as the static Clone, applied to this instance.
        /// </summary>
        public CasThumbnail Clone()
        {
            CasThumbnail newThumb = null;
            if (Buffer != null)
            {
                byte[] newThumbBuff = new byte[Buffer.Length];
                Array.Copy(Buffer, newThumbBuff, newThumbBuff.Length);
                CasTimeCode timeCode = null;
                if (TimeCode != null)
                {
                    if (TimeCode.FrameRate != 0)
                        timeCode = new CasTimeCode(TimeCode.TotalSeconds, TimeCode.FrameRate);
                    else
                        timeCode = new CasTimeCode(TimeCode.ToString());
                }

                newThumb = new CasThumbnail(newThumbBuff, timeCode);
                newThumb.Type = Type;
            }

            return newThumb;
        }

        /// <summary>
        /// The caller owns the returned bitmap. With null or empty images it comes back unpainted.
        /// </summary>
        public static Image CombineImages(int number, System.Drawing.Image[] images, Size thumbSize)
        {
            Bitmap bmpOut = new Bitmap(thumbSize.Width, thumbSize.Height, PixelFormat.Format24bppRgb);

            if (images != null && images.Length != 0)
            {
				// Draw images onto canvas, arrange in 2x2 format
				int thumbW = thumbSize.Width / 2;
				int thumbH = thumbSize.Height / 2;
				Graphics graphicsObj = Graphics.FromImage(bmpOut);
				for (int i = 0; i < images.Length; i++)
				{
					// Image i fills a quarter of the canvas chosen by index: 0 top-left, 1
					// top-right, 2 bottom-left, 3 bottom-right.
					int col = i % 2;
					int row = i / 2;
					graphicsObj.DrawImage(images[i], new Rectangle(col * thumbW, row * thumbH, thumbW, thumbH));
				}

				// Draw number cue card
				if (m_NumberFont == null)
					m_NumberFont = new System.Drawing.Font("Tahoma", 12, System.Drawing.FontStyle.Bold);

				// Dividers and the number are drawn after the images so they stay on top. The
				// number sits over the top-left image.
				graphicsObj.DrawLine(System.Drawing.Pens.WhiteSmoke, 0, thumbH, thumbSize.Width, thumbH);
				graphicsObj.DrawLine(System.Drawing.Pens.WhiteSmoke, thumbW, 0, thumbW, thumbSize.Height);

				graphicsObj.DrawString(number.ToString(), m_NumberFont, Brushes.White, new RectangleF(0, 0, thumbW, thumbH));

				// Draw last border
				graphicsObj.DrawRectangle(Pens.WhiteSmoke, new Rectangle(0, 0, thumbSize.Width, thumbSize.Height));

				graphicsObj.Dispose();
            }

            return bmpOut;
        }

        /// <summary>
        /// Matching is case-sensitive, so ".JPG", ".PNG", ".tif" and any unknown extension all
        /// yield JPEG.
        /// </summary>
        public static ImageFormat GetFormatFromExt(string ext)
        {
            switch (ext)
            {
                case ".jpeg":
                    return System.Drawing.Imaging.ImageFormat.Jpeg;
                case ".jpe":
                    return System.Drawing.Imaging.ImageFormat.Jpeg;
                case ".jpg":
                    return System.Drawing.Imaging.ImageFormat.Jpeg;
                case ".gif":
                    return System.Drawing.Imaging.ImageFormat.Gif;
                case ".bmp":
                    return System.Drawing.Imaging.ImageFormat.Bmp;
                case ".tiff":
                    return System.Drawing.Imaging.ImageFormat.Tiff;
                case ".ico":
                    return System.Drawing.Imaging.ImageFormat.Icon;
                case ".png":
                    return System.Drawing.Imaging.ImageFormat.Png;
                default:
                    return System.Drawing.Imaging.ImageFormat.Jpeg;
            }
        }

        /// <summary>
        /// Gets the encoder info for a certain mime type.
        /// </summary>
        /// <param name="mimeType">One of the image/png, image/gif, image/jpeg, image/bmp, image/tiff, image/x-icon</param>
        public static ImageCodecInfo GetEncoderInfo(string mimeType)
        {
            // Returns null when no installed encoder has that MIME type.
            int j;
            ImageCodecInfo[] encoders;
            encoders = ImageCodecInfo.GetImageEncoders();
            for (j = 0; j < encoders.Length; ++j)
            {
                if (encoders[j].MimeType == mimeType)
                    return encoders[j];
            }

            return null;
        }

        /// <summary>
        /// Serializes the current image to a JPEG stream and saves the buffer for later use
        /// </summary>
        public void SetBuffer()
        {
			if (m_ThumbImage != null)
            {
                // GetBuffer below returns the stream's whole internal array, which can be longer
                // than the encoded bytes.
                MemoryStream memStream = new MemoryStream();

                // Clone the image to release any handles
                Bitmap clone = new Bitmap(m_ThumbImage);

                EncoderParameters encoderParams = new EncoderParameters(1);

                // The cap is written back, so a higher quality is also lost for later encodes.
                m_quality = Math.Min(m_quality, 90);

                // Set the jpg encoding quality. 100 = best, 0 = worst                
                EncoderParameter encoderParam = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, m_quality);

                // Add the parameter to the list
                encoderParams.Param[0] = encoderParam;

                // Obtain the codec
                if (JpegCodec == null)
                {
                    // Cached statically and shared by all instances.
                    JpegCodec = GetEncoderInfo("image/jpeg");
                }

                // Save the reserialized bitmap with new encoding
                clone.Save(memStream, JpegCodec, encoderParams);

                // Recreate the handles
                m_Buffer = memStream.GetBuffer();

                // Release handles
                clone.Dispose();

                memStream.Dispose();
            }
        }

        /// <summary>
        /// Uses the format's default encoder settings; the quality field is not applied here.
        /// </summary>
        public void SetBuffer(ImageFormat format)
        {
            if (m_ThumbImage != null)
            {
                MemoryStream memStream = new MemoryStream();
                
                // Clone the image to release any handles
                Bitmap clone = new Bitmap(m_ThumbImage);

                // Save the reserialized bitmap with new encoding
                clone.Save(memStream, format);

                // Recreate the handles
                m_Buffer = memStream.GetBuffer();

                // Release handles
                clone.Dispose();

                memStream.Dispose();
            }
        }

        /// <summary>
        /// If decoding fails, the image stays null and the error is swallowed.
        /// </summary>
        private void setImage()
        {
            if (m_Buffer != null)
            {
                MemoryStream memStream = new MemoryStream(m_Buffer);
                try
                {
                    using (Image streamImage = Image.FromStream(memStream))
                        m_ThumbImage = new Bitmap(streamImage);
                }
                catch
                {
                }
                memStream.Dispose();
            }
        }
        
        public bool FromDB { get; set; }
        
        public string GUID
        {
            get { return m_GUID; }
            set
            {
                m_GUID = value;
            }
        }

        public CasStoryboardType Type
        {
            get
            {
                return m_Type;
            }
            set
            {
                m_Type = value;
            }
        }

        /// <summary>
        /// Decoded lazily from the buffer. Returns null when there is no buffer or decoding fails.
        /// </summary>
        public Image ThumbImage
        {
            get
            {
                // Create if not yet created
                if (m_ThumbImage == null)
                    setImage();

                return m_ThumbImage;
            }
            // The previous image is not disposed here. Clearing the buffer makes the next Buffer
            // read re-encode this image as JPEG.
            set
            {
                // Reset the image - this new format shales a different buffer
                m_Buffer = null;

                // Refresh the image
                m_ThumbImage = value;
            }
        }

		public bool FromStoryboard
		{
			get { return m_FromStoryboard; }
			set { m_FromStoryboard = value; }
		}

		/// <summary>
		/// When empty, the getter encodes the current image as JPEG, with quality capped at 90.
		/// </summary>
		public byte[] Buffer
        {
            get
            {
                // Create if not yet created
                if (m_Buffer == null)
                    SetBuffer();

                return m_Buffer;
            }
            // The image is dropped only when one buffer replaces another. Setting the first
            // buffer, or setting null, keeps any existing image.
            set
            {
                // Check if changed
                if (m_Buffer != null && value != null)
                    // Reset the image - this new buffer shales a different image
                    m_ThumbImage = null;

                m_Buffer = value;
            }
        }

        public CasTimeCode TimeCode { get; set; }

        public bool IsDisposed
        {
            get { return m_IsDisposed; }
        }

        public int ObjectID
        {
            get { return m_ObjectID; }
            set { m_ObjectID = value; }
        }

        /// <summary>
        /// Release resources
        /// </summary>
        public void Dispose()
        {
            // Can be called more than once. Afterwards both representations are null, so
            // ThumbImage and Buffer return null.
            if (m_ThumbImage != null)
            {
	            m_ThumbImage.Dispose();
            }

            m_Buffer = null;
            m_ThumbImage = null;
            m_IsDisposed = true;
        }
    }
}
