using Xunit;

// The program keeps its state in statics, the registry (Mono's is one file per key) and the
// resources' Culture: test classes run one after another so that they don't clobber each other.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
