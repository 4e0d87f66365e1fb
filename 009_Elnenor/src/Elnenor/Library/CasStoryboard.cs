/*
 * Keeps an ordered list of video thumbnails together with the width, height and interval they were
 * taken with, and acts as its own enumerator so it can be walked with foreach. Thumbnails enter
 * through the constructors, Add or Copy, and leave through the removal methods or Dispose. Type
 * derives one storyboard kind from the kinds of all the thumbnails. Export writes each thumbnail's
 * image through CasThumbnailHelper.SaveToFile, either to a local folder or to an FTP location. The
 * cursor m_CurrentIndex is shared state, so every GetEnumerator call rewinds it to -1 and restarts
 * any enumeration already in progress.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using Elnenor.Library;
using Elnenor.Library.Enums;
using Elnenor.Media;
using Elnenor.Utility;
using Elnenor.MAM.Services;
using Elnenor.Extensions;
using Elnenor.Servers;

namespace Elnenor.Library
{
    [Serializable()]
    public sealed class CasStoryboard : IDisposable, System.Collections.IEnumerable, System.Collections.IEnumerator
    {
        #region Member Fields
        /// <summary>
        /// Backing list for the indexer, Count and enumeration. The List constructor stores the
        /// caller's list itself, so changes made here, Dispose included, are seen by that caller.
        /// </summary>
        private List<CasThumbnail> m_Thumbs;
        /// <summary>
        /// Enumeration cursor. The value -1 means before the first item; MoveNext advances it and
        /// Current reads at it.
        /// </summary>
        private int m_CurrentIndex;


        #endregion

        #region Constructor
        public CasStoryboard()
        {
            m_CurrentIndex = -1;
            m_Thumbs = new List<CasThumbnail>();
        }

        public CasStoryboard(List<CasThumbnail> thumbs)
        {
            m_CurrentIndex = -1;
            m_Thumbs = thumbs;
        }

        /// <summary>
        /// Casts each ArrayList element to CasThumbnail, so an element of another type throws
        /// InvalidCastException. A null ArrayList leaves m_Thumbs null.
        /// </summary>
        public CasStoryboard(ArrayList thumbs)
        {
            m_CurrentIndex = -1;
            if (thumbs == null)
            {
                m_Thumbs = null;
                return;
            }
            m_Thumbs = new List<CasThumbnail>();

            for (int index = 0; index < thumbs.Count; index++)
            {
                m_Thumbs.Add((CasThumbnail)thumbs[index]);
            }
        }
        #endregion

        #region Public Properties

        public CasThumbnail this[int index]
        {
            get { return m_Thumbs[index]; }
        }
        public int Count
        {
            get { return m_Thumbs.Count; }
        }

        /// <summary>
        /// Custom or Marker is returned only when every thumbnail has that kind, and any mix that
        /// includes Custom or Marker gives Misc. Otherwise the last thumbnail's own type is
        /// returned. For example, Custom plus Interval gives Misc and Marker alone gives Marker.
        /// Interval followed by SceneDetection gives SceneDetection, and an empty list gives
        /// TotalFrames.
        /// </summary>
        public CasStoryboardType Type
        {
            get
            {
                CasThumbnail thumb = null;
                bool hasManual = false;
                bool hasMarker = false;
                bool hasOther = false;

                for (int i = 0; i < m_Thumbs.Count; i++)
                {
                    thumb = m_Thumbs[i];

                    if (thumb.Type == CasStoryboardType.Custom)
                        hasManual = true;
                    else if (thumb.Type == CasStoryboardType.Marker)
                        hasMarker = true;
                    else
                        hasOther = true;
                }

                if (hasManual)
                {
                    if (hasOther) return CasStoryboardType.Misc;
                    if (hasMarker) return CasStoryboardType.Misc;

                    return CasStoryboardType.Custom;
                }

                if (hasMarker)
                {
                    if (hasOther) return CasStoryboardType.Misc;

                    return CasStoryboardType.Marker;
                }

                // Reached only when no thumbnail is Custom or Marker, so thumb holds the last item
                // and its type stands for the whole storyboard.
                if (thumb != null)
                    return thumb.Type;

                return CasStoryboardType.TotalFrames;
            }
        }

        /// <summary>
        /// Gets and sets the height value.
        /// </summary>
        public int Height
        {
            get;
            set;
        }

        /// <summary>
        /// Gets and sets the width value.
        /// </summary>
        public int Width
        {
            get;
            set;
        }
        /// <summary>
        /// Gets and sets the interval value.
        /// </summary>
        public double Interval
        {
            get;
            set;
        }

        #endregion

        #region Public Methods
        /// <summary>
        /// Adds a new object to the end of the list.
        /// </summary>
        /// <param name="thumb"></param>
        public void Add(object thumb)
        {
            // The as cast turns an argument that is not a CasThumbnail into a null entry instead
            // of throwing.
            m_Thumbs.Add(thumb as CasThumbnail);
        }
        /// <summary>
        /// Remove the especific object from list
        /// </summary>
        /// <param name="thumb"></param>
        public void Remove(CasThumbnail thumb)
        {
            m_Thumbs.Remove(thumb);
        }
        /// <summary>
        /// Remove at the especific poistition.
        /// </summary>
        /// <param name="index"></param>
        public void RemoveAt(int index)
        {
            m_Thumbs.RemoveAt(index);
        }
        /// <summary>
        ///  Clear items in list
        /// </summary>
        public void Clear()
        {
            m_Thumbs.Clear();
        }
        /// <summary>
        /// Clear the items in list has the spesified type.
        /// </summary>
        /// <param name="type">Source type</param>
        public void Clear(CasStoryboardType type)
        {
            // Matches are collected first and removed in a second pass, because removing from
            // m_Thumbs while the foreach walks it would throw InvalidOperationException.
            List<CasThumbnail> todel = new List<CasThumbnail>(m_Thumbs.Count);

            foreach (CasThumbnail item in m_Thumbs)
            {
                if (item.Type == type)
                    todel.Add(item);
            }

            foreach (CasThumbnail thumb in todel)
            {
                m_Thumbs.Remove(thumb);
            }
        }
        /// <summary>
        /// Copy the object
        /// </summary>
        /// <returns></returns>
        public CasStoryboard Copy()
        {
            // Each thumbnail is replaced by the result of its Clone, and Width and Height are
            // copied. Interval is not assigned here, so the copy keeps the default 0.
            CasStoryboard clonedStoryboard = new CasStoryboard();
            foreach (CasThumbnail thumb in m_Thumbs)
            {
                clonedStoryboard.Add(thumb.Clone());
            }

            clonedStoryboard.Width = this.Width;
            clonedStoryboard.Height = this.Height;

            return clonedStoryboard;
        }

        /// <summary>
        /// Takes Interval, Width and Height from the parameter object, which must not be null.
        /// </summary>
        public void SetProperties(CasStoryboardParam param)
        {
            Interval = param.Interval;
            Width = param.Width;
            Height = param.Height;
        }

        /// <summary>
        /// Maps a storyboard kind to its display text. Any value outside the six listed gives an
        /// empty string.
        /// </summary>
        public static string GetStoryboardType(CasStoryboardType type)
        {
            switch (type)
            {
                case CasStoryboardType.TotalFrames:
                    return "Total Frames";
                case CasStoryboardType.Interval:
                    return "Interval";
                case CasStoryboardType.SceneDetection:
                    return "Scene Detection";
                case CasStoryboardType.Custom:
                    return "Custom";
                case CasStoryboardType.Marker:
                    return "Marker";
                case CasStoryboardType.Misc:
                    return "Misc";
                default:
                    return "";
            }
        }


        /// <summary>
        /// Each file is named folder, separator, objName, a space, the time code passed through
        /// ReplaceInvalidChars with a space, then extension, so extension must include its dot. For
        /// example, folder C:\Out, objName Clip and extension .jpg give C:\Out\Clip followed by a
        /// space, the time code and .jpg. An FTP folder uses a forward slash and skips the
        /// directory check. The first exception ends the whole export, leaving files already
        /// written in place, and is logged only when an IApplicationInformer service is registered.
        /// </summary>
        public void Export(string folder, string objName, string extension)
        {
            try
            {
                CasThumbnail thmb = null;
                for (int i = 0; i < Count; i++)
                {
                    thmb = this[i];

                    if (!folder.StartsWithFtp())
                    {
                        if (!Directory.Exists(folder))
                        {
                            Directory.CreateDirectory(folder);
                        }
                        CasThumbnailHelper.SaveToFile(thmb.ThumbImage, folder + @"\" + objName + " " + ObmenoFileHelper.ReplaceInvalidChars(thmb.TimeCode.ToString(), ' ') + extension);
                    }
                    else
                    {
                        CasThumbnailHelper.SaveToFile(thmb.ThumbImage, folder + @"/" + objName + " " + ObmenoFileHelper.ReplaceInvalidChars(thmb.TimeCode.ToString(), ' ') + extension);
                    }
                }
            }
            catch (Exception ex)
            {
                if(ServiceLocator.GetService<IApplicationInformer>()!=null)
                {
                    ServiceLocator.GetService<IApplicationInformer>().WriteLog("CasStoryboard.Export:" + ex.Message);
                }
                
            }
        }

        #endregion
        #region IEnumerable Impl
        /// <summary>
        /// Returns the storyboard itself after rewinding, so any loops over the same storyboard at
        /// the same time share one cursor.
        /// </summary>
        public System.Collections.IEnumerator GetEnumerator()
        {
            Reset();
            return this;
        }

        public void Reset()
        {
            m_CurrentIndex = -1;
        }

        public object Current
        {
            get
            {
                // Throws when Current is read before the first MoveNext, while the cursor is still
                // -1.
                if ((m_CurrentIndex < 0) || (m_CurrentIndex > Count))
                {
                    throw new InvalidOperationException();
                }

                return m_Thumbs[m_CurrentIndex];
            }
        }

        public bool MoveNext()
        {
            // Pre-increments, so the first call moves the cursor from -1 to 0. Once it returns
            // false, the cursor stays past the end until Reset or GetEnumerator is called.
            return (++m_CurrentIndex < m_Thumbs.Count);
        }
        #endregion
        #region IDisposable Impl
        /// <summary>
        /// Nulls each slot and then empties the list. The list object itself remains, so the
        /// storyboard stays usable as an empty one, and a list passed to the constructor is also
        /// emptied for its caller.
        /// </summary>
        public void Dispose()
        {
            for (int i = 0; i < m_Thumbs.Count; i++)
            {
                m_Thumbs[i] = null;
            }

            m_Thumbs.Clear();
        }
        #endregion

    }
}
