using Xunit;

// DotLiquid's Template.FileSystem and NLog's diagnostics contexts are process-wide, so the tests
// run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
