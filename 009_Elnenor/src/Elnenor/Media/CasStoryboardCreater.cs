/*
 * Turns a media file into thumbnails through a frame extractor that
 * IStoryboardFrameExtractorFactory, looked up in ServiceLocator, creates for each call.
 * CreateThumbnail takes one frame and returns it. CreateStoryboard gathers every frame the
 * extractor raises into a CasStoryboard and returns it. GetStoryBoard passes each frame on through
 * OnSample and ends with OnFinished. Files whose Tag is an MP3 CasObject read embedded pictures
 * instead, and image-sequence objects go through ImageSequenceFile. The current extractor, the
 * parameters and the storyboard being filled sit in instance fields that the frame handlers and
 * StopCreating read, so two calls running at once on one instance would overwrite each other's
 * state.
 */
using System;

using System.IO;
using System.Drawing;
using System.Windows.Forms;

using Elnenor.MAM.Media.AudioVideo;

using Elnenor.Library;

using Elnenor.Library.Enums;
using Elnenor.MAM.Services;
using Elnenor.Utility;


namespace Elnenor.Media
{
    public class CasStoryboardCreater
    {

        /// <summary>
        /// Pixel size that CreateThumbnail asks the extractor for; the storyboard methods take
        /// their sizes from the parameter object instead.
        /// </summary>
        private int m_intDefaultThumbWidth=CasStatics.Default_Thumb_Width;
        private int m_intDefaultThumbHeight=CasStatics.Default_Thumb_Width;
        /// <summary>
        /// Start point for CreateThumbnail in TimeSpan ticks of 100 ns each; zero or less takes the
        /// frame from the start.
        /// </summary>
        private long m_DefaultThumbOffset = CasStatics.Default_Thumb_Offset;


        /// <summary>
        /// Both events pass null as sender; OnSample carries one CasThumbnail as its argument, and
        /// OnFinished passes null for both arguments.
        /// </summary>
        public event OnStoryboardEventHandler OnSample;
        public event OnStoryboardEventHandler OnFinished;

        public delegate void OnStoryboardEventHandler(object sender, object EventArg);

        

        public int DefaultThumbWidth
        {
            get { return m_intDefaultThumbWidth; }
            set { m_intDefaultThumbWidth = value; }
        }

        public int DefaultThumbHeight
        {
            get { return m_intDefaultThumbHeight; }
            set { m_intDefaultThumbHeight = value; }
        }

        public long DefaultThumbOffset
        {
            get { return m_DefaultThumbOffset; }
            set { m_DefaultThumbOffset = value; }
        }

        /// <summary>
        /// Returns null in several cases: the file is missing, no factory or extractor can be had,
        /// a DNxHD file gives a play path without '&gt;', the extractor's Create returns false, or
        /// anything throws. A thrown message is logged when an IApplicationInformer is registered.
        /// The finally block disposes the extractor in every case.
        /// </summary>
        public CasThumbnail CreateThumbnail(string path, int quality, bool IsEncrypted, string key)
        {
            if (!File.Exists(path))
            {
                return null;
            }

            CasThumbnail thumb = null;
            IStoryboardFrameExtractorFactory StaticFactory = ServiceLocator.GetService<IStoryboardFrameExtractorFactory>();
            if (StaticFactory == null)
            {
                return null;
            }
            IStoryboardFrameExtractor StaticStoryBoard = StaticFactory.CreateNew();
            if (StaticStoryBoard == null)
            {
                return null;
            }
            try
            {
                // The extractor opens the play path, not the file path; for a DNxHD file that path
                // must contain '>' or no thumbnail is made.
                string playUrl = DNxHDFile.GetPlayPath(path);
                if (DNxHDFile.IsDNxHD(path) && !playUrl.Contains(">"))
                {
                    return null;
                }
                else
                {
                    string oldExt = MtsMediaFileOperations.GetOldExtension(path);
                    // One sample, no interval, an empty frame list and a frame rate of 0 ask the
                    // extractor for a single frame at _in with no out point.
                    int samples = 1;
                    int w = this.m_intDefaultThumbWidth;
                    int h = this.m_intDefaultThumbHeight;
                    int[] frames = new int[]{};
                    double frameRate = 0f;
                    double _in = 0;
                    if (m_DefaultThumbOffset > 0)
                    {
                        // Converts ticks to seconds: an offset of 50,000,000 ticks gives _in =
                        // 5.0.
                        _in = new TimeSpan(m_DefaultThumbOffset).TotalSeconds;
                    }
                    if (StaticStoryBoard.Create(playUrl, oldExt, 0, samples, frames, w, h, frameRate, _in, 0, IsEncrypted, key))
                    {
                        // Frame 0 is the only frame asked for; quality is passed straight to
                        // CasThumbnail.
                        thumb = new CasThumbnail(StaticStoryBoard.GetFrame(0), quality);
                        return thumb;
                    }
                }
            }
            catch(System.Exception x){
                if(ServiceLocator.GetService<IApplicationInformer>() != null)
                ServiceLocator.GetService<IApplicationInformer>().WriteLog("CreateThumbnail Failed: "+x.Message+"Path = "+path);
            }
            finally
            {
                if (StaticStoryBoard != null)
                {
                    StaticStoryBoard.Dispose();
                    StaticStoryBoard = null;
                }
            }
            return thumb;
        }

        /// <summary>
        /// Extractor of the storyboard call under way. CreateStoryboard and GetStoryBoard set it
        /// and null it in their finally blocks, so StopCreating and Dispose only reach it while
        /// Create is running.
        /// </summary>
        IStoryboardFrameExtractor m_StaticStoryBoard;

        /// <summary>
        /// Set by Dispose and by a thread abort in GetStoryBoard; once it is true, Dispose does
        /// nothing more.
        /// </summary>
        bool m_blnDisposing = false;

        /// <summary>
        /// Parameters of the last storyboard call; the frame handlers read Type and SampleCount
        /// from it to type each thumbnail.
        /// </summary>
        CasStoryboardParam m_storyParam;

        /// <summary>
        /// Storyboard that CreateStoryBoard_OnSample appends to and CreateStoryboard returns; each
        /// such call replaces it with a new one at its start.
        /// </summary>
        CasStoryboard m_CasStoryBoard;

        /// <summary>
        /// Cancel reaches the extractor only while a CreateStoryboard or GetStoryBoard call is
        /// inside Create; at other times the field is null and nothing happens.
        /// </summary>
        public void StopCreating()
        {
            if (m_StaticStoryBoard != null)
            {
                m_StaticStoryBoard.Cancel();
            }
        }

        /// <summary>
        /// Adds or removes the handlers that forward frames and the end signal to this class's
        /// events. Removing with a new delegate works because delegates compare equal by target and
        /// method.
        /// </summary>
        private void registerToEvents(bool register){
            if (register)
            {
                m_StaticStoryBoard.FrameReady += new StoryboardFrameHandler(m_StaticStoryBoard_OnSample);
                m_StaticStoryBoard.Finished += new Action(m_StaticStoryBoard_OnFinish);
            }
            else
            {
                m_StaticStoryBoard.FrameReady -= new StoryboardFrameHandler(m_StaticStoryBoard_OnSample);
                m_StaticStoryBoard.Finished -= new Action(m_StaticStoryBoard_OnFinish);
            }
        }

        /// <summary>
        /// Returns null for a null path, a missing file, or a missing factory or extractor. For MP3
        /// objects it returns GetStoryboardFromMP3's result, which is always null, so their frames
        /// arrive only through OnSample.
        /// </summary>
        public CasStoryboard CreateStoryboard(CasStoryboardParam param)
        {
            if (param.FilePath == null)
            {
                return null;
            }

            FileInfo fi = new FileInfo(param.FilePath);
            if (!fi.Exists)
            {
                return null;
            }
            // 'as' leaves obj null when Tag is not a CasObject, so such files take the plain
            // extractor path.
            CasObject obj = param.Tag != null ? param.Tag as CasObject : null;
            if (obj != null && obj.AssetFormat == CasFormat.MP3)
            {
                return this.GetStoryboardFromMP3(param);
            }

            if (obj != null && obj.AssetType == CasObjectType.Sequence)
            {
                MtsImageSequenceStoryboardParam seqSBParam = new MtsImageSequenceStoryboardParam();
                seqSBParam.Obj = obj;
                seqSBParam.Path = param.FilePath;
                seqSBParam.StoryboardParam = param;
                seqSBParam.ThumbnailOptions = new MtsThumbnailOptions();
                // Sequence thumbnails use a fixed quality of 50 here.
                seqSBParam.ThumbnailOptions.Quality = 50;

                return this.GetStoryboardFromSequence(seqSBParam);
            }
            // Reset before the extractor starts, so CreateStoryBoard_OnSample adds into a fresh
            // storyboard and reads this call's parameters.
            m_CasStoryBoard = new CasStoryboard();
            m_storyParam = param;
            
            IStoryboardFrameExtractorFactory StaticFactory = ServiceLocator.GetService<IStoryboardFrameExtractorFactory>();
            if (StaticFactory == null)
            {
                return null;
            }
            // Any exception is swallowed, and the frames collected so far are still returned.
            try
            {
                m_StaticStoryBoard = StaticFactory.CreateNew();
                if (m_StaticStoryBoard == null)
                {
                    return null;
                }
                // Only FrameReady is wired here, not Finished, so this method raises neither
                // OnSample nor OnFinished; frames collect in m_CasStoryBoard instead.
                m_StaticStoryBoard.FrameReady += new StoryboardFrameHandler(CreateStoryBoard_OnSample);

                string playUrl = DNxHDFile.GetPlayPath(fi.FullName);
                string oldExt = MtsMediaFileOperations.GetOldExtension(fi.FullName);
                int samples = param.SampleCount;
                double interval = param.Interval;
                int w = param.Width;
                int h = param.Height;
                int[] frames = param.Frames;
                double frameRate = param.FrameRate;
                double _in = param.In;
                #region Encrypted media
                // The out point is passed as 0 and the Create result is not checked; the caller
                // gets whatever frames were added before Create returned.
                m_StaticStoryBoard.Create(playUrl, oldExt, interval, samples, frames, w, h, frameRate, _in, 0, param.IsEncrypted, param.Key);
                #endregion
            }
            catch (System.Exception x)
            {
            }
            finally
            {
                if (m_StaticStoryBoard != null)
                {
                    // The handler is removed before disposing, so later frames are no longer added
                    // to the storyboard being returned.
                    m_StaticStoryBoard.FrameReady -= new StoryboardFrameHandler(CreateStoryBoard_OnSample);
                    m_StaticStoryBoard.Dispose();
                    m_StaticStoryBoard = null;
                }
            }

            return this.m_CasStoryBoard;
        }
        /// <summary>
        /// Event-driven form of CreateStoryboard: frames arrive through OnSample, and the end comes
        /// through OnFinished, raised by the extractor's Finished or by the catch blocks. A null
        /// path, a missing file, a file still open for writing, or no factory or extractor returns
        /// without raising either event.
        /// </summary>
        public void GetStoryBoard(CasStoryboardParam param)
        {
            if (param.FilePath == null)
            {
                return;
            }

            FileInfo fi = new FileInfo(param.FilePath);
            if (fi.Exists)
            {
                if (MtsFileHelper.FileIsOpenInWriteMode(fi.FullName))
                {
                    return;
                }
                // Stored before branching, so the frame handlers see this call's Type and
                // SampleCount.
                m_storyParam = param;
                CasObject obj = param.Tag != null ? param.Tag as CasObject : null;
                if (obj != null && obj.AssetFormat == CasFormat.MP3)
                {
                    GetStoryboardFromMP3(param);
                    return;
                }
                if (obj != null && obj.AssetType == CasObjectType.Sequence)
                {
                    MtsImageSequenceStoryboardParam seqSBParam = new MtsImageSequenceStoryboardParam();
                    seqSBParam.Obj = obj;
                    seqSBParam.Path = param.FilePath;
                    seqSBParam.StoryboardParam = param;
                    seqSBParam.ThumbnailOptions = new MtsThumbnailOptions();
                    seqSBParam.ThumbnailOptions.Quality = 50;

                    GetStoryboardFromSequence(seqSBParam);

                    return;
                }

                IStoryboardFrameExtractorFactory StaticFactory = ServiceLocator.GetService<IStoryboardFrameExtractorFactory>();
                if (StaticFactory == null)
                {
                    return;
                }
                try
                {
                    m_StaticStoryBoard = StaticFactory.CreateNew();
                    if (m_StaticStoryBoard == null)
                    {
                        return;
                    }
                    this.registerToEvents(true);

                    // Any type but Auto replaces the Frames array on the caller's own parameter
                    // object with an empty one, so only Auto runs pass explicit frame numbers to
                    // the extractor.
                    if (param.Type != CasStoryboardType.Auto)
                    {
                        param.Frames = new int[]{};
                    }

                    string playUrl = DNxHDFile.GetPlayPath(fi.FullName);
                    string oldExt = MtsMediaFileOperations.GetOldExtension(fi.FullName);
                    int samples = param.SampleCount;
                    double interval = param.Interval;
                    int w = param.Width;
                    int h = param.Height;
                    double _in = param.In;
                    double _out = param.Out;
                    int[] frames = param.Frames;
                    double frameRate = param.FrameRate;
                    #region Encrypted media
                    m_StaticStoryBoard.Create(playUrl, oldExt, interval, samples, frames, w, h, frameRate, _in, _out, param.IsEncrypted, param.Key);
                    #endregion
                }
                catch (System.Threading.ThreadAbortException x)
                {
                    m_blnDisposing = true;
                    if (this.OnFinished != null)
                    {
                        this.OnFinished(null, null);
                    }
                }
                catch (System.Exception x)
                {
                    if (this.OnFinished != null)
                    {
                        this.OnFinished(null, null);
                    }
                }
                finally
                {
                    if (m_StaticStoryBoard != null)
                    {
                        m_StaticStoryBoard.Dispose();
                        m_StaticStoryBoard = null;
                    }
                }
            }
        }

        /// <summary>
        /// Raises OnSample with a clone of each thumbnail, then raises OnFinished even when
        /// ImageSequenceFile returns null. It returns the storyboard itself, so listeners receive
        /// clones rather than its own items.
        /// </summary>
        public CasStoryboard GetStoryboardFromSequence(MtsImageSequenceStoryboardParam seqSBParam)
        {
            CasStoryboard sb = ImageSequenceFile.GetStoryboard(seqSBParam);
            if (sb != null)
            {
                for (int idx = 0; idx < sb.Count; ++idx)
                {
                    // The handler is copied into a local before the null check, so an unsubscribe
                    // between the check and the call cannot leave a null delegate to invoke.
                    OnStoryboardEventHandler onSample = this.OnSample;
                    if (onSample != null)
                    {
                        CasThumbnail data = sb[idx].Clone();
                        if (data != null)
                        {
                            onSample(null, data);
                        }
                    }
                }
            }

            if (this.OnFinished != null)
            {
                this.OnFinished(null, null);
            }

            return sb;
        }
        /// <summary>
        /// Reads pictures embedded in an MP3 and reports each one through OnSample, with the end
        /// through OnFinished by way of m_StaticStoryBoard_OnFinish. It returns null on every path,
        /// so results exist only as events. A non-.mp3 extension (compared in lower case), or no
        /// factory or reader, returns before any event.
        /// </summary>
        public CasStoryboard GetStoryboardFromMP3(CasStoryboardParam param)
        {
            if (param.FileExtension.ToLower() != ".mp3")
            {
                return null;
            }
            IStoryboardFrameExtractorFactory f = ServiceLocator.GetService<IStoryboardFrameExtractorFactory>();
            if (f == null)
            {
                return null;
            }
            IEmbeddedThumbnailsReader reader = f.CreateEmbeddedReaderFor(param.FilePath);
            if (reader == null)
            {
                return null;
            }
            try
            {
                reader.FrameReady += (Image frame, double _frameRate, double _position) =>
                {
                    // Embedded pictures get no timecode here; the frame rate and position the
                    // reader supplies are not used.
                    CasThumbnail data = new CasThumbnail(frame);

                    OnStoryboardEventHandler onSample = this.OnSample;
                    if (onSample != null)
                    {
                        CasThumbnail _data = data;
                        if (_data != null)
                        {
                            onSample(null, _data);
                        }
                    }
                };
                reader.Finished += this.m_StaticStoryBoard_OnFinish;
                // Exceptions from reading are swallowed, and the finally block disposes the reader
                // whatever happens.
                reader.ReadAll();
            }
            catch (System.Exception x)
            {
            }
            finally
            {
                reader.Dispose();
            }
            return null;
        }

        /// <summary>
        /// Runs its body only once; a failure while disposing the extractor is ignored, and the
        /// field is cleared anyway.
        /// </summary>
        public void Dispose()
        {
            if (!m_blnDisposing)
            {
                m_blnDisposing = true;
                if (m_StaticStoryBoard != null)
                {
                    try
                    {
                        m_StaticStoryBoard.Dispose();
                    }
                    catch { }
                    m_StaticStoryBoard = null;
                }
            }
        }

        /// <summary>
        /// FrameReady handler for GetStoryBoard: wraps the frame with a timecode built from
        /// position and frame rate, marks it as coming from a storyboard and forwards it through
        /// OnSample.
        /// </summary>
        private void m_StaticStoryBoard_OnSample(System.Drawing.Image frame, double _frameRate, double _position)
        {
            CasThumbnail TestImage = new CasThumbnail(frame, new CasTimeCode(_position, _frameRate));
            TestImage.FromStoryboard = true;

            // Uploading runs keep the thumbnail's own type; otherwise SampleCount 0 marks it
            // Proxy, and any other count, for example 10, marks it Storyboard.
            if (m_storyParam.Type != CasStoryboardType.Uploading)
            {
                if (m_storyParam.SampleCount == 0)
                {
                    TestImage.Type = CasStoryboardType.Proxy;
                }
                else
                {
                    TestImage.Type = CasStoryboardType.Storyboard;
                }
            }
            if (OnSample != null)
            {
                OnSample(null, TestImage);
            }
        }


        /// <summary>
        /// FrameReady handler for CreateStoryboard: types the frame by the same rule as
        /// m_StaticStoryBoard_OnSample but leaves FromStoryboard unset, and appends the frame to
        /// m_CasStoryBoard instead of raising an event.
        /// </summary>
        private void CreateStoryBoard_OnSample(System.Drawing.Image frame, double _frameRate, double _position)
        {
            CasThumbnail TestImage = new CasThumbnail(frame, new CasTimeCode(_position, _frameRate));
            if (m_storyParam.Type != CasStoryboardType.Uploading)
            {
                if (m_storyParam.SampleCount == 0)
                {
                    TestImage.Type = CasStoryboardType.Proxy;
                }
                else
                {
                    TestImage.Type = CasStoryboardType.Storyboard;
                }
            }
            m_CasStoryBoard.Add(TestImage);
        }


        /// <summary>
        /// Finished handler for both the extractor and the MP3 reader.
        /// </summary>
        void m_StaticStoryBoard_OnFinish()
        {
            if (OnFinished != null)
            {
                OnFinished(null, null);
            }
        }
    }
}
