/*
 * Pairs a string with a flag that says whether the string is a label or a key. FromLabel sets the
 * flag to true and FromKey sets it to false; both throw ArgumentOutOfRangeException on null,
 * including when the argument is omitted.
 */
using System;

namespace Results
{
    internal struct DisplayToken
    {
        bool _isLabel; 
        string _label;

        public bool IsLabel()
        {
            return _isLabel;
        }

        private void SetIsLabel(bool value)
        {
            _isLabel = value;
        }

        public string Label()
        {
            return _label;
        }

        private void SetLabel(string value)
        {
            _label = value;
        }

        /// <summary>
        /// The public constructor does no null check, and default(DisplayToken) gives IsLabel false
        /// with a null label.
        /// </summary>
        public DisplayToken(bool isLabel, string label) : this()
        {
            SetIsLabel(isLabel);
            SetLabel(label);
        }

        public static DisplayToken FromLabel(string label = null)
        {
            if (label == null)
                throw new ArgumentOutOfRangeException(
                    "TimeCode",
                    "Invalid time code format");

            return new DisplayToken(true,label);
        }

        public static DisplayToken FromKey(string key = null)
        {
            if (key == null)
                throw new ArgumentOutOfRangeException(
                    "Timecode",
                    "Invalid time code format");

            return new DisplayToken(false,key);
        }
    }
}
