/*
 * Runs MediaInfo on a media file with a text template and turns its output into metadata items or
 * lists of related source files. The template makes MediaInfo emit lines shaped "id|type|value",
 * and one extra encryption line is appended to that output. GetInfo converts each value by field
 * id through ConvertValue, keeps the last value for each id, then adds derived items. The derived
 * items are field 8081 from 8080 and 1081, and a combined field 3100 built from a date and a start
 * timecode. The one-argument GetSourceFiles uses the built-in TEMPLATE instead, reads its
 * "Source:" lines and looks up matching .mxf files on disk next to the main file. Errors are
 * logged and partial results are returned, except in the one-argument GetSourceFiles.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MediaInfoLib;
using System.IO;
using Elnenor.MAM.Media.Metadata;
using Elnenor.MAM.Services;
using Elnenor.Library;
using System.Globalization;

namespace MediaInfoLib
{
    public class ElnenorMediaInfo
    {
        /// <summary>
        /// Parses the template output into typed items. Any exception, such as a non-numeric id or
        /// a missing template file, ends parsing and returns the items collected up to that point.
        /// </summary>
        public static IList<ObmenoFileMetadataItem> GetInfo(string templateFilePath, string mediaFilePath)
        {
            List<ObmenoFileMetadataItem> ret = new List<ObmenoFileMetadataItem>();

            try
            {
                string infoText = GetMediaInfoText(templateFilePath, mediaFilePath);
                // Blank lines from CRLF pairs are dropped, so each remaining entry is one output
                // line.
                string[] lines = infoText.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
                double fps = 25;
                foreach (var line in lines)
                {
                    int _id;
                    if (line.Contains("|"))
                    {
                        // Empty parts are removed, so a line with an empty value such as "1082|1|"
                        // has only two parts and is skipped. A value that itself contains '|'
                        // keeps only its first segment.
                        string[] parts = line.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
                        if (parts.Length >= 3)
                        {
                            _id = Convert.ToInt32(parts[0]); 
                            int _vtype = Convert.ToInt32(parts[1]);
                            string _value = parts[2];
                            // The fps passed here comes from a field 1137 line met earlier in the
                            // output, or is 25 if none came yet, so output order affects the
                            // timecode conversion of field 8083.
                            object _objValue = ConvertValue(_id, _value , fps);
                            // Removing before adding means a repeated id keeps only its last
                            // value.
                            ret.RemoveAll(t => t.FieldID == _id);
                            ret.Add(new ObmenoFileMetadataItem(_id, _vtype, _objValue));
                            if (_id == 1137)
                            {
                                fps = Convert.ToDouble(_value, CultureInfo.InvariantCulture);
                            }
                        }
                    }
                }

                bool record_endtime_exists = ret.Exists(t => t.FieldID == 8080);

                if (record_endtime_exists)
                {
                    ObmenoFileMetadataItem fld = ret.Find(t => t.FieldID == 8080);
                    // Field 8081 is derived only when 8080 is positive; ConvertValue turns an 8080
                    // value containing '/' into 0. Example: 1081 "40000" becomes 40.0 and 8080
                    // "5000000" becomes 5.0, so 8081 is 45.0.
                    if (Convert.ToDouble(fld.FieldValue) > 0)
                    {
                        ObmenoFileMetadataItem totalfps = ret.Find(t => t.FieldID == 1081);
                        if (totalfps != null)
                        {
                            ret.Add(new ObmenoFileMetadataItem(8081, fld.ValueType, Convert.ToDouble(totalfps.FieldValue) + Convert.ToDouble(fld.FieldValue)));
                        }
                    }
                }

                bool record_date_exists = ret.Exists(t => t.FieldID == 3100);
                bool record_starttime_exists = ret.Exists(t => t.FieldID == 8083);

                if (record_date_exists && record_starttime_exists)
                {
                    ObmenoFileMetadataItem fld = ret.Find(t => t.FieldID == 8083);
                    ObmenoFileMetadataItem dateFld = ret.Find(t => t.FieldID == 3100);
                    // The date is used only if ConvertValue managed to parse it; an unparsed date
                    // stays a string and no combined item is added.
                    if (dateFld.FieldValue.GetType().Name == "DateTime")
                    {
                        DateTime recordDate = (DateTime)dateFld.FieldValue;
                        TimeSpan tc = (TimeSpan)fld.FieldValue;
                        DateTime tcD = new DateTime(recordDate.Year, recordDate.Month, recordDate.Day);
                        // A zero timecode keeps the full parsed date and time. Any other timecode
                        // replaces the time of day, for example a date at 14:30 and a timecode of
                        // 10:00:00.480 give that day at 10:00:00.480.
                        if (tc.Ticks == 0)
                        {
                            tcD = recordDate;
                        }
                        // The combined item is appended after the parsed 3100 item, which stays in
                        // the list.
                        ret.Add(new ObmenoFileMetadataItem(3100, 2, tcD + tc));
                    }
                }
                else if (record_starttime_exists)
                {
                    ObmenoFileMetadataItem fld = ret.Find(t => t.FieldID == 8083);

                    // Without a recorded date, the local creation date of the media file supplies
                    // the day, and the start timecode supplies the time of day.
                    DateTime file_date = new FileInfo(mediaFilePath).CreationTime.Date; ;

                    TimeSpan tc = (TimeSpan)fld.FieldValue;
                    DateTime tcD = new DateTime(file_date.Year, file_date.Month, file_date.Day);
                    ret.Add(new ObmenoFileMetadataItem(3100, 2, tcD + tc));
                }
                return ret;
            }
            catch (Exception xx)
            {
                // Logging happens only when an informer service is registered; either way the
                // caller gets the partial list.
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                {
                    ServiceLocator.GetService<IApplicationInformer>().WriteLog("MediaGetInfo: " + mediaFilePath + "\r\n" + xx.ToString());
                }
                return ret;
            }
        }

        /// <summary>
        /// Keeps only items with id -1 or -2, in output order and without removing repeats. The fps
        /// argument does not affect these ids.
        /// </summary>
        public static List<ObmenoFileMetadataItem> GetSourceFiles(string templateFilePath, string mediaFilePath)
        {
            List<ObmenoFileMetadataItem> ret = new List<ObmenoFileMetadataItem>();
            try
            {
                string infoText = GetMediaInfoText(templateFilePath, mediaFilePath);
                string[] lines = infoText.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);

                foreach (var line in lines)
                {
                    int _id;
                    if (line.Contains("|"))
                    {
                        string[] parts = line.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
                        if (parts.Length >= 3)
                        {
                            _id = Convert.ToInt32(parts[0]);
                            if (_id == -1 || _id == -2)
                            {
                                int _vtype = Convert.ToInt32(parts[1]);
                                string _value = parts[2];
                                object _objValue = ConvertValue(_id, _value, 25); //no need fps value here so use default 25
                                ret.Add(new ObmenoFileMetadataItem(_id, _vtype, _objValue));
                            }
                        }
                    }
                }
                return ret;
            }
            catch (Exception xx)
            {
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                {
                    ServiceLocator.GetService<IApplicationInformer>().WriteLog("MediaGetInfo: " + mediaFilePath + "\r\n" + xx.ToString());
                }
                return ret;
            }
        }

        /// <summary>
        /// Unlike the overload above, exceptions from MediaInfo or from the directory scans reach
        /// the caller. Only the line parsing is guarded.
        /// </summary>
        public static List<string> GetSourceFiles(string mainFilePath)
        {
            string mi = getMediaInfoText(mainFilePath);
            List<string> _ret = new List<string>();
            _ret.Add(mainFilePath);
            try
            {
                foreach (string ln in mi.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    string _ln = ln;
                    if (_ln.StartsWith("Source:"))
                    {
                        _ln = _ln.Remove(0, 7).Replace("file:///", "").Replace("%20", " ").Replace('/', '\\').Trim();
                        _ret.Add(_ln);
                    }
                }
            }
            catch
            {
            }


            List<string> _retExisting = new List<string>();
            _retExisting.Add(mainFilePath);

            // Only file names are compared, case-insensitively, against the .mxf files in the main
            // file's folder. The main file is itself in the list, so it also counts when it is an
            // .mxf there.
            string[] _mxfFilesinMainPath = Directory.GetFiles(Path.GetDirectoryName(mainFilePath), "*.mxf", SearchOption.TopDirectoryOnly);
            int _fileCountFound = 0;
            foreach (var _file in _ret)
            {
                string _ipFile = Path.GetFileName(_file);
                for (int i = 0; i < _mxfFilesinMainPath.Length; i++)
                {
                    if (Path.GetFileName(_mxfFilesinMainPath[i]).ToLowerInvariant() == _ipFile.ToLowerInvariant())
                    {
                        _retExisting.Add(_mxfFilesinMainPath[i]);
                        _fileCountFound++;
                        break;
                    }
                }
            }

            // If not every listed name was found beside the main file, the immediate subfolders
            // are searched too, but not deeper levels.
            if (_ret.Count != _fileCountFound)
            {
                foreach (string _subFolderPath in Directory.GetDirectories(Path.GetDirectoryName(mainFilePath), "*.*"
                    , SearchOption.TopDirectoryOnly))
                {
                    _mxfFilesinMainPath = Directory.GetFiles(_subFolderPath, "*.mxf", SearchOption.TopDirectoryOnly);

                    foreach (var _file in _ret)
                    {
                        string _ipFile = Path.GetFileName(_file);
                        for (int i = 0; i < _mxfFilesinMainPath.Length; i++)
                        {
                            if (Path.GetFileName(_mxfFilesinMainPath[i]).ToLowerInvariant() == _ipFile.ToLowerInvariant())
                            {
                                _retExisting.Add(_mxfFilesinMainPath[i]);
                                _fileCountFound++;
                                break;
                            }
                        }
                        // Once the found count matches the number of listed names, scanning of
                        // this subfolder's names stops.
                        if (_ret.Count == _fileCountFound)
                        {
                            break;
                        }
                    }
                }
            }
            
            return _retExisting; 
        }

        /// <summary>
        /// The verbatim parts keep "\r\n" as a literal escape inside the template for MediaInfo to
        /// expand. The plain "\r\n" strings are real line breaks that separate the General, Video
        /// and Audio sections.
        /// </summary>
        private const string TEMPLATE = @"General;Format:%Format%\r\n;"
            + "\r\n"
            + @"Video;VideoFormat:%Format%\r\n"
            + @"FormatProfile:%Format_Profile%\r\n"
            + @"CommercialFormat:%Format_Commercial_IfAny%\r\n"
            + @"FrameRate:%FrameRate%\r\n"
            + @"Duration:%Duration%\r\n"
            + @"Width:%Width%\r\n"
            + @"WidthOriginal:%Width_Orginal%\r\n"
            + @"Height:%Height%\r\n"
            + @"HeightOriginal:%Height_Original%\r\n"
            + @"BitRate:%BitRate%\r\n"
            + @"AspectRatio:%AspectRatio/String%\r\n"
            + @"Source:%Source%\r\n"
            + "\r\n"
            + @"Audio;Source:%Source%\r\n";

        private static string getMediaInfoText(string mainFilePath)
        {
            return GetMediaInfoTextWithTemplate(TEMPLATE, mainFilePath);
        }

        public static string GetMediaInfoText(string templateFilePath, string mediaFilePath)
        {
            // A null or empty path falls back to MAM.csv in the working folder. File.ReadAllText
            // throws if that file does not exist.
            if (string.IsNullOrEmpty(templateFilePath))
            {
                templateFilePath = Path.Combine(CasServersStatics.WORKING_PATH, "MAM.csv");
            }
            string templateText = File.ReadAllText(templateFilePath);
            return GetMediaInfoTextWithTemplate(templateText, mediaFilePath);
        }
        
        public static string GetMediaInfoTextWithTemplate(string templateText, string mediaFilePath)
        {
            string _ret = "";

            using (MediaInfo mi = new MediaInfo())
            {
                mi.Open(mediaFilePath);
                // Encryption is read from the first video stream before the Inform option is set.
                // It is then appended as "1935|1|True" or "1935|1|False", so GetInfo parses it
                // like any template line.
                string _isEncrypted = mi.Get(StreamKind.Video, 0, "Encryption");
                mi.Option
                    ("Inform", templateText);
                _ret = mi.Inform();
                _ret += "\r\n1935|1|" + ((_isEncrypted == "Encrypted") ? true : false).ToString();
            }
            return _ret;
        }

        /// <summary>
        /// Returns a typed value for the ids it knows. Anything else, including known ids whose
        /// value matches none of the listed cases, is returned as the raw string.
        /// </summary>
        private static object ConvertValue(int id, string value, double fps)
        {
            if (id == 1081 || id == 1079 || id == 1080)
            {
                // These fields arrive in milliseconds and are returned in seconds, e.g. 40000
                // becomes 40.0. Parsing uses the invariant culture.
                double tmpD = Convert.ToDouble(value, CultureInfo.InvariantCulture);
                tmpD = tmpD / 1000.0;
                return tmpD;
            }
            // Divided by 1000 in the same way as the fields above.
            if (id == 1136 || id == 1122)
            {
                double tmpD = Convert.ToDouble(value, CultureInfo.InvariantCulture);
                tmpD = tmpD / 1000.0;
                return tmpD;
            }
            if (id == 8080)
            {
                // A value containing '/' yields 0 instead of being parsed. Other values are
                // divided by one million.
                if (value.ToString().Contains("/"))
                {
                    return 0d;
                }
                double tmp = Convert.ToDouble(value, CultureInfo.InvariantCulture);
                tmp = tmp / 1000000;
                return tmp;
            }
            if (id == 1137)
            {
                double tmpFPS = Convert.ToDouble(value, CultureInfo.InvariantCulture);
                return tmpFPS;
            }
            if (id == 1800)
            {
                if (value == "Bottom Field First")
                {
                    return "BottomField";
                }
                else if(value == "Top Field First")
                {
                    return "TopField";
                }
            }
            // Only the listed ratio strings are mapped, for example "0.5625" becomes "9:16". Other
            // ratios stay as the raw text.
            if (id == 1082)
            {
                if(value.ToString() == "1.222")
                {
                     return "11:9";
                }
                else  if(value.ToString() == "0.563")
                {
                     return "9:16";
                }
                else if (value.ToString() == "0.562")
                {
                     return "9:16";
                }
                else if (value.ToString() == "0.5625")
                {
                     return "9:16";
                }
                else if (value.ToString() == "0.800")
                {
                     return "4:5";
                }
            }
            if(id == 1802)
            {
                // A ';' in the value gives true. Without one, the raw string is returned, not
                // false.
                if(value.ToString().Contains(";"))
                {
                    return true;     
                }
            }
            if (id == 8083)
            {
                string total = value.ToString();
                // Expects a timecode shaped "HH:MM:SS;FF" or "HH:MM:SS:FF". The two frame digits
                // sit at positions 9 and 10, and the first eight characters hold the time.
                string strFrameNumber = total.Substring(9, 2);
                total = total.Replace(";", ":");
                total = total.Substring(0, 8);
                int nFrameNumber = Convert.ToInt32(strFrameNumber);

                CasTimeCode _tc = new CasTimeCode(total);

                DateTime nrt = new DateTime();
                // Converts frames to seconds with the given fps, for example 12 frames at 25 fps
                // adds 0.48 s, so "10:00:00;12" gives 10:00:00.480.
                nrt = nrt.AddSeconds(nFrameNumber * (1.0 / fps));

                return (_tc.Time + nrt.TimeOfDay);

            }

            if (id == 3100)
            {
                DateTime _tmp = DateTime.Now;
                // The first attempt parses with the current culture.
                bool blnParsed = DateTime.TryParse(value, out _tmp);
                if (blnParsed)
                {
                    return _tmp;
                }
                else
                {
                    string thedate = value.ToString();
                    if (thedate.Contains("UTC"))
                    {
                        // The fallback strips the "UTC" marker and shifts the time by the local
                        // offset at the current moment. For example, with a +2 hour offset a
                        // parsed 08:00 becomes 10:00.
                        thedate = thedate.Replace("UTC ", "");
                        thedate = thedate.Replace(" UTC", "");
                        blnParsed = DateTime.TryParse(thedate, out _tmp);
                        if (blnParsed)
                        {
                            return _tmp + TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now);
                        }
                    }
                }
            }
            return value;
        }
    }
}
