/*
 * Declares a disposable LTC output with a time type, an enable switch, a title, channel labels and
 * count, and a channel map.
 */
using System;
using Elnenor.Player.LTCOut;

namespace Ltc.Output
{
    internal interface ILtcOutput : IDisposable
    {
        LTCOutTimeType TimeType { get; set; }

        bool IsEnabled { get; set; }

        string[] GetLabels();

        void SetTitle(string title);

        int GetChannelCount();

        void SetChannelMap(int[] channelMap);
    }
}
