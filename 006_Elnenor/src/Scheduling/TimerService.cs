/*
 * Implements IMediaItem with fixed answers: archived, locked, selected and visible are all true,
 * the title is null, and the dates and index are their defaults. The level is 0, and TrySetLocked
 * reports success without changing anything. Refresh, Commit and the timer handler do nothing.
 */
using System;
using Media.Items;
namespace Scheduling
{
    internal class TimerService : Media.Items.IMediaItem
    {
        private System.Timers.Timer timer;

        public bool IsArchived
        {
            get { return true; }
        }

        public bool IsLocked
        {
            get { return true; }
        }

        public bool IsSelected
        {
            get { return true; }
        }

        public bool IsVisible
        {
            get { return true; }
        }

        public string Title
        {
            get { return null; }
        }

        public System.DateTime LastModified
        {
            get { return default(System.DateTime); }
        }

        public int Index
        {
            get { return default(int); }
        }

        /// <summary>
        /// Returns Index, so it is always 0. Created likewise returns LastModified, the default
        /// date.
        /// </summary>
        public int Id
        {
            get { return Index; }
        }

        public System.DateTime Created
        {
            get { return LastModified; }
        }

        /// <summary>
        /// No licence is held, so the level is 0.
        /// </summary>
        public int GetLevel()
        {
            return 0;
        }

        /// <summary>
        /// Returns true whatever is asked, and IsLocked stays true.
        /// </summary>
        public bool TrySetLocked(bool locked)
        {
            return true;
        }

        public void Refresh()
        {
        }

        private void OnTimerElapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
        }

        public void Commit()
        {
        }
    }
}
