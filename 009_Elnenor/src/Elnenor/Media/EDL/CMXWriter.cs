/*
 * Writes an MtsEDL as a CMX 3600 text file. Save stores the list, then creates or overwrites the
 * file. It writes a header (an optional title, a fixed REM line and a frame mode line), then one
 * fixed-column line per event, built piece by piece in a reused StringBuilder. The columns match
 * those CMXReader reads, as long as each field fits its width. Any exception while writing makes
 * Save return false; the writer is closed either way.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Elnenor.Library;
using System.IO;

namespace Elnenor.Media.EDL
{
    public class CMXWriter : IEDLWriter
    {
        #region data members
        MtsEDL m_EDL;
        #endregion
        #region IEDLWriter

        public EDLType EDLType
        {
            get
            {
                return EDLType.CMX_3600;
            }
        }

        public bool Save(string fileName,MtsEDL edl)
        {
            // Kept in a field so the header and event helpers can read it without parameters.
            m_EDL=edl;

            StreamWriter writer = null;
            Stream stream = null;
            bool ret = true;
            try 
            {
                stream = new FileStream(fileName, FileMode.Create, FileAccess.Write);
                writer = new StreamWriter(stream);

                writeHeader(writer);
                writeEvents(writer);

            }
            catch
            {
                ret = false;
            }
            finally
            {
                if (writer != null)
                {
                    writer.Close();
                }
            }
            return ret;
        }
        #endregion

        private void writeHeader(StreamWriter writer)
        {
            if( !string.IsNullOrEmpty(m_EDL.Title))
            {
                writer.WriteLine("TITLE:"+m_EDL.Title);
            }

            writer.WriteLine("REM: Created by Elnenor MAM");
            // The frame mode is always written as non-drop; the events' DropFrame flags are not
            // consulted.
            writer.WriteLine("FCM: NON-DROP FRAME");
        }

        private void writeEvents(StreamWriter writer)
        {
            int eventCount = m_EDL.Events.Count;
            EDLEvent evData;
            StringBuilder curLine = new StringBuilder(90);

            for (int i = 0; i < eventCount; i++)
            {
                evData = m_EDL.Events[i];
                
                // Events are numbered by their zero-based position, so the first line is written
                // as 000.
                addEventNum(i,curLine);
                addReelName(evData.ReelName,curLine);
                addEditMode(evData.EditMode,curLine);
                addTransition(evData.TransitionType,evData.TransitionNumber,curLine);
                addDuration(evData.Duration,curLine);
                addTimeCode(evData.SourceIn,curLine);
                addTimeCode(evData.SourceOut,curLine);
                addTimeCode(evData.RecordIn,curLine);
                addTimeCode(evData.RecordOut,curLine);

                writer.WriteLine(curLine.ToString());
                // Cleared instead of recreated, so the same 90-character buffer serves every line.
                curLine.Remove(0,curLine.Length);
            }
        }
        private void addEventNum(int num,StringBuilder line)
        {
            // Padded to three digits: 7 gives '007' and 42 gives '042'; 1000 or more writes four
            // digits and pushes every later column right.
            if (num < 10)
            {
                line.Append("00"+num.ToString());
            }
            else if (num < 100)
            {
                line.Append("0"+num.ToString());
            }
            else
            {
                line.Append(num.ToString());
            }
            // The reel name starts in column 6, two blanks after the number, where the reader
            // takes it.
            line.Append(' ');
        }
        private void addReelName(string name,StringBuilder line)
        {
            // A space, then the name padded to 8 characters, fills columns 5–12; a longer name is
            // written whole and shifts every later column.
            line.Append(" "+name);
            if (name.Length < 8)
            {
                line.Append(' ', (8 - name.Length));
            }
        }

        private void addEditMode(EditMode editMode,StringBuilder line)
        {
            // Enum names use '_' where the text has '/', so A2_V is written as 'A2/V', which the
            // reader maps back.
            string strEditMode = editMode.ToString().Replace('_','/');
            line.Append(" "+strEditMode);
            if (strEditMode.Length < 5)
            {
                line.Append(' ', (5 - strEditMode.Length));
            }
        }

        private void addTransition(TransitionType trans, int transNum, StringBuilder line)
        {
            string strTr = trans.ToString();
            if (trans == TransitionType.W)
            {
                // Wipes get a zero and their number appended: number 1 gives 'W01', and 12 gives
                // 'W012'.
                strTr += "0" + transNum.ToString();
            }
             line.Append(" "+strTr);
             if (strTr.Length < 4)
             {
                 line.Append(' ', (4 - strTr.Length));
             }
        }
        private void addDuration(int frames, StringBuilder line)
        {
            // A zero or negative duration leaves the column blank (a space and three blanks).
            if (frames <= 0)
            {
                line.Append(' ', 4);
                return;
            }

            // Three digits with leading zeros: 5 gives ' 005' and 120 gives ' 120'.
            if (frames < 10)
            {
                line.Append(" 00" + frames.ToString());
            }
            else if (frames < 100)
            {
                line.Append(" 0" + frames.ToString());
            }
            else
            {
                line.Append(" " + frames.ToString());
            }
        }
        private void addTimeCode(CasTimeCode tc, StringBuilder line)
        {
            // A missing time leaves 12 blanks: the separator plus an 11-character timecode field.
            if(tc==null)
            {
                line.Append(' ',12);
                return;
            }
            line.Append(" "+tc.ToString());
            // Changes a '.' three characters from the end into ':', so a text form ending in '.ff'
            // is written as ':ff'; any other character in that spot is left alone.
            line.Replace('.', ':', line.Length-3, 1);
        }
    }
}
