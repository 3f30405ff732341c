using Xunit;

// One Game per process: the tests share it and run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
