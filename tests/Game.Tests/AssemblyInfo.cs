using Xunit;

// The engine stand-in and the game hold static state: run the tests one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
