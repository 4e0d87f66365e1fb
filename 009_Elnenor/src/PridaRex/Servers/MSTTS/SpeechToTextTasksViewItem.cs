/*
 * Flat list item for speech-to-text tasks that repeats the fields of SpeechToTextTask except
 * Version and adds AssetName.
 */
using System;

namespace PridaRex.Servers.MSTTS
{
	public class SpeechToTextTasksViewItem
	{
		public long Id { get; set; }

		public int AssetId { get; set; }

		/// <summary>
		/// This is the only field here that SpeechToTextTask lacks.
		/// </summary>
		public string AssetName { get; set; }

		public string LanguageCode { get; set; }

		public string OutputFormats { get; set; }

		public DateTime AddedAt { get; set; }

		public string AddedBy { get; set; }

		public string AssignedServiceName { get; set; }

		public DateTime? AssignedAt { get; set; }

		public DateTime? CompletedAt { get; set; }

		public SpeechToTextTaskStatus Status { get; set; }
	}
}
