/*
 * Parses a CMX 3600 edit decision list from a text file into an MtsEDL. Read trims each line and
 * hands it to ReadLine, which uses IdentifyLine to sort it. Lines starting with a digit become
 * events read from fixed columns, a leading TITLE: sets the title, and every other line is
 * skipped. Events are added in file order, and one that fails to parse is still added with IsValid
 * false. m_EDL holds the list being built, and each Read replaces it.
 */
using System;
using System.IO;
using Elnenor.Library;
using Elnenor.Utility;

namespace Elnenor.Media.EDL
{
    public class CMXReader : IEDLReader
    {
        MtsEDL m_EDL;


        #region IEDLReader

        public EDLType EDLType
        {
            get { return EDLType.CMX_3600; }
        }
		
        public MtsEDL Read(string fileName)
        {
            // A missing file gives null rather than an empty list.
            if (!File.Exists(fileName))
            {
                return null;
            }
            m_EDL = new MtsEDL();
            Stream stream = new FileStream(fileName,FileMode.Open,FileAccess.Read);
            StreamReader reader = new StreamReader(stream);
            string line = null;

            while ((line = reader.ReadLine()) != null)
            {
                // Leading blanks are trimmed before column parsing, so the event number must be
                // the first character left, and all column offsets count from it.
                line = line.Trim();
                ReadLine(line);
            }
            reader.Close();
            reader.Dispose();
            return m_EDL;
        }


        #endregion

        private void ReadLine(string strline)
        {
            EDL_ElementType type = IdentifyLine(strline);

            // Only Event and Title lines change the result; IdentifyLine never returns Version,
            // ReelTag or Comment, so those cases and Unknown are ignored.
            switch (type)
            {
                default:
                    break;
                case EDL_ElementType.Event:
                    {
                        EDLEvent ev = ReadEvent(strline);
                        m_EDL.Events.Add(ev);
                        break;
                    }
                case EDL_ElementType.Title:
                    ReadTitle(strline);
                    break;
                case EDL_ElementType.Unknown:
                case EDL_ElementType.Version:
                case EDL_ElementType.ReelTag:
                case EDL_ElementType.Comment:
                    break;
            }
        }

        private EDL_ElementType IdentifyLine(string strline)
        {
            EDL_ElementType type = EDL_ElementType.Unknown;
            // Empty lines fail the length test and stay Unknown, as do '#' lines and any line not
            // starting with TITLE:.
            if (strline.Length > 0 && strline[0] >= '0' && strline[0] <= '9')
            {
                type = EDL_ElementType.Event;
            }
            else if (strline.IndexOf("#") != 0)
            {
                if (strline.IndexOf("TITLE:") == 0)
                {
                    type = EDL_ElementType.Title;
                }
            }
            return type;
        }

        /// <summary>
        /// Columns, counted from 0 after trimming: number 0–3, reel 5–12, edit mode 14–18,
        /// transition 20–23, duration 25–27, then source in, source out, record in and record out
        /// in 11-character fields at 29, 41, 53 and 65. A line shorter than 76 characters makes
        /// Substring throw, so the event comes back with IsValid false and only the fields set
        /// before the failure.
        /// </summary>
        private EDLEvent ReadEvent(string strline)
        {
            EDLEvent ev = new EDLEvent();
            ev.IsValid = false;
            try
            {
                string strEventNum = strline.Substring(0, 4);
                string strReelName = strline.Substring(5, 8).Trim();
                string strEditMode = strline.Substring(14, 5).Trim();

                // Not trimmed here: converToTransitionType trims its own copy, and the wipe number
                // is parsed from this raw text.
                string strTransType = strline.Substring(20, 4);
               
                string strDuration = strline.Substring(25, 3).Trim();
                string strSourceIn = strline.Substring(29, 11).Trim();
                string strSourceOut= strline.Substring(41, 11).Trim();
                string strRecordIn = strline.Substring(53, 11).Trim();
                string strRecordOut= strline.Substring(65, 11).Trim();

                ev.ReelName = strReelName;
                ev.EditMode = converToEditMode(strEditMode);
                ev.TransitionType = convertToTransitionType(strTransType);

                // A wipe code such as 'W01' gives TransitionType.W and TransitionNumber 1; a
                // number that fails to parse leaves 0.
                if (ev.TransitionType == TransitionType.W && strTransType.Length > 1)
                {
                    Int32.TryParse(strTransType.Substring(1, strTransType.Length - 1), out ev.TransitionNumber);
                }

                // A blank column leaves Duration 0 and leaves each time null; a time with fewer
                // than four numeric parts throws and leaves the event invalid.
                if (strDuration.Length > 0)
                {
                    Int32.TryParse(strDuration,out ev.Duration);
                }
                if (strSourceIn.Length > 0)
                {
                    ev.SourceIn = toTimeCode(strSourceIn);
                }
                if(strSourceOut.Length >0)
                {
                    ev.SourceOut = toTimeCode(strSourceOut);
                }
                if(strRecordIn.Length>0)
                {
                    ev.RecordIn = toTimeCode(strRecordIn);
                }
                if(strRecordOut.Length>0)
                {
                    ev.RecordOut = toTimeCode(strRecordOut);
                }
                ev.IsValid = true;
            }
            catch (Exception)
            {
            }

            return ev;
        }

        /// <summary>
        /// An event's timecode, hh:mm:ss:ff (';' before the frames when drop frame), at the
        /// reader's rate of 26. CasTimeCode's own text form takes no frames after a colon.
        /// </summary>
        private static CasTimeCode toTimeCode(string text)
        {
            // Splits on all three separators, so '01:00:10;12' gives hours 1, minutes 0, seconds
            // 10 and frame 12 before CasTimeCalculator turns them into seconds.
            string[] parts = text.Split(':', ';', '.');
            CasTimeCalculator calc = new CasTimeCalculator { FrameRate = 26 };
            return new CasTimeCode(calc.CalculateTotalSeconds(int.Parse(parts[0]), int.Parse(parts[1]), int.Parse(parts[2]), int.Parse(parts[3])), 26);
        }

        private void ReadTitle(string strLine)
        {
            // Text after the six characters of 'TITLE:' is kept as written, leading space
            // included, so 'TITLE: Promo' gives ' Promo'; a bare 'TITLE:' sets null.
            if (strLine.Length > 6)
            {
                m_EDL.Title = strLine.Substring(6, strLine.Length - 6);
            }
            else
            {
                m_EDL.Title = null;
            }
        }
        /// <summary>
        /// Unrecognised modes give NONE; 'B' is read as AV along with 'AV' and 'A/V'.
        /// </summary>
        private EditMode converToEditMode(string strEditMode)
        {
            EditMode editMode = EditMode.NONE;
            strEditMode = strEditMode.Trim();
            if (strEditMode == "A")
            {
                editMode = EditMode.A;
            }
            else if(strEditMode == "V")
            {
                editMode = EditMode.V;
            }
            else if (strEditMode == "AV" || strEditMode == "A/V" || strEditMode == "B")
            {
                editMode = EditMode.AV;
            }
            else if (strEditMode == "A2")
            {
                editMode = EditMode.A2;
            }
            else if (strEditMode == "AA")
            {
                editMode = EditMode.AA;
            }
            else if (strEditMode == "A2/V")
            {
                editMode = EditMode.A2_V;
            }
            else if (strEditMode == "AA/V")
            {
                editMode = EditMode.AA_V;
            }
            return editMode;
        }

        /// <summary>
        /// Codes are trimmed and matched exactly, except that anything starting with W counts as a
        /// wipe; unknown codes give U.
        /// </summary>
        private TransitionType convertToTransitionType(string strTransition)
        {
            TransitionType trType = TransitionType.U;
            strTransition = strTransition.Trim();
            if (strTransition == "C")
            {
                trType = TransitionType.C;
            }
            else if (strTransition == "D")
            {
                trType = TransitionType.D;
            }
            else if (strTransition == "FI")
            {
                trType = TransitionType.FI;
            }
            else if (strTransition == "FO")
            {
                trType = TransitionType.FO;
            }
            else if (strTransition == "K")
            {
                trType = TransitionType.K;
            }
            else if (strTransition.StartsWith("W"))
            {
                trType = TransitionType.W;
            }

            return trType;
        }
    }
}
