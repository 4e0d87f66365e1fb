/*
 * Declares two disposable contracts for trimming and joining audio/video files. Each reports
 * integer progress through an event, exposes the last error as text and can be cancelled. Only the
 * first contract also raises an error event.
 */
using System;
using System.Collections.Generic;
using Elnenor.Library;

namespace Elnenor.Utility;

public interface IAVEdit : IDisposable
{
	event AVEditProgressHandler OnProgress;

	event OnErrorEventHandler OnError;

	string GetLastError();

	bool Trim(AVTrimParam param);

	/// <summary>
	/// This overload takes an untyped parameter and returns nothing, unlike the typed overload that
	/// reports success as a bool.
	/// </summary>
	void Join(object param);

	bool Join(List<AVJoinItem> joinList, string targetPath, MpegStreamType type);

	void Cancel();
}

public interface IAVEditWrapper : IDisposable
{
	void Cancel();

	string GetLastError();

	bool Join(List<AVJoinItem> joinList, string targetPath, MpegStreamType type);

	void JoinWithThread(List<AVJoinItem> joinList, string targetPath, MpegStreamType type);

	event AVEditProgressHandler OnProgress;

	bool Trim(AVTrimParam param);
}
