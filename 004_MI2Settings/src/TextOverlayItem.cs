using System;
using System.Xml.Serialization;
using MI2Settings.Utility;

namespace MI2Settings
{
    /// <summary>
    /// Content holds either literal text or a predefined token. A custom timecode token has the
    /// form "_timecode_custom_HH_MM_SS_FF", for example "_timecode_custom_01_02_03_04".
    /// </summary>
    [Serializable]
    public class TextOverlayItem : OverlayFilterItem
    {
        // TEXT
        public enum OverlayTextAlignment
        {
            Left,
            Center,
            Right
        };

        /// <summary>
        /// Not yet supported by core code so that it is not encapsulated as a property
        /// </summary>
        [XmlAttribute]
        public string Content;

        /// <summary>
        /// Needs to be public to support XML serialization!
        /// If it's a normal Text overlay, then this value specifies the max length that this filter can support.
        /// If it's for predefined styles like _timecode_inout, then we will manually calculate this value during runtime due to a3rd integer value.
        /// </summary>
        [XmlAttribute]
        public int MaxLength;

        [XmlAttribute]
        public bool VariableLength;
        /// <summary>
        /// Text will align in the filter's region. If the region size is not big enough to expand to a new line, then it does not align anything.
        /// </summary>
        [XmlAttribute]
        public OverlayTextAlignment TextAlignment;

        /// <summary>
        /// If it's a predefined style using Time/TC, and time difference exist, calculated time = programTime + Time difference. Default value 0.
        /// </summary>
        [XmlAttribute]
        public int TimeDifference;

        /// <summary>  
        /// Use for customized text overlay  
        /// </summary>  
        [XmlAttribute]
        public string FieldID;

        /// <summary>  
        /// Customized text field object; it is kept as an object, so callers cast it to the concrete field type.
        /// </summary>  
        [XmlIgnore]
        public object Field;

        [XmlAttribute]
        public bool UseFileTC;

        [XmlElement]
        public OverlayFilterItem.Color ForeColor;

        [XmlElement]
        public OverlayFilterItem.Font TextFont;

        /// <summary>
        /// Copy constructor.
        /// </summary>
        /// <param name="_textSettings"></param>
        internal TextOverlayItem(TextOverlayItem _textSettings)
            : this(_textSettings.Name, _textSettings.ID, _textSettings.EnablePreview, _textSettings.Left, _textSettings.Top, _textSettings.Percentage, _textSettings.MaxLength, _textSettings.VariableLength, _textSettings.Background, _textSettings.ForeColor, _textSettings.TextFont, _textSettings.Content, _textSettings.TextAlignment, _textSettings.FieldID)
        {
        }

        /// <summary>
        /// XmlSerializer needs this parameterless constructor. It forwards to the full constructor
        /// with default values.
        /// </summary>
        public TextOverlayItem()
            : this("Unnamed", 0, false, 0, 0, false, 0, false, new Color(0, 0, 0, 0), new Color(255, 255, 255, 100), new Font(), "Overlay Text", OverlayTextAlignment.Left, null)
        {

        }

        /// <summary>
        /// Background, ForeColor and TextFont are copied into new instances, so this item never
        /// shares them with the caller. ItemType is always Text, and TimeDifference always starts
        /// at 0.
        /// </summary>
        public TextOverlayItem(string name, int id, bool enbPreview, uint _left, uint _top, bool percentage, int maxLen, bool varLength, Color _backColor, Color _color, Font _font, string _content, OverlayTextAlignment textAlign, string fieldID)
        {
            this.Name = name;
            this.ID = id;
            this.EnablePreview = enbPreview;
            this.ItemType = OverlayItemType.Text;
            this.Left = _left;
            this.Top = _top;
            this.Percentage = percentage;
            this.MaxLength = maxLen;
            this.VariableLength = varLength;
            this.Background = new Color(_backColor);
            this.ForeColor = new Color(_color);
            this.TextFont = new Font(_font);
            this.Content = _content;
            this.TextAlignment = textAlign;
            this.FieldID = fieldID;

            this.TimeDifference = 0;
        }

        /// <summary>
        /// UseFileTC and TimeDifference are not among the copy constructor's arguments, so they are set here.
        /// </summary>
        public override OverlayFilterItem Clone()
        {
            TextOverlayItem ret = new TextOverlayItem(this);
            ret.UseFileTC = this.UseFileTC;
            ret.TimeDifference = this.TimeDifference;
            return ret;
        }

        /// <summary>
        /// Always returns true and leaves the region zeroed.
        /// </summary>
        public override bool UpdateRegion(int maxWidth, int maxHeight)
        {
            // The absolute position should be calculated in UpdateDimension(). Simply ignore it as well.
            this.Region.Left = this.Region.Top = this.Region.Width = this.Region.Height = 0;

            return true;
        }

        #region Helper to support Custom Timecode
        public Utility.TimeCode GetCustomTCVal()
        {
            if (!IsPredefinedFormat(this.Content) || !IsCustomTCFormat(this.Content)) { return Utility.TimeCode.Empty; }

            // The +8 skips "_custom" (7 characters) plus the underscore after it.
            // "..._custom_01_02_03_04" leaves "01_02_03_04", read at offsets 0, 3, 6 and 9.
            // Int32.Parse throws on non-digits, and Substring throws if fewer than 11 characters
            // follow.
            int indexOfCustom = this.Content.IndexOf("_custom") + 8;
            string customVal = this.Content.Substring(indexOfCustom, this.Content.Length - indexOfCustom);
            int hours = Int32.Parse(customVal.Substring(0, 2)),
                mins = Int32.Parse(customVal.Substring(3, 2)),
                secs = Int32.Parse(customVal.Substring(6, 2)),
                frames = Int32.Parse(customVal.Substring(9, 2));  // Expected settings string: _timecode_custom_00_00_00_00

            // Uses the 25 fps constructor.
            return new TimeCode(hours, mins, secs, frames);
        }

        public void UpdateCustomTCVal(int hours, int minutes, int secs, int frames)
        {
            // Content is left unchanged unless it is a custom timecode token.
            if (!IsPredefinedFormat(this.Content) || !IsCustomTCFormat(this.Content)) { return; }

            int indexOfCustom = this.Content.IndexOf("_custom") + 8;
            // Keeps everything up to and including the underscore after "_custom". Whatever
            // followed is replaced.
            string updatedContent = this.Content.Substring(0, indexOfCustom);  // Part of _timecode_custom
            // Each part should be 0-99 so it stays two digits at the fixed offsets GetCustomTCVal
            // reads. For example, 1, 2, 3, 4 gives "01_02_03_04".
            updatedContent += (hours.ToString("00") + "_" + minutes.ToString("00") + "_" + secs.ToString("00") + "_" + frames.ToString("00"));

            this.Content = updatedContent;
        }
        #endregion

        public override string ToString()
        {
            string displayText = this.Content;
            // When FieldID is set, the field (or FieldID if Field is null) is shown in brackets
            // instead of Content.
            if (this.FieldID != null) { displayText = "[" + (this.Field != null ? this.Field.ToString() : this.FieldID) + "]"; }
            return "[Text] Text=\"" + displayText + "\", PosX=" + this.Left.ToString() + ", PosY=" + this.Top.ToString();
        }

        public override bool IsSame(OverlayFilterItem item)
        {
            if (!base.IsSame(item)) { return false; }
            // The cast throws InvalidCastException if item passes base.IsSame but is not a
            // TextOverlayItem.
            TextOverlayItem theOtherItem = (TextOverlayItem)item;
            if (this.MaxLength != theOtherItem.MaxLength || this.VariableLength != theOtherItem.VariableLength ||
                this.TextAlignment != theOtherItem.TextAlignment || this.FieldID != theOtherItem.FieldID) { return false; }
            // Compare content only if no field is specified
            if (this.FieldID == null && this.Content != theOtherItem.Content) { return false; }
            if (!this.ForeColor.IsSame(theOtherItem.ForeColor) || !this.TextFont.IsSame(theOtherItem.TextFont)) { return false; }

            return true;
        }

        // Static Helper Functions
        public static bool IsPredefinedFormat(string text)
        {
            // Any text containing "_date" or "_time" counts, so "_timecode..." matches through
            // "_time". Null or empty gives false.
            if (string.IsNullOrEmpty(text)) { return false; }
            text = text.Trim();
            int predefinedFormatIndex = text.IndexOf("_date");
            if (predefinedFormatIndex == -1) { predefinedFormatIndex = text.IndexOf("_time"); }

            if (predefinedFormatIndex > -1) { return true; }

            return false;
        }

        public static bool IsCustomTCFormat(string text)
        {
            if (string.IsNullOrEmpty(text)) { return false; }
            text = text.Trim();

            // Matches "_custom" anywhere in the text. Callers pair this with IsPredefinedFormat.
            int customFormatIndex = text.IndexOf("_custom");

            if (customFormatIndex > -1) { return true; }

            return false;
        }
    }
}
