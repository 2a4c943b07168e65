using Xunit;

// The IoC container, the Forms application and the Android host are process-wide, so the tests
// run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
