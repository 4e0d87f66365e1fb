/*
 * Separates an operation's progress stage from its outcome; both default to their first member.
 */
namespace Elnenor.MAM.Enums
{
    public enum MtsOperationStatus { NotStarted, Running, Completed}
    public enum MtsOperationResult { NotSet, Succeded, Cancelled, Failed}
}
