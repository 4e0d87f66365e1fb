// Test classes run one after another: under Mono, classes running side by side (System.Drawing's
// native library among them) crashed the test host now and then.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
