using Xunit;

// StaticString's tables and the stand-in's asset table are static and not thread-safe.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
