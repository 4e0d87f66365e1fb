/*
 * Drives a Marquis server for partial file restore. IndexFile and GetFileInfo send an HTTP GET
 * with the file path and parse the body into an IndexerReport, returning null on any failure.
 * PartialRestore takes the file's start timecode from that report and writes an edit-decision XML
 * into an input folder. It then polls the server's Success and Failure output folders every two
 * seconds, for up to seven days, for a file of the same name. On success it copies the produced
 * media, matched by name, to the trim's destination and deletes the server's copy. GenerateXML and
 * FormatFrameRate turn the trim's marks and frame rate into the server's timecode and rate
 * strings.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Elnenor.Library;
using Elnenor.Library.Enums;
using Elnenor.MAM.Services;
using Elnenor.Utility;

namespace PridaRex.StorageManagement
{
    public class MarquisOperations
    {
        /// <summary>
        /// Base address; each request URL is this value, a slash, the endpoint name and the file
        /// path as the query value.
        /// </summary>
        private string ServerURI = string.Empty;

        public MarquisOperations(string serveruri)
        {
            this.ServerURI = serveruri;

        }

        /// <summary>
        /// IndexFile
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns>
        ///     IndexResult : Succeeded/Failed
        ///     FileName : Jxdemo.mxf
        ///     FileLength : 1.805668E+10
        ///     Errors
        ///     FileStartTC
        ///     VideoFormat
        ///     AudioInfo
        ///     DataSize
        ///     FileCreateTime
        ///     FileLastWriteTime
        ///     FileMD5
        /// </returns>
        public IndexerReport IndexFile(string filePath)
        {
            try
            {
                string api = "{0}/indexfile?filepath={1}";
                // Constructing a Uri makes relative or malformed paths throw, which the catch
                // turns into null; the path text itself goes into the query unchanged.
                Uri uri = new Uri(filePath);
                var request = (HttpWebRequest)HttpWebRequest.Create(string.Format(api, this.ServerURI, uri.OriginalString));
                request.Timeout = -1;
                // The response is closed so that its connection is free for the next request
                // (only two are open to one server at a time).
                using (var response = (HttpWebResponse)request.GetResponse())
                {
                    Stream RESStream = response.GetResponseStream();
                    StreamReader myStreamReader = new StreamReader(RESStream);
                    if (response.StatusCode == HttpStatusCode.OK)
                    {
                        string result = myStreamReader.ReadToEnd();
                        IndexerReport report = new IndexerReport();
                        report = report.ToObject(result);

                        return report;
                    }
                }
                return null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// GetFileInfo, Actually this API return same result as "IndexFile"
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns>
        ///     IndexResult : Succeeded/Failed
        ///     FileName : Jxdemo.mxf
        ///     FileLength : 1.805668E+10
        ///     Errors
        ///     FileStartTC
        ///     VideoFormat
        ///     AudioInfo
        ///     DataSize
        ///     FileCreateTime
        ///     FileLastWriteTime
        ///     FileMD5
        /// </returns>
        public IndexerReport GetFileInfo(string filePath)
        {
            try
            {
                if (string.IsNullOrEmpty(filePath))
                {
                    return null;
                }
                string api = "{0}/filestatus?filepath={1}";
                string tempPath = filePath;
                Uri uri = new Uri(tempPath);
                var request = (HttpWebRequest)HttpWebRequest.Create(string.Format(api, this.ServerURI, uri.OriginalString));
                // Each call uses a fresh connection and sends the request without waiting for a
                // 100-Continue reply.
                request.KeepAlive = false;
                request.ServicePoint.Expect100Continue = false;
                using (var response = (HttpWebResponse)request.GetResponse())
                {
                    Stream RESStream = response.GetResponseStream();
                    StreamReader myStreamReader = new StreamReader(RESStream);
                    if (response.StatusCode == HttpStatusCode.OK)
                    {
                        string result = myStreamReader.ReadToEnd();
                        IndexerReport report = new IndexerReport();
                        report = report.ToObject(result);
                        return report;
                    }
                }
                return null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Use Marquis API to get PFR content
        /// </summary>
        /// <param name="trimParam"></param>
        /// <returns></returns>
        public bool PartialRestore(CasTrimParamater trimParam, string contentOutput, string xmlInput, string xmlOutput)
        {
            try
            {
                IndexerReport report = GetFileInfo(trimParam.SourceLocalPath);
                if (report == null)
                    return false;
                // Any IndexResult other than the exact text Succeeded stops the restore.
                if (report.IndexResult != "Succeeded")
                    return false;


                // Remove(8, 3) cuts the three characters after hours, minutes and seconds, so
                // 10:00:00:00 becomes 10:00:00. A string shorter than eleven characters throws,
                // and the method returns false.
                CasTimeCode casTimeCode = new CasTimeCode(report.FileStartTC.Remove(8, 3));


                // The frame rate comes from the trim parameters, not from the server's report.
                casTimeCode.FrameRate = trimParam.FrameRate;
                ServiceLocator.GetService<IApplicationInformer>().WriteLog("Frame Rate: " + casTimeCode.FrameRate);

                trimParam.StartTime = casTimeCode;
                // This tick count names the XML file, the clip title and the media file searched
                // for in contentOutput, which is how both results are found later.
                trimParam.ObjectName = DateTime.Now.Ticks.ToString();
                string xml = GenerateXML(report, trimParam);

                string inputpath = xmlInput;

                // The file is named after the tick count followed by _utf8.xml inside the input
                // folder, and the same name is searched for in the output folders.
                string strOutputPath = inputpath + "\\" + trimParam.ObjectName.ToString() + "_utf8.xml";

                File.WriteAllText(strOutputPath, xml, Encoding.UTF8);

                string fileNameXML = Path.GetFileName(strOutputPath);
                bool FindResult = false;
                bool FindResultError = false;

                
                ServiceLocator.GetService<IApplicationInformer>().WriteLog("PFR will check XML result");

                // Prevent from Waiting forever: no result is looked for longer than the 7 days the
                // server keeps one
                DateTime giveUp = DateTime.Now.AddDays(7);
                while (DateTime.Now < giveUp)
                {
                    // Check Marquis server processed result, Success folder will keep for 7 days
                    string[] resultFailures = Directory.GetFiles(xmlOutput + "\\Failure");
                    foreach (string strResultSuccess in Directory.GetFiles(xmlOutput + "\\Success"))
                    {
                        // File names are compared case-insensitively.
                        if (Path.GetFileName(strResultSuccess).ToLowerInvariant() == fileNameXML.ToLowerInvariant())
                        {
                            FindResult = true;
                            break;
                        }
                    }
                    if (FindResult)
                    {
                        break;
                    }
                    // Marquis server failure folder
                    for (int i = 0; i < resultFailures.Length; i++)
                    {
                        string strResultFailure = resultFailures[i];
                        if (Path.GetFileName(strResultFailure).ToLowerInvariant() == fileNameXML.ToLowerInvariant())
                        {
                            FindResultError = true;
                            // A Failure result records UnknownError on the trim parameters and
                            // ends polling, so the method returns false.
                            trimParam.ErrorCode = CasMasError.UnknownError;
                            break;
                        }
                    }

                    if (FindResultError)
                    {
                        break;
                    }
                    Thread.Sleep(2000);
                }



                if (FindResult)
                {
                    ServiceLocator.GetService<IApplicationInformer>().WriteLog("PFR will check video file");

                    // Media is matched by file name without extension against the tick-based
                    // object name, so its extension can be anything.
                    string[] PFRFiles = Directory.GetFiles(contentOutput);
                    string CheckFileName = trimParam.ObjectName.ToLowerInvariant(); // note Trim param's object name

                    for (int i = 0; i < PFRFiles.Length; i++)
                    {
                        string PFRFullFileName = PFRFiles[i];
                        if (Path.GetFileNameWithoutExtension(PFRFullFileName).ToLowerInvariant() == CheckFileName)
                        {
                            try
                            {
                                // File.Copy does not overwrite, so an existing file at
                                // DestinationPath throws and returns false; the source is deleted
                                // only after a successful copy.
                                File.Copy(PFRFullFileName, trimParam.DestinationPath);
                                File.Delete(PFRFullFileName);
                                break;
                            }
                            catch (Exception)
                            {
                                // It's possibly that the folder is full
                                return false;
                            }
                        }
                    }
                }
                return FindResult;
            }
            catch (Exception ex)
            {
                ServiceLocator.GetService<IApplicationInformer>().WriteLog(ex.ToString());
                return false;
            }
        }

        /// <summary>
        /// Generate XML based on clip
        /// </summary>
        /// <param name="report"></param>
        /// <returns>XML string</returns>
        private string GenerateXML(IndexerReport report, CasTrimParamater trimParam)
        {
            MarquisEDL edl = new MarquisEDL();
            edl.FrameRate = FormatFrameRate(trimParam.FrameRate, (report.FileStartTC.Contains(";")));
            edl.ClipList = new ClipList();
            edl.ClipList.Clip = new Clip();

            edl.ClipList.Clip.Title = trimParam.ObjectName;

            CasTimeCode clipStartTC = trimParam.StartTime;
            // The start timecode takes the marks' frame rate before the sums; when the two marks
            // differ, mark out's rate is the one kept.
            if (clipStartTC.FrameRate != trimParam.MarkIn.FrameRate){
                clipStartTC.FrameRate = trimParam.MarkIn.FrameRate;
            }
            if (clipStartTC.FrameRate != trimParam.MarkOut.FrameRate){
                clipStartTC.FrameRate = trimParam.MarkOut.FrameRate;
            }

            CasTimeCode marquisStartTc = clipStartTC + trimParam.MarkIn;
            CasTimeCode marquisOutTc = clipStartTC + trimParam.MarkOut;

            // A semicolon in the server's start timecode marks a drop-frame source. Any dot in the
            // summed timecodes becomes a semicolon for such a source and a colon otherwise.
            if (report.FileStartTC.Contains(";")){ // Drop frame
                edl.ClipList.Clip.Start = marquisStartTc.ToString().Replace(".", ";");
                edl.ClipList.Clip.End = marquisOutTc.ToString().Replace(".", ";");
            }
            else{
                edl.ClipList.Clip.Start = marquisStartTc.ToString().Replace(".", ":");
                edl.ClipList.Clip.End = marquisOutTc.ToString().Replace(".", ":");
            }
           

            edl.ClipList.Clip.File = trimParam.SourceLocalPath;
            edl.ClipList.Clip.UID = DateTime.Now.Ticks.ToString();
            edl.ClipList.Clip.NumberVideoTracks = "1";
            edl.ClipList.Clip.NumberAudioTracks = "8";
            edl.Version = "2.0";

            return edl.ToXML();
        }

        /// <summary>
        /// Change FrameRate to Marquis Operation Frame rate format
        /// </summary>
        /// <param name="fps"></param>
        /// <param name="isDropFrame"></param>
        /// <returns></returns>
        private string FormatFrameRate(double fps, bool isDropFrame)
        {
            double frameRate = fps;
            bool isDF = isDropFrame;
            switch ((int)frameRate)
            {
                case 25:
                    return "25";
                case 29:
                    if (isDF)
                    {
                        return "DF";
                    }
                    return "NDF";

                case 50:
                    return "50";

                case 59:
                    if (isDF)
                    {
                        return "60DF";
                    }
                    return "60NDF";

                case 23:
                    if (isDF)
                    {
                        return "24DF";
                    }
                    return "24NDF";
                default:
                    return "25";
            }
        }
    }

}
