/*
 * Holds the in-memory edit decision list and the helpers that pick a reader or writer for a
 * format. MtsEDL keeps a title, reel tags and a list of EDLEvent rows. LoadFromFile and Save go
 * through EDLUtility to get an IEDLReader or IEDLWriter, and of the formats in EDLType only
 * CMX_3600 has one. CalculateRecordTimes lays the events end to end on the record timeline. The
 * EditMode helpers answer audio, video and channel questions by testing enum bits.
 */
using System;
using System.Collections.Generic;
using Elnenor.Library;
using Elnenor.Utility;

namespace Elnenor.Media.EDL
{
    #region Enums
    [Flags]
    public enum EDLType
    { 
        CMX_3600=0,
        GVG,
        SONY_9100_V2,
        Unknown
    }
    #endregion

    #region MtsEDL
    public class MtsEDL
    {
        private EDLType m_OriginalFormat;
        private string m_SourceFileName;

        /// <summary>
        /// Title that is read from, or written as, the TITLE: line.
        /// </summary>
        public string Title;
        public string WorkingDirectory;

        public List<ReelTag> Tags;
        public List<EDLEvent> Events;

        public MtsEDL()
        {
            Tags = new List<ReelTag>(1);
            Events = new List<EDLEvent>(3);
        }

        public string SourceFileName
        {
            get { return m_SourceFileName; }
            private set{m_SourceFileName = value;}
        }
        public EDLType OriginalFormat
        {
            get { return m_OriginalFormat; }
            private set {m_OriginalFormat = value;}
        }

        public static MtsEDL LoadFromFile(string fileName)
        {
            EDLType type = EDLUtility.GetEDLTypeFromFile(fileName);
            IEDLReader reader = EDLUtility.GetReaderFromType(type);
            MtsEDL edl = reader.Read(fileName);

            // The format recorded is CMX_3600 whatever type was detected, so a later Save() writes
            // CMX to the same file name.
            edl.OriginalFormat = EDLType.CMX_3600;
            edl.SourceFileName = fileName;
            return edl;
        }

        public void CalculateRecordTimes()
        { 
            // Uses a frame rate of 100 and a record start of 0 seconds.
            CalculateRecordTimes(100,0);
        }


        /// <summary>
        /// sets record times for an edl
        /// </summary>
        /// <param name="frameRate">frame rate</param>
        /// <param name="recordStart">The record Startin seconds</param>
        public void CalculateRecordTimes(double frameRate, double recordStart)
        {
            // Each event's RecordIn is the previous RecordOut, and its length is SourceOut minus
            // SourceIn in seconds. Starting at 10 s, events with source 5–8 s and 2–6 s get record
            // times 10–13 s and 13–17 s. Every event needs a non-null SourceIn and SourceOut.
            int count = Events.Count;
            EDLEvent ee;
            double recordTimeIn = recordStart;
            double recordTimeOut = recordTimeIn;

            for (int i = 0; i < count; i++)
            {
                ee = Events[i];
                ee.RecordIn = new CasTimeCode(recordTimeIn, frameRate);
                recordTimeOut = recordTimeIn+(ee.SourceOut.TotalSeconds - ee.SourceIn.TotalSeconds);
                ee.RecordOut = new CasTimeCode(recordTimeOut, frameRate);
                recordTimeIn = recordTimeOut;
            }
        }

        /// <summary>
        /// Writes back to the file and format that LoadFromFile recorded; on a list made with the
        /// constructor the name is null and the format is CMX_3600, the enum's zero value.
        /// </summary>
        public bool Save()
        {
            return Save(m_SourceFileName, m_OriginalFormat);
        }
        public bool Save(string fileName)
        {
            return Save(fileName, m_OriginalFormat);
        }

        public bool Save(string fileName,EDLType edlType)
        {
            IEDLWriter writer = EDLUtility.GetWriterFromType(edlType);
            return writer.Save(fileName, this);
        }
    }
    #endregion

    #region EDLReader
    public class EDLUtility
    {
        /// <summary>
        /// Only CMX_3600 gives a reader, and in GetWriterFromType a writer; GVG, SONY_9100_V2 and
        /// Unknown give null.
        /// </summary>
        public static IEDLReader GetReaderFromType(EDLType edlType)
        {
            IEDLReader reader=null;
            switch (edlType)
            {
                case EDLType.CMX_3600:
                    reader = new CMXReader();
                    break;
                case EDLType.GVG:
                    break;
                case EDLType.SONY_9100_V2:
                    break;
                default:
                    break;
            }
            return reader;
        }
        public static IEDLWriter GetWriterFromType(EDLType edlType)
        {
            IEDLWriter writer = null;
            switch (edlType)
            {
                case EDLType.CMX_3600:
                    writer = new CMXWriter();
                    break;
                case EDLType.GVG:
                    break;
                case EDLType.SONY_9100_V2:
                    break;
                default:
                    break;
            }
            return writer;
        }

        /// <summary>
        /// Returns Unknown for every file name without opening the file.
        /// </summary>
        public static EDLType GetEDLTypeFromFile(string fileName)
        {
            return EDLType.Unknown;
        }


        #region helpers
        public static bool IsEditModeHasAudio(EditMode mode)
        {
            // Every mode except NONE and V counts as carrying audio.
            if (mode == EditMode.NONE || mode == EditMode.V)
            {
                return false;
            }
            return true;
        }
         public static bool IsEditModeHasVideo(EditMode mode)
        {
            if ((mode & EditMode.V) == EditMode.V)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Counts how many of the A and A2 bit sets are fully present in mode, giving 0, 1 or 2.
        /// </summary>
        public static int GetAudioChannelCount(EditMode mode)
        {
            int count = 0;
            if ((mode & EditMode.A) == EditMode.A)
            {
                count++;
            }
            if ((mode & EditMode.A2) == EditMode.A2)
            {
                count++;
            }
            return count;
        }

        #endregion
    }
    #endregion

    #region EDLEvent
    public class EDLEvent
    {
        /// <summary>
        /// Set by CMXReader; false when the event line could not be parsed in full.
        /// </summary>
        public bool IsValid;
        public bool DropFrame;
        public string ReelName;
        public EditMode EditMode;
        public TransitionType TransitionType;
        public int TransitionNumber;
        /// <summary>
        /// Length in frames, as read from and written to the duration column; blank or zero means
        /// none.
        /// </summary>
        public int Duration;
        /// <summary>
        /// A time is null when its column was blank, and CMXWriter writes blanks for null.
        /// </summary>
        public CasTimeCode SourceIn;
        public CasTimeCode SourceOut;
        public CasTimeCode RecordIn;
        public CasTimeCode RecordOut;
        public bool Recorded;
    }
    #endregion
}
