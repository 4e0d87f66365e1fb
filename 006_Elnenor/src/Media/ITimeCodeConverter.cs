/*
 * Timecode converter that holds a frame rate and a drop-frame setting and converts among timecode
 * strings, hour/minute/second/frame fields, frame counts, seconds, TimeSpan and TimeCode; it also
 * does arithmetic on fields and timecodes and can clone itself.
 */
using System;
using Elnenor.Player;

namespace Media
{
	internal interface ITimeCodeConverter
	{
		double FrameRate { get; set; }

		double GetFrameRate();

		bool IsDropFrame();

		void SetDropFrame(bool dropFrame);

		int GetDropFrameOffset();

		/// <summary>
		/// The result is a nullable TimeCode, so a text that yields no timecode can come back as
		/// null; frameRate is optional and defaults to null.
		/// </summary>
		TimeCode? ParseTimeCode(string text, double? frameRate = null);

		bool IsValidTimeCode(int hours, int minutes, int seconds, int frames);

		/// <summary>
		/// Fields are passed by ref, so this method can change the caller's variables in place.
		/// </summary>
		void SplitTimeCode(ref int hours, ref int minutes, ref int seconds, ref int frames, bool dropFrame);

		int ToFrames(double seconds);

		int ToFrames(int hours, int minutes, int seconds, int frames);

		int ToFrames(int hours, int minutes, int seconds, int frames, bool dropFrame);

		double ToSeconds(TimeSpan time);

		double ToSeconds(TimeCode timeCode);

		double ToSeconds(int hours, int minutes, int seconds, int frames);

		void SplitSeconds(double totalSeconds, ref int hours, ref int minutes, ref int seconds, ref int frames);

		TimeSpan ToTimeSpan(double seconds);

		TimeSpan ToTimeSpan(TimeCode timeCode);

		TimeCode FromSeconds(double seconds);

		TimeCode FromSeconds(double seconds, double frameRate);

		TimeCode FromSeconds(double seconds, double frameRate, bool dropFrame);

		TimeCode FromFrames(long frames);

		double RoundToFrame(double seconds);

		double NormalizeSeconds(double seconds);

		/// <summary>
		/// These four field methods take fields by ref and can update them in place; count, factor
		/// and divisor are plain ints.
		/// </summary>
		void AddFrames(ref int hours, ref int minutes, ref int seconds, ref int frames, int count);

		void SubtractFrames(ref int hours, ref int minutes, ref int seconds, ref int frames, int count);

		void MultiplyFields(ref int hours, ref int minutes, ref int seconds, ref int frames, int factor);

		void DivideFields(ref int hours, ref int minutes, ref int seconds, ref int frames, int divisor);

		TimeCode AddTimeCodes(TimeCode first, TimeCode second);

		TimeCode SubtractTimeCodes(TimeCode first, TimeCode second);

		ITimeCodeConverter Clone();
	}
}
