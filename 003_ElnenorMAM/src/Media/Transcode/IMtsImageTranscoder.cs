using System;
using System.Collections.Generic;

namespace Elnenor.MAM.Media.Transcode
{
    #region Events
    /// <summary>
    /// Transcode Operation Delegates
    /// </summary>
    public delegate void ImgTranscodeStatusHandler(IMtsImageTranscoder transcoder, MtsTranscodeStatus newStatus);
    /// <summary>
    /// Progress arrives here as an int percent, while the Progress property is an untyped object.
    /// </summary>
    public delegate void ImgTranscodeProgressedHandler(IMtsImageTranscoder transcoder, int percent);
    #endregion

    /// <summary>
    /// Transcode Status
    /// </summary>
    public enum MtsTranscodeStatus { Idle, Starting, Transcoding, Cancelling, Cancelled, Completed }

    /// <summary>
    /// Transcoder'ların uygulaması gereken arayüz
    /// </summary>
    public interface IMtsImageTranscoder : IDisposable
    {
        /// <summary>
        /// Operation Status
        /// </summary>
        MtsTranscodeStatus Status { get;}
        
        /// <summary>
        /// ProgressInformation
        /// </summary>
        object Progress { get; }

        /// <summary>
        /// Source File
        /// </summary>
        string SourceFile { get; }

        /// <summary>
        /// Output File
        /// </summary>
        string OutputFile { get; }

        /// <summary>
        /// Events
        /// </summary>
        event ImgTranscodeStatusHandler StatusChanged;
        /// <summary>
        /// StatusChanged carries the new MtsTranscodeStatus. Idle is its zero value, and Cancelling
        /// is a separate state from Cancelled, so a cancel request and its completion differ.
        /// </summary>
        event ImgTranscodeProgressedHandler ProgresChanged;

        /// <summary>
        /// Transcode işleminin hangi format tipine verilebildiğini döner
        /// </summary>
        bool CanTranscode(int targetFormat);

        /// <summary>
        /// Start Operation (Optional) asynchronous
        /// </summary>
        void StartTranscode(bool asynchronous);

        /// <summary>
        /// Cancel Transcode
        /// </summary>
        void Cancel();

        /// <summary>
        /// Set Operation Parameters
        /// </summary>
        bool SetParameters(string sourceFile,string outputFile, object profile, object overlay, Dictionary<string,object> context = null);
    }
}
