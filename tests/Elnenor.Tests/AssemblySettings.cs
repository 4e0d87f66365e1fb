// The tests register their application informer and file format manager in 003's process-wide
// ServiceLocator, so test classes run one after another rather than side by side.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
