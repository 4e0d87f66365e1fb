/*
 * Describes a job that copies chosen sections from a source project database and reports only
 * through events and two properties. Begin and end events share one delegate, so both carry the
 * section's total item count. Progress gives a running transferred count within a section, and
 * errors arrive as exceptions. Cancel stops the job, and Status and Result expose its state.
 */
namespace Elnenor.Library.Database.DataTransfer
{
	using System;
	using System.Collections.Generic;
	
	using Elnenor.MAM;
	using Elnenor.MAM.Enums;

	public interface IDataTransferer
	{
		event OperationStatusHandler StatusChanged;
		event TransferSectionChangedHandler BeginTransferSection;
		event TransferSectionChangedHandler EndTransferSection;
		event TransferProgressChangedHandler TransferProgressChanged;
		event TransferErrorHandler ErrorOccured;

		MtsOperationStatus Status { get; } 
		MtsOperationResult Result { get; }
		void StartTransfer(ICasProjectDatabase sourceDatabas, IList<DatabaseSection> sections);
		void Cancel();
	}

	public delegate void TransferSectionChangedHandler(IDataTransferer sender, DatabaseSection section, long totalItems);
	public delegate void TransferProgressChangedHandler(IDataTransferer sender, DatabaseSection section, long transferredCount);
	public delegate void TransferErrorHandler(IDataTransferer sender, Exception ex);
}
