using System;
using Elnenor.Library.Enums;
using Elnenor.Utility;

namespace Elnenor
{
    /// <summary>
    /// The state of a long operation: its range and position, what it is doing and on which
    /// object and server, and whether it was cancelled. It travels with archive jobs, so it is
    /// serializable and its event is not.
    /// </summary>
    [Serializable]
    public class MtsProgressArg : EventArgs
    {
        [field: NonSerialized]
        public event ProgressArgHandler Cancelled;

        public MtsProgressArg()
            : this(0, 100)
        {
        }

        public MtsProgressArg(int min, int maxValue)
        {
            Min = min;
            MaxValue = maxValue;
            Current = min;
            GUID = Guid.NewGuid().ToString();
        }

        public string GUID { get; set; }

        public int Min { get; set; }

        public int MaxValue { get; set; }

        public int Current { get; set; }

        /// <summary>
        /// The position as a percentage of the range, between 0 and 100.
        /// </summary>
        public int Percent
        {
            get
            {
                if (MaxValue <= Min)
                    return Current >= MaxValue ? 100 : 0;
                long percent = ((long)Current - Min) * 100 / ((long)MaxValue - Min);
                return (int)Math.Max(0, Math.Min(100, percent));
            }
        }

        public InfoMessage Task { get; set; }

        public InfoMessage Status { get; set; }

        public MtsInfoMessageArg Message { get; set; }

        public string Header { get; set; }

        public string ObjectName { get; set; }

        public string ServerName { get; set; }

        public object Tag { get; set; }

        public bool IsCancelled { get; set; }

        /// <summary>
        /// Moves the position forward by a step, not past the end of the range.
        /// </summary>
        public void Progress(int step)
        {
            Current = Math.Min(MaxValue, Current + step);
        }

        /// <summary>
        /// Starts the operation again from the beginning of the range.
        /// </summary>
        public void Start()
        {
            Current = Min;
            IsCancelled = false;
            Status = InfoMessage.None;
        }

        public void Finish()
        {
            Current = MaxValue;
            Status = InfoMessage.Finished;
        }

        /// <summary>
        /// Marks the operation cancelled and tells whoever listens, so it can stop its work.
        /// </summary>
        public void Cancel()
        {
            IsCancelled = true;
            Status = InfoMessage.Canceled;
            ProgressArgHandler handler = Cancelled;
            if (handler != null)
                handler(this);
        }
    }
}
