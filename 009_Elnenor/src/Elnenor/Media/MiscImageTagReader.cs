/*
 * Turns a numeric metadata field value into a readable label and stores it on a metadata item. The
 * single static method setKnownTags takes a field ID plus either an integer value or raw bytes,
 * and picks an outer switch case by the field ID. Inside that case it looks up a fixed string for
 * the value. When a label is found it is written to the item with ValueType 4 and the method
 * returns true. Otherwise the item is left as it was and false is returned, and no state is kept
 * between calls.
 */
using Elnenor.Library;
using Elnenor.MAM.Media.Metadata;
using System;

namespace Elnenor.Media
{
    /// <summary>
    /// Has no access modifier, so the class is internal to its assembly; it holds no fields, only
    /// the static method below.
    /// </summary>
    class MiscImageTagReader
    {
        #region for jpeg
        /// <summary>
        /// Returns true and fills tagItem only when fieldID is one of the handled IDs and the value
        /// (or, for one ID, the bytes) maps to a label. For example, fieldID 0x05D7 with value 3
        /// gives "Aperture priority": FieldValue becomes that text, ValueType becomes 4 and the
        /// result is true. The same fieldID with value 9 matches no inner case and returns false.
        /// value is ignored by the byte-based case, and byteData by all others.
        /// </summary>
        public static bool setKnownTags(int fieldID, int value, byte[] byteData, ObmenoFileMetadataItem tagItem)
        {
            // tempstr stays null unless a case assigns it; the check after the switch relies on
            // that null to decide the result.
            String tempstr = null;
            // tempInt is a copy of value, and every inner switch tests tempInt rather than value.
            int tempInt = value;
            // Each outer case handles one field ID; an ID with no case reaches default and returns
            // false.
            switch (fieldID)
            {
                case 0x05C2:
                    switch (tempInt)
                    {
                        case 1:
                            tempstr = "sRGB";
                            break;
                        // 0xFFFF is compared as the int 65535, so value 1 gives "sRGB", 65535
                        // gives "Uncalibrated", and any other value gives no label.
                        case 0xFFFF:
                            tempstr = "Uncalibrated";
                            break;
                        default:
                            break;
                    }
                    break;
                // Values 0 to 8 each have a label; anything outside that range returns false.
                case 0x05D7: //(Exif.Photo.ExposureProgram, 0x8822)
                    switch (tempInt)
                    {
                        case 0:
                            tempstr = "Not defined";
                            break;
                        case 1:
                            tempstr = "Manual";
                            break;
                        case 2:
                            tempstr = "Normal program";
                            break;
                        case 3:
                            tempstr = "Aperture priority";
                            break;
                        case 4:
                            tempstr = "Shutter priority";
                            break;
                        case 5:
                            tempstr = "Shutter Creative program (biased toward depth of field)";
                            break;
                        case 6:
                            tempstr = "Action program (biased toward fast shutter speed)";
                            break;
                        case 7:
                            tempstr = "Portrait mode (for closeup photos with the background out of focus)";
                            break;
                        case 8:
                            tempstr = "Landscape mode (for landscape photos with the background in focus)";
                            break;
                        default:
                            break;
                    }
                    break;
                // Labels cover 0 to 6; every other value falls to default and returns false.
                case 0x05E1:
                    switch (tempInt)
                    {
                        case 0:
                            tempstr = "Unknown";
                            break;
                        case 1:
                            tempstr = "Average";
                            break;
                        case 2:
                            tempstr = "Center Weighted Average";
                            break;
                        case 3:
                            tempstr = "Spot";
                            break;
                        case 4:
                            tempstr = "Multi-spot";
                            break;
                        case 5:
                            tempstr = "Pattern/Multi-segment";
                            break;
                        case 6:
                            tempstr = "Partial";
                            break;
                        default:
                            break;
                    }
                    break;
                // Only 2 and 3 are labelled. There is no default branch, but that behaves the
                // same: any other value, such as 1, leaves tempstr null and the method returns
                // false.
                case 0x05E3:
                    switch (tempInt)
                    {
                        case 2:
                            tempstr = "inch";
                            break;
                        case 3:
                            tempstr = "centimeters";
                            break;
                    }
                    break;
                // Cases are listed out of numeric order; this does not matter, since each label is
                // chosen by equality alone.
                case 0x05DF:
                    switch (tempInt)
                    {
                        // Values 5, 6, 7, 8 and 16 are matched but given no label, so for them the
                        // method returns false, exactly as for an unlisted value.
                        case 5:
                            break;
                        case 6:
                            break;
                        case 7:
                        case 8:
                        case 16:
                            break;
                        // Labelled values are 0 to 4, 9 to 15, 17 to 24 and 255.
                        case 0:
                            tempstr = "Unknown";
                            break;
                        case 1:
                            tempstr = "Daylight";
                            break;
                        case 2:
                            tempstr = "Fluorescent";
                            break;
                        case 3:
                            tempstr = "Tungsten (incandescent light)";
                            break;
                        case 4:
                            tempstr = "Flash";
                            break;
                        case 9:
                            tempstr = "Fine weather";
                            break;
                        case 10:
                            tempstr = "Cloudy weather";
                            break;
                        case 11:
                            tempstr = "Shade";
                            break;
                        case 12:
                            tempstr = "Daylight fluorescent (D 5700 – 7100K)";
                            break;
                        case 13:
                            tempstr = "Day white fluorescent (N 4600 – 5400K)";
                            break;
                        case 14:
                            tempstr = "Cool white fluorescent (W 3900 – 4500K)";
                            break;
                        case 15:
                            tempstr = "White fluorescent (WW 3200 – 3700K)";
                            break;
                        case 17:
                            tempstr = "Standard light A";
                            break;
                        case 18:
                            tempstr = "Standard light B";
                            break;
                        case 19:
                            tempstr = "Standard light C";
                            break;
                        case 20:
                            tempstr = "D55";
                            break;
                        case 21:
                            tempstr = "D65";
                            break;
                        case 22:
                            tempstr = "D75";
                            break;
                        case 23:
                            tempstr = "D50";
                            break;
                        case 24:
                            tempstr = "ISO studio tungsten";
                            break;
                        case 255:
                            tempstr = "other light source";
                            break;
                    }
                    break;
                // The value must equal a whole listed code; the bits are not decoded separately.
                // So 0x19 gives "Flash fired, auto mode", while 0x3, which is not listed, returns
                // false.
                case 0x05DA: //(Exif.Photo.Flash, 0x9209)
                    switch (tempInt)
                    {
                        case 0x0: //"Flash did not fire"
                            tempstr = "Flash did not fire";
                            break;
                        case 0x1: //"Flash fired"
                            tempstr = "Flash fired";
                            break;
                        case 0x5: //"Strobe return light not detected"
                            tempstr = "Strobe return light not detected";
                            break;
                        case 0x7: //"Strobe return light detected"
                            tempstr = "Strobe return light detected";
                            break;
                        case 0x9: //"Flash fired, compulsory flash mode"
                            tempstr = "Flash fired, compulsory flash mode";
                            break;
                        case 0xd: //"Flash fired, compulsory flash mode, return light not detected"
                            tempstr = "Flash fired, compulsory flash mode, return light not detected";
                            break;
                        case 0xf: //"Flash fired, compulsory flash mode, return light detected"
                            tempstr = "Flash fired, compulsory flash mode, return light detected";
                            break;
                        case 0x10: //"Flash did not fire, compulsory flash mode"
                            tempstr = "Flash did not fire, compulsory flash mode";
                            break;
                        case 0x18: //"Flash did not fire, auto mode"
                            tempstr = "Flash did not fire, auto mode";
                            break;
                        case 0x19: //"Flash fired, auto mode"
                            tempstr = "Flash fired, auto mode";
                            break;
                        case 0x1d: //"Flash fired, auto mode, return light not detected"
                            tempstr = "Flash fired, auto mode, return light not detected";
                            break;
                        case 0x1f: //"Flash fired, auto mode, return light detected"
                            tempstr = "Flash fired, auto mode, return light detected";
                            break;
                        case 0x20: //"No flash function"
                            tempstr = "No flash function";
                            break;
                        case 0x41: //"Flash fired, red-eye reduction mode"
                            tempstr = "Flash fired, red-eye reduction mode";
                            break;
                        case 0x45: //"Flash fired, red-eye reduction mode, return light not detected"
                            tempstr = "Flash fired, red-eye reduction mode, return light not detected";
                            break;
                        case 0x47: //"Flash fired, red-eye reduction mode, return light detected"
                            tempstr = "Flash fired, red-eye reduction mode, return light detected";
                            break;
                        case 0x49: //"Flash fired, compulsory flash mode, red-eye reduction mode"
                            tempstr = "Flash fired, compulsory flash mode, red-eye reduction mode";
                            break;
                        case 0x4d: //"Flash fired, compulsory flash mode, red-eye reduction mode, return light not detected"
                            tempstr = "Flash fired, compulsory flash mode, red-eye reduction mode, return light not detected";
                            break;
                        case 0x4f: //"Flash fired, compulsory flash mode, red-eye reduction mode, return light detected"
                            tempstr = "Flash fired, compulsory flash mode, red-eye reduction mode, return light detected";
                            break;
                        case 0x59: //"Flash fired, auto mode, red-eye reduction mode"
                            tempstr = "Flash fired, auto mode, red-eye reduction mode";
                            break;
                        case 0x5d: //"Flash fired, auto mode, return light not detected, red-eye reduction mode"
                            tempstr = "Flash fired, auto mode, return light not detected, red-eye reduction mode";
                            break;
                        case 0x5f: //"Flash fired, auto mode, return light detected, red-eye reduction mode"
                            tempstr = "Flash fired, auto mode, return light detected, red-eye reduction mode";
                            break;
                        default:
                            break;
                    }
                    break;
                // Codes 1 to 5, 7 and 8 have labels; 0, 6 and anything else return false.
                case 0x05EB:
                    switch (tempInt)
                    {
                        case 0x1: //"Not defined"
                            tempstr = "Not defined";
                            break;
                        case 0x2: //"One-chip color area sensor"
                            tempstr = "One-chip color area sensor";
                            break;
                        case 0x3: //"Two-chip color area sensor"
                            tempstr = "Two-chip color area sensor";
                            break;
                        case 0x4: //"Three-chip color area sensor"
                            tempstr = "Three-chip color area sensor";
                            break;
                        case 0x5: //"Color sequential area sensor"
                            tempstr = "Color sequential area sensor";
                            break;
                        case 0x7: //"Trilinear sensor"
                            tempstr = "Trilinear sensor";
                            break;
                        case 0x8: //"Color sequential linear sensor"
                            tempstr = "Color sequential linear sensor";
                            break;
                        default:
                            break;
                    }
                    break;
                // Values 0 to 2 are labelled; other values return false.
                case 0x05CF: //Exif.Photo.ExposureMode, 0xa402)
                    switch (tempInt)
                    {
                        case 0:
                            tempstr = "Auto exposure";
                            break;
                        case 1:
                            tempstr = "Manual exposure";
                            break;
                        case 2:
                            tempstr = "Auto bracket";
                            break;
                        default:
                            break;
                    }
                    break;
                // Only 0 and 1 are labelled; everything else returns false.
                case 0x05D1: //(Exif.Photo.WhiteBalance, 0xa403)
                    switch (tempInt)
                    {
                        case 0:
                            tempstr = "Auto white balance";
                            break;
                        case 1:
                            tempstr = "Manual white balance";
                            break;
                        default:
                            break;
                    }
                    break;
                // Cases 0x2713 to 0x2719 lie in a separate ID range from the 0x05xx cases. 0x2718
                // has no case, so that ID always returns false.
                case 0x2713:
                    switch (tempInt)
                    {
                        case 0:
                            tempstr = "Standard";
                            break;
                        case 1:
                            tempstr = "Landscape";
                            break;
                        case 2:
                            tempstr = "Portrait";
                            break;
                        case 3:
                            tempstr = "Night scene";
                            break;
                        default:
                            break;
                    }
                    break;
                // Values 0 to 4 are labelled; others return false.
                case 0x2714:
                    switch (tempInt)
                    {
                        case 0:
                            tempstr = "None";
                            break;
                        case 1:
                            tempstr = "Low gain up";
                            break;
                        case 2:
                            tempstr = "High gain up";
                            break;
                        case 3:
                            tempstr = "Low gain down";
                            break;
                        case 4:
                            tempstr = "High gain down";
                            break;
                        default:
                            break;
                    }
                    break;
                // 0x2715 and 0x2717 share the same three labels, so the stored text alone does not
                // show which of the two fields it came from.
                case 0x2715:
                    switch (tempInt)
                    {
                        case 0:
                            tempstr = "Normal";
                            break;
                        case 1:
                            tempstr = "Soft";
                            break;
                        case 2:
                            tempstr = "Hard";
                            break;
                        default:
                            break;
                    }
                    break;
                // Values 0 to 2 are labelled; other values return false.
                case 0x2716:
                    switch (tempInt)
                    {
                        case 0:
                            tempstr = "Normal";
                            break;
                        case 1:
                            tempstr = "Low saturation";
                            break;
                        case 2:
                            tempstr = "High saturation";
                            break;
                        default:
                            break;
                    }
                    break;
                // Same 0 to 2 mapping as the 0x2715 case above.
                case 0x2717:
                    switch (tempInt)
                    {
                        case 0:
                            tempstr = "Normal";
                            break;
                        case 1:
                            tempstr = "Soft";
                            break;
                        case 2:
                            tempstr = "Hard";
                            break;
                        default:
                            break;
                    }
                    break;
                // Values 0 to 3 are labelled; higher or negative values return false.
                case 0x2719:
                    switch (tempInt)
                    {
                        case 0:
                            tempstr = "Unknown";
                            break;
                        case 1:
                            tempstr = "Macro";
                            break;
                        case 2:
                            tempstr = "Close view";
                            break;
                        case 3:
                            tempstr = "Distant view";
                            break;
                        default:
                            break;
                    }
                    break;
                // The only case that reads byteData instead of value; it builds a label by
                // concatenating one component name per byte.
                case 0x05C1:
                    // byteData must be non-null here, since its Length is read, and at least four
                    // bytes long. A shorter array leaves tempstr null and returns false, and bytes
                    // after the fourth are never examined.
                    if (byteData.Length >= 4)
                    {
                        for (int i = 0; i < 4; i++)
                        {
                            // In C#, appending to a null string treats it as empty, so the first
                            // matching byte starts the label. Bytes other than 1 to 6 add nothing.
                            // For example, {1, 2, 3, 0} gives "YCbCr", {4, 5, 6, 0} gives "RGB",
                            // and four zero bytes leave tempstr null, so the method returns false.
                            if (byteData[i] == 1) tempstr += "Y";
                            else if (byteData[i] == 2) tempstr += "Cb";
                            else if (byteData[i] == 3) tempstr += "Cr";
                            else if (byteData[i] == 4) tempstr += "R";
                            else if (byteData[i] == 5) tempstr += "G";
                            else if (byteData[i] == 6) tempstr += "B";
                        }
                    }
                    break;
                // Unhandled field IDs end here with tempstr still null.
                default:
                    break;
            }
            // A null tempstr means no case produced a label; every label assigned above is
            // non-empty.
            if (!string.IsNullOrEmpty(tempstr))
            {
                // tagItem is only touched on this path, so it must be non-null whenever a label is
                // found. On a false return its ValueType and FieldValue are unchanged.
                tagItem.ValueType = 4;
                tagItem.FieldValue = tempstr;
                return true;
            }
            // Reached for unhandled IDs, unlabelled values and short or unmatched byte data alike,
            // so false does not say which of these occurred.
            return false;
        }
        #endregion
    }
}
