/*
 * Holds one speech-to-text task record with its target asset, language, output formats, creator,
 * assigned service, status and timestamps, and carries no behaviour.
 */
using System;

namespace PridaRex.Servers.MSTTS
{
	public class SpeechToTextTask
	{
		public long Id { get; set; }

		public int AssetId { get; set; }

		public string LanguageCode { get; set; }

		public string OutputFormats { get; set; }

		public DateTime AddedAt { get; set; }

		public string AddedBy { get; set; }

		public string AssignedServiceName { get; set; }

		/// <summary>
		/// Nullable, unlike AddedAt, so the assignment and completion times may be absent.
		/// </summary>
		public DateTime? AssignedAt { get; set; }

		public DateTime? CompletedAt { get; set; }

		public SpeechToTextTaskStatus Status { get; set; }

		public byte[] Version { get; set; }
	}
}
