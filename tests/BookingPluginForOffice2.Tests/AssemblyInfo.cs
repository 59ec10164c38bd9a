using Xunit;

// The settings live in one registry key per user, and the dialog runs on the test's own thread:
// the tests run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
