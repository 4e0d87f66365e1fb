/*
 * Turns censor time ranges into an edit decision list (EDL) of the parts to keep.
 * CreateCensorsFromString parses "start:end" pairs separated by ';' into CasCensorData. CreateEDL
 * drops censors outside the range or not relevant to the edit mode, then sorts the rest by Start.
 * getCutAreas splits the range at every censor edge and gives each piece an edit mode from the
 * censor covering its midpoint. addEventsFromCutAreas writes one event for each piece whose mode
 * is not NONE, so pieces removed on every track get no event.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Elnenor.Media.EDL;
using Elnenor.Library;         

namespace Elnenor.Media
{
    public class MtsCensorHelper
    {

        /// <summary>
        /// One slice of the range between two adjacent boundaries. EditMode holds the tracks kept
        /// in that slice, and Cut is true when that mode is not NONE.
        /// </summary>
        struct CutArea
    {
        public bool Cut;
        public Elnenor.Media.EDL.EditMode EditMode;
        public double Start;
        public double End;
        public CutArea(bool cutMode, Elnenor.Media.EDL.EditMode editMode, double startPos, double endPos)
        {
            Cut = cutMode;
            EditMode = editMode;
            Start = startPos;
            End = endPos;
        }
    }

        public static List<CasCensorData> CreateCensorsFromString(string strCensorPoints, CasCensorType cenType)
        {
            List<CasCensorData> censorList = new List<CasCensorData>(2);
            if (strCensorPoints == null || strCensorPoints.Length == 0)
                return censorList;

            string[] points = strCensorPoints.Split(';');
            int num = points.Length;
            if (num != 0)
            {
                string[] apoints;
                double start = 0;
                double end = 0;
                foreach (string s in points)
                {
                    try
                    {
                        // An entry with no colon fails at apoints[1] and is dropped by the catch
                        // below.
                        apoints = s.Split(':');
                        start = Convert.ToDouble(apoints[0]);
                        end = Convert.ToDouble(apoints[1]);

                        CasCensorData censor = new CasCensorData(start, end, cenType);
                        censorList.Add(censor);
                    }
                    catch
                    {
                        // a malformed entry is skipped; the entries after it are still read
                    }
                }
            }

            return censorList;
        }

        /// <summary>
        /// Bubble sort by Start, done in place. Passes repeat until one pass makes no swap. The
        /// strict &gt; comparison leaves censors with equal Start in their original order.
        /// </summary>
        public static void SortCensors(List<CasCensorData> censorList)
        {
            if (censorList == null || censorList.Count == 0)
                return;

            if (censorList.Count > 1)
            {
                bool shouldLoop = false;
                int censorCount = censorList.Count;
                do
                {
                    shouldLoop = false;
                    {
                    CasCensorData left;
                    CasCensorData right;
                    for (int i = 0; i < censorCount - 1; i++)
                    {
                        left = censorList[i];
                        right = censorList[i + 1];
                        if (left.Start > right.Start)
                        {
                            censorList[i] = right;
                            censorList[i + 1] = left;
                            shouldLoop = true;
                        }
                    }
                    }
                } while (shouldLoop);
            }
        }

        /// <summary>
        /// Returns an empty EDL when there are no censors, or when none survive the filters below.
        /// </summary>
        public static MtsEDL CreateEDL(List<CasCensorData> censorList, double frameRate, double startPos, double endPos, EditMode editMode)
        {
            MtsEDL edl = new MtsEDL();

            if (censorList == null || censorList.Count == 0)
                return edl;

            bool incAudio = EDLUtility.IsEditModeHasAudio(editMode);
            bool incVideo = EDLUtility.IsEditModeHasVideo(editMode);
            int audioChannelCount = EDLUtility.GetAudioChannelCount(editMode);

            List<CasCensorData> realCensors = new List<CasCensorData>(censorList.Count);

            for (int i = 0; i < censorList.Count; i++)
            {
                CasCensorData censor = censorList[i];
                // Censors wholly outside startPos..endPos are skipped; the input need not be
                // ordered by Start, since sorting happens only afterwards.
                if (censor.End <= startPos)
                    continue;
                if (censor.Start >= endPos)
                    continue;

                // Audio censors are ignored when the edit mode has no audio track, and video
                // censors when it has no video track. They would not change any of the output
                // tracks.
                if (censor.CensorType == CasCensorType.Audio && !incAudio)
                    continue;

                if (censor.CensorType == CasCensorType.Video && !incVideo)
                    continue;

                realCensors.Add(censor);
            }

            int censorCount = realCensors.Count;
            if (censorCount == 0)
                return edl;

            // getIntersectedCensorType stops at the first censor that starts after the position,
            // so the list must be sorted first.
            SortCensors(realCensors);

            List<CutArea> cutAreas = getCutAreas(realCensors, startPos, endPos, editMode);

            addEventsFromCutAreas(edl, cutAreas, frameRate);

            return edl;
        }

        /// <summary>
        /// With recStart 0, recEnd 10 and censors (2,4) and (6,8), the boundaries are 0,2,4,6,8,10,
        /// giving five areas. Area [2,4] takes the first censor's type, and [4,6] takes None.
        /// </summary>
        static List<CutArea> getCutAreas(List<CasCensorData> censorList, double recStart, double recEnd, EditMode mode)
        {
            int censorCount = censorList.Count;
            List<double> postions = new List<double>(censorCount*2+2);
            postions.Add(recStart);
            for (int i = 0; i < censorCount; i++)
            {
                CasCensorData censor = censorList[i];
                postions.Add(censor.Start);
                postions.Add(censor.End);
            }
            postions.Add(recEnd);

            // A first censor starting before recStart (e.g. -1) would make a boundary before 0. It
            // is removed, so the first area starts at recStart. The next check trims a last End
            // beyond recEnd in the same way.
            if (postions[1] < postions[0])
            {
                postions.RemoveAt(1);
            }
            if (postions[postions.Count - 2] > postions[postions.Count - 1])
            {
                postions.RemoveAt(postions.Count - 2);
            }
            for (int i = 0; i < postions.Count-1; i++)
            {
                double left = postions[i];
                double right = postions[i+1];
                // For example, boundaries 2 and 2.005 are only 5 ms apart, so 2.005 is removed.
                // The i-- then compares 2 with the next boundary, so runs of close boundaries
                // collapse into one.
                if (right - left < 1.0/100)
                {// remove the area less than 1/100, 10 ms
                    postions.RemoveAt(i+1);
                    i--;
                }
            }

            List<CutArea> cutAreas = new List<CutArea>(postions.Count-1);
            for (int i = 0; i < postions.Count-1; i++)
            {
                CutArea area = new CutArea();
                area.Start = postions[i];
                area.End = postions[i + 1];
                // The midpoint decides the type because area edges touch censor edges. [2,4] has
                // midpoint 3, which lies inside censor (2,4).
                CasCensorType censorType = getIntersectedCensorType(censorList, (area.End + area.Start) / 2.0);
                area.EditMode = getEditMode(censorType, mode);
                area.Cut = (area.EditMode != EditMode.NONE);

                cutAreas.Add(area);
            }
            return cutAreas;
        }

        static List<CutArea> refineCutAreas(List<CutArea> cutAreas)
        {
            List<CutArea> newCutAreas = new List<CutArea>(cutAreas);
            return newCutAreas;
        }

        /// <summary>
        /// Returns the type of the first censor whose closed range contains pos, or None if no
        /// censor does.
        /// </summary>
        static CasCensorType getIntersectedCensorType(List<CasCensorData> censorList, double pos)
        {
            CasCensorType censorType = CasCensorType.None;
            for (int i = 0; i < censorList.Count; i++)
            {
                CasCensorData censor = censorList[i];
                if (censor.Start > pos)
                    break;
                if (pos >= censor.Start && pos <= censor.End)
                {
                    censorType = censor.CensorType;
                    break;
                }
            }
            return censorType;
        }

        /// <summary>
        /// Both removes the area entirely, and None keeps the full requested mode. Audio keeps only
        /// video (V), when the mode has video. Video clears the V flag and keeps the audio flags,
        /// when the mode has audio.
        /// </summary>
        static EditMode getEditMode(CasCensorType censorType, EditMode mode)
        {
            EditMode editMode = EditMode.NONE;
            if (censorType == CasCensorType.Both)            
                editMode = EditMode.NONE;
            else if (censorType == CasCensorType.None)
                editMode = mode;
            else if (censorType == CasCensorType.Audio)
            {
                if (EDLUtility.IsEditModeHasVideo(mode))
                    editMode = EditMode.V;
                else
                    editMode = EditMode.NONE;
            }
            else if (censorType == CasCensorType.Video)
            {
                if (EDLUtility.IsEditModeHasAudio(mode))
                    editMode = mode & ~EditMode.V;
                else
                    editMode = EditMode.NONE;
            }

            return editMode;
        }

        /// <summary>
        /// Each kept area becomes a cut event on reel "1". Its source in and out timecodes are
        /// built from the area bounds and frameRate.
        /// </summary>
        static void addEventsFromCutAreas(MtsEDL edl, List<CutArea> cutAreas, double frameRate)
        {
            for (int i = 0; i < cutAreas.Count; i++)
            {
                CutArea area = cutAreas[i];
                if (area.EditMode != EditMode.NONE)
                {
                    EDLEvent eve = new EDLEvent();
                    eve.SourceIn = new CasTimeCode(area.Start, frameRate);
                    eve.SourceOut = new CasTimeCode(area.End, frameRate);
                    eve.EditMode = area.EditMode;
                    eve.ReelName = "1";
                    eve.IsValid = true;
                    eve.TransitionType = TransitionType.C;
                    edl.Events.Add(eve);
                }
            }
        }
    }
}
