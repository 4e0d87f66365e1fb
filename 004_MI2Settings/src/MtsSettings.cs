/*
 * Overlay items are built from an abstract base plus serializable helper types for color, font and
 * on-screen region, with one concrete image item shown. The base holds the position and background
 * shared by all items, and subclasses supply Clone and UpdateRegion, which computes the pixel area
 * an item covers for a given frame size. XmlInclude lets XmlSerializer read and write a list of
 * base-type items as their concrete types. Color and Font keep values in their own units and
 * convert to and from System.Drawing types, while Region is computed at runtime and not written to
 * XML.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Drawing;

namespace MI2Settings
{
    [Serializable]
    [XmlInclude(typeof(TextOverlayItem))]
    [XmlInclude(typeof(ImageOverlayItem))]
    public abstract class OverlayFilterItem
    {
        #region Public Subcls

        /// <summary>
        /// Red, Green and Blue hold 0–255 values as in System.Drawing, but Alpha is a percentage
        /// where 0 is transparent and 100 is opaque; the default constructor gives opaque black.
        /// </summary>
        [Serializable]
        public class Color
        {
            // creates default color
            public Color()
                : this(0, 0, 0, 100)
            { }

            public Color(Color _color)
                : this(_color.Red, _color.Green, _color.Blue, _color.Alpha)
            { }

            public Color(UInt32 _red, UInt32 _green, UInt32 _blue)
                : this(_red, _green, _blue, 100)
            { }

            /// <summary>
            /// The 0–255 alpha is scaled to a percentage and truncated: A=128 gives 50.19, stored
            /// as 50.
            /// </summary>
            public Color(System.Drawing.Color _color)
                : this((UInt32)(_color.R), (UInt32)(_color.G), (UInt32)(_color.B), (UInt32)((_color.A / 255.0) * 100))
            { }

            public Color(UInt32 _red, UInt32 _green, UInt32 _blue, UInt32 _alpha)
            {
                this.Red = _red;
                this.Green = _green;
                this.Blue = _blue;
                this.Alpha = _alpha;
            }

            // Convert to standard .Net color

            public System.Drawing.Color ToSystemColor()
            {
                // The reverse scaling truncates again, so 50 becomes 127.5 and then 127, and a
                // round trip from System.Drawing can lose a step. FromArgb throws
                // ArgumentException when a component exceeds 255, which Alpha does above 100.
                return System.Drawing.Color.FromArgb((Int32)(this.Alpha / 100.0 * 255), (Int32)Red, (Int32)Green, (Int32)Blue);
            }

            [XmlAttribute]
            public UInt32 Red;

            [XmlAttribute]
            public UInt32 Green;

            [XmlAttribute]
            public UInt32 Blue;

            [XmlIgnore()]
            public Boolean IsTransparent
            {
                get
                {
                    return (this.Alpha == 0);
                }
                // Setting false makes the color fully opaque (100) and discards any partial alpha.
                set
                {
                    this.Alpha = (UInt32)(value ? 0 : 100);
                }
            }

            [XmlAttribute]
            public UInt32 Alpha;

            // Used for check whether the settings is the same
            public bool IsSame(Color other)
            {
                if (other == null)
                    return false;
                if (this.Red != other.Red)
                    return false;
                if (this.Green != other.Green)
                    return false;
                if (this.Blue != other.Blue)
                    return false;
                if (this.Alpha != other.Alpha)
                    return false;
                return true;
            }
        }

        [Serializable]
        public class Font
        {
            // creates default font
            public Font()
                : this("Arial", 120, 0, false, false, 500)
            { }

            public Font(Font _master)
                : this(_master.FaceName, _master.FontSize, _master.CharSet, _master.Italic, _master.Underline, _master.Weight)
            { }

            /// <summary>
            /// The System.Drawing size is multiplied by ten and truncated, so 10.5 gives 105 and
            /// 10.55 also gives 105. Bold maps to weight 700 and anything else to 500; Size is in
            /// the font's own unit, while ToSystemFont always builds a font in points.
            /// </summary>
            public Font(System.Drawing.Font _font)
                : this(_font.Name, (Int32)(_font.Size * 10.0f), _font.GdiCharSet, _font.Italic, _font.Underline, (_font.Bold ? (UInt32)700 : (UInt32)500))
            {

            }

            public Font(String _faceName, Int32 fntSize, Byte _charSet, Boolean _italic, Boolean _underline, UInt32 _weight)
            {
                this.FaceName = _faceName;
                this.FontSize = fntSize;
                this.CharSet = _charSet;
                this.Italic = _italic;
                this.Underline = _underline;
                this.Weight = _weight;
            }

            public System.Drawing.Font ToSystemFont()
            {
                // A null result means no face name is set, so callers must handle a missing font.
                if (String.IsNullOrEmpty(this.FaceName))
                    return null;

                FontStyle fs = FontStyle.Regular;
                // Only a weight of exactly 700 produces bold; weights such as 600 or 800 give a
                // regular style.
                if (this.Weight == 700)
                    fs |= FontStyle.Bold;
                if (this.Italic)
                    fs |= FontStyle.Italic;
                if (this.Underline)
                    fs |= FontStyle.Underline;

                // FontSize is divided by ten, so the default 120 becomes a 12-point font.
                return new System.Drawing.Font(this.FaceName, ((Single)this.FontSize / 10.0f), fs, GraphicsUnit.Point, this.CharSet);
            }

            [XmlAttribute]
            public String FaceName = "Arial";

            [XmlAttribute]
            public Int32 FontSize = 120; // 10 times (point)

            [XmlAttribute]
            public Byte CharSet; // GDI CharSet

            [XmlAttribute]
            public Boolean Italic; // Italic

            [XmlAttribute]
            public Boolean Underline; // Underline

            [XmlAttribute]
            public UInt32 Weight = 500; // weight, default 500, 700 => bold

            public bool IsSame(Font other)
            {
                if (other == null)
                    return false;
                if (this.FaceName != other.FaceName)
                    return false;
                if (this.FontSize != other.FontSize)
                    return false;
                if (this.CharSet != other.CharSet)
                    return false;
                if (this.Italic != other.Italic)
                    return false;
                if (this.Underline != other.Underline)
                    return false;
                if (this.Weight != other.Weight)
                    return false;
                return true;
            }
        }

        [Serializable]
        public enum OverlayItemType
        {
            Text = 0,
            Image = 1,
            ImageSequence = 2
        };

        /// <summary>
        /// Pixel rectangle set by UpdateRegion; all four fields are integers, so Clone's memberwise
        /// copy is fully independent.
        /// </summary>
        [Serializable]
        public class OverlayRegion
        {
            public OverlayRegion()
                : this(0, 0, 0, 0)
            {
            }

            public OverlayRegion(Int32 left, Int32 top, Int32 width, Int32 height)
                : base()
            {
                this.Left = left;
                this.Top = top;
                this.Width = width;
                this.Height = height;
            }

            #region Copy

            public OverlayRegion Clone()
            {
                return (OverlayRegion)this.MemberwiseClone();
            }
            #endregion

            [XmlAttribute]
            public Int32 Left;
            [XmlAttribute]
            public Int32 Top;
            [XmlAttribute]
            public Int32 Width;
            [XmlAttribute]
            public Int32 Height;


            public bool IsSame(OverlayRegion other)
            {
                 if (other == null)
                    return false;
                if (this.Left != other.Left)
                    return false;
                if (this.Top != other.Top)
                    return false;
                if (this.Width != other.Width)
                    return false;
                if (this.Height != other.Height)
                    return false;
                return true;
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// This chain gives an empty name, zero position and default background, and the
        /// five-argument constructor also allocates an empty Region, so Region and Background are
        /// non-null. Derived constructors that name no base constructor run this one first.
        /// </summary>
        public OverlayFilterItem()
            :this(String.Empty, false, 0, 0, new Color())
        {}

        /// <summary>
        /// Background is copied through Color's copy constructor and Region is cloned, so the copy
        /// shares neither object with _master; ItemType, ID and EnablePreview are not copied here.
        /// </summary>
        public OverlayFilterItem(OverlayFilterItem _master)
            : this(_master.Name, _master.Percentage, _master.Left, _master.Top, _master.Background)
        {
            this.Region = _master.Region.Clone();
        }

        public OverlayFilterItem(String _name, Boolean _percantage, UInt32 _left, UInt32 _top, Color _background)
        {
            this.Name = _name;
            this.Percentage = _percantage;
            this.Left = _left;
            this.Top = _top;
            this.Background = new Color(_background);
            this.Region = new OverlayRegion();
        }

        #endregion

        #region Properties & Fields

        [XmlAttribute]
        public OverlayItemType ItemType
        {
            get { return m_ItemType; }
            set { m_ItemType = value; }
        }

        [XmlAttribute]
        public Int32 ID;

        [XmlAttribute]
        public String Name = "overlay";

        [XmlAttribute]
        public Boolean Percentage;

        [XmlAttribute]
        public UInt32 Left;

        [XmlAttribute]
        public UInt32 Top;

        [XmlAttribute]
        public Boolean EnablePreview;

        /// <summary>
        /// Defaults to Text (0) unless a subclass constructor or the XML sets it.
        /// </summary>
        private OverlayItemType m_ItemType;

        /// <summary>
        /// Region is skipped by XmlSerializer, so an item loaded from XML holds the empty region
        /// from its constructor until UpdateRegion runs.
        /// </summary>
        [XmlIgnore]
        [NonSerialized]
        public OverlayRegion Region;

        [XmlElement]
        public Color Background;


        #endregion

        #region Abstract Methods

        public abstract OverlayFilterItem Clone();

        public abstract Boolean UpdateRegion(Int32 maxWidth, Int32 maxHeight);

        #endregion

        #region Settings Check Methods

        /// <summary>
        /// Test whether this instance is the same with another instance
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public virtual bool IsSame(OverlayFilterItem item)
        {
            // Name, ID and EnablePreview are not compared but Region is, so two items loaded from
            // the same XML differ once only one of them has had UpdateRegion run. item must be
            // non-null.
            if (this.m_ItemType != item.m_ItemType)
                return false;
            if (this.Percentage != item.Percentage)
                return false;
            if (this.Left != item.Left)
                return false;
            if (this.Top != item.Top)
                return false;
            if (!this.Background.IsSame(item.Background) ||
                !this.Region.IsSame(item.Region))
                return false;

            return true;
        }

        #endregion
    }

    [Serializable]
    public class ImageOverlayItem : OverlayFilterItem
    {
        #region Constructors

        /// <summary>
        /// The base default constructor runs first and creates Region and a default Background; the
        /// assignments below then replace the background and other settings.
        /// </summary>
        public ImageOverlayItem(String name, Int32 id, Boolean enbPreview, UInt32 _left, UInt32 _top, Boolean percentage, Color _back, UInt32 _alpha, String _imageFile, byte[] imgData)
        {
            this.Name = name;
            this.ID = id;
            this.EnablePreview = enbPreview;
            this.Percentage = percentage;
            this.ItemType = OverlayItemType.Image;
            this.Left = _left;
            this.Top = _top;
            this.Background = new Color(_back);
            this.Alpha = _alpha;
            this.ImageFile = _imageFile;
            this.ImageData = imgData;
        }

        /// <summary>
        /// ImageData is passed by reference, and Region is not passed at all, so the new item
        /// starts with an empty region; Clone replaces the shared array with a copy.
        /// </summary>
        public ImageOverlayItem(ImageOverlayItem _imageSettings)
            : this(_imageSettings.Name, _imageSettings.ID, _imageSettings.EnablePreview, _imageSettings.Left, _imageSettings.Top, _imageSettings.Percentage,
                _imageSettings.Background, _imageSettings.Alpha, _imageSettings.ImageFile, _imageSettings.ImageData)
        { }

        /// <summary>
        /// A new image item has a transparent black background (alpha 0), Alpha 100 and no image
        /// file or data.
        /// </summary>
        public ImageOverlayItem()
            : this("Unnamed", 0, false, 0, 0, false, new Color(0, 0, 0, 0), 100, String.Empty, null)
        { }

        #endregion

        #region Specific Properties

        [XmlAttribute]
        public UInt32 Alpha;

        [XmlAttribute]
        public String ImageFile;

        /// <summary>
        /// XmlSerializer writes a byte array attribute as base64 text.
        /// </summary>
        [XmlAttribute]
        public byte[] ImageData;
        #endregion

        /// <summary>
        /// Create a copy from current instance.
        /// </summary>
        /// <returns></returns>
        public override OverlayFilterItem Clone()
        {
            ImageOverlayItem iRet = new ImageOverlayItem(this);
            // A null or empty array stays as the reference from the copy constructor; only
            // non-empty data gets its own copy.
            if (this.ImageData != null && this.ImageData.Length > 0)
            {
                iRet.ImageData = new byte[this.ImageData.Length];
                this.ImageData.CopyTo(iRet.ImageData, 0);
            }
            return iRet;
        }

        /// <summary>
        /// Update the Region information 
        /// </summary>
        /// <param name="maxWidth">Maximum width</param>
        /// <param name="maxHeight">MAximum height</param>
        /// <returns></returns>
        public override Boolean UpdateRegion(Int32 maxWidth, Int32 maxHeight)
        {
            Boolean imgData = false;

            try
            {
                // When ImageFile is empty or absent no load happens and Region stays as it was,
                // yet the result is still true; only an exception while loading gives false and
                // zeroes Region.
                if (!String.IsNullOrEmpty(this.ImageFile) && File.Exists(this.ImageFile))
                {
                    // load image from file.
                    Image img = Image.FromFile(this.ImageFile);

                    Int32 imgWidth = img.Width;
                    Int32 imgHeight = img.Height;

                    // Only the size is needed, so the image is disposed at once, which also
                    // releases the lock Image.FromFile holds on the file.
                    img.Dispose();

                    // With Percentage set, Left and Top are percentages of the frame size:
                    // maxWidth 1920 and Left 25 give 480. The Int64 cast keeps the product from
                    // overflowing Int32 before the division.
                    Int32 left = this.Percentage ? (Int32)(maxWidth * (Int64)this.Left / 100) : (Int32)this.Left;
                    Int32 top = this.Percentage ? (Int32)(maxHeight * (Int64)this.Top / 100) : (Int32)this.Top;
                    this.Region = new OverlayRegion(left, top, imgWidth, imgHeight);
                }
                imgData = true;
            }
            catch { imgData = false; }

            if (!imgData)
            {
                this.Region.Left = this.Region.Top = this.Region.Width = this.Region.Height = 0;
            }

            return imgData;
        }

        public override bool IsSame(OverlayFilterItem item)
        {
            if (!base.IsSame(item))
                return false;
            // The cast relies on base.IsSame having matched ItemType, so an item whose ItemType is
            // Image is expected to be an ImageOverlayItem.
            ImageOverlayItem other = (ImageOverlayItem)item;
            if (this.Alpha != other.Alpha)
                return false;
            if (this.ImageFile != other.ImageFile)
                return false;

            return true;
        }

        public override string ToString()
        {
            // Meant for display, e.g. [Image] File="a.png", PosX=10, PosY=20; Left and Top are
            // printed as stored, without the percentage conversion.
            return "[Image] File=\"" + this.ImageFile + "\", PosX=" + this.Left + ", PosY=" + this.Top;
        }
    }
}
