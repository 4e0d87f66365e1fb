/*
 * Callback signatures for reporting an operation's status changes and its final result.
 */
using Elnenor.MAM.Enums;

namespace Elnenor.MAM
{
    public delegate void OperationStatusHandler(object sender, MtsOperationStatus status);
    public delegate void OperationResultHandler(object sender, MtsOperationResult result);
}
