/*
 * Holds one rectangular zone of a form template together with the recognition settings for text,
 * checkmark, checkmark-group and barcode zones, and tells bound views about edits through
 * PropertyChanged. Coordinate setters ignore unchanged values, and each change also announces the
 * derived Width or Height, so a view bound to size updates along with the edge. Every notification
 * is followed by one for Display, which mirrors Name. Only Name, BlockType, the four edges and
 * IsSelected raise events; the type-specific settings are plain auto-properties that change
 * silently. Width, Height, Display, IsSelected and Result are left out of XML serialization.
 */
using System.ComponentModel;
using System.Xml.Serialization;
using FREngine;

namespace Elnenor.Library.OCR
{
    public class FormBlock : INotifyPropertyChanged
	{
        public FormBlock()
        {
            // New blocks start as single-line, single-cell English text that is not handwritten,
            // and a checkmark group defaults to exactly one checked box, with minimum and maximum
            // both 1.
            BlockType = FormBlockType.Text;

            Checkmark_IsCorrectionEnabled = false;
            Checkmark_IsSquare = true;
            CheckmarkGroup_MinCheckedCount = 1;
            CheckmarkGroup_MaxCheckedCount = 1;

            Text_CellsCount = 1;
            Text_IsHandwritten = false;
            Text_Language = "English";
            Text_WritingStyle = WritingStyleEnum.WS_Auto;
            Text_Case = CaseRecognitionModeEnum.CRM_AutoCase;
            Text_OneLine = true;

            // Fourteen barcode types are OR-ed into one combined value, so the default covers all
            // of them at once instead of a single type.
            Barcode_Type = BarcodeTypeEnum.BT_Code39 | BarcodeTypeEnum.BT_Interleaved25 | BarcodeTypeEnum.BT_EAN13
                | BarcodeTypeEnum.BT_Code128 | BarcodeTypeEnum.BT_EAN8 | BarcodeTypeEnum.BT_PDF417
                | BarcodeTypeEnum.BT_Codabar | BarcodeTypeEnum.BT_UPCE | BarcodeTypeEnum.BT_Industrial25
                | BarcodeTypeEnum.BT_IATA25 | BarcodeTypeEnum.BT_Matrix25 | BarcodeTypeEnum.BT_Code93
                | BarcodeTypeEnum.BT_Postnet | BarcodeTypeEnum.BT_UCC128;
            
            this.Name		= string.Empty;
        }

		// sets all locations; use this to properly raise all events for UI update
		public void SetBoundary( double left, double top, double right, double bottom )
		{
			Left	= left;
			Top		= top;
			Right	= right;
			Bottom	= bottom;
		}

		#region Properties

        private string m_Name;
        public string Name
        {
            get { return m_Name; }
            set
            {
                if ( m_Name != value )
                {
                    m_Name = value;
                    FirePropChange( "Name" );
                }
            }
        }

        private FormBlockType m_BlockType;
        public FormBlockType BlockType
        {
            get { return m_BlockType; }
            set
            {
                if ( m_BlockType == value ) return;

                m_BlockType = value;
                FirePropChange( "BlockType" );
            }
        }

        /// <summary>
        /// Raises the given name and then Display. The handler is copied to a local first, so a
        /// subscriber removed between the null check and the call cannot cause a null invocation.
        /// With no subscribers nothing is raised.
        /// </summary>
        protected void FirePropChange( string propName )
        {
            var pc = PropertyChanged;
            if ( pc != null )
            {
                pc( this, new PropertyChangedEventArgs( propName ) );
                pc( this, new PropertyChangedEventArgs( "Display" ) );
            }
        }

        private double m_Left;
        public double Left
        {
            get
            {
                return m_Left;
            }
            set
            {
                if ( value != m_Left )
                {
                    m_Left = value;
                    // Width is Right minus Left, so moving the left edge changes it too; the same
                    // pairing holds for Top and Bottom with Height.
                    FirePropChange( "Left" );
                    FirePropChange( "Width" );
                }
            }
        }

        private double m_Top;
        public double Top
        {
            get
            {
                return m_Top;
            }
            set
            {
                if ( value != m_Top )
                {
                    m_Top = value;
                    FirePropChange( "Top" );
                    FirePropChange( "Height" );
                }
            }
        }

        private double m_Bottom;
        public double Bottom
        {
            get
            {
                return m_Bottom;
            }
            set
            {
                if ( value != m_Bottom )
                {
                    m_Bottom = value;
                    FirePropChange( "Bottom" );
                    FirePropChange( "Height" );
                }
            }
        }

        private double m_Right;
        public double Right
        {
            get
            {
                return m_Right;
            }
            set
            {
                if ( value != m_Right )
                {
                    m_Right = value;
                    FirePropChange( "Right" );
                    FirePropChange( "Width" );
                }
            }
        }

        [XmlIgnore]
        public double Width { get { return Right - Left; } }
        [XmlIgnore]
        public double Height { get { return Bottom - Top; } }
        [XmlIgnore]
        public string Display { get { return this.Name; } }

        private bool m_Selected;
        [XmlIgnore]
        public bool IsSelected
        {
            get { return m_Selected; }
            set
            {
                if ( value == m_Selected ) return;

                m_Selected = value;
                FirePropChange( "IsSelected" );
            }
        }
        #endregion

        public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Edges are inclusive, so a block that matches this one exactly or touches its border
		/// counts as contained. Example: 0,0–100,50 contains 10,10–100,50 but not 10,10–101,50.
		/// </summary>
		public bool Contains( FormBlock block )
		{
			// left and top should always be smaller than 
			// right and bottom, otherwise width and height
			// will be negative
			return	( Left <= block.Left && block.Right  <= Right  ) &&
                    ( Top  <= block.Top  && block.Bottom <= Bottom );
		}

		/// <summary>
		/// Returns left, top, right and bottom in that order, each multiplied and cast to int,
		/// which truncates toward zero: with factor 0.5 a Left of 101 becomes 50, and a Left of −3
		/// gives −1.5, which becomes −1. The block itself is not changed.
		/// </summary>
		public int[] GetScaledDimensions( double scaleFactor )
		{
			return new [] 
			{ 
				(int) (scaleFactor*Left), 
				(int) (scaleFactor*Top), 
				(int) (scaleFactor*Right), 
				(int) (scaleFactor*Bottom) 
			};
		}

        #region Specific block type properties

        public int Text_CellsCount{ get; set; }
        public bool Text_IsHandwritten{ get; set; }
        public WritingStyleEnum Text_WritingStyle{ get; set; }
        public string Text_Language{ get; set; }
        /// <summary>
        /// Not assigned in the constructor, so new blocks carry the enum's default value.
        /// </summary>
        public FieldMarkingTypeEnum Text_FieldMarkingType{ get; set; }
        public CaseRecognitionModeEnum Text_Case { get; set; }
        public bool Text_OneLine { get; set; }

        public bool Checkmark_IsSquare { get; set; }
        public bool Checkmark_IsCorrectionEnabled { get; set; }

        public int CheckmarkGroup_MinCheckedCount { get; set; }
        public int CheckmarkGroup_MaxCheckedCount { get; set; }

        public BarcodeTypeEnum Barcode_Type { get; set; }

        /// <summary>
        /// Not written to XML and never set in this class; it stays null until other code assigns
        /// it.
        /// </summary>
        [XmlIgnore]
        public AnalyzedText Result{ get; set; }

		#endregion
	}
}
