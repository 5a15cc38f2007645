using Xunit;

// The tests share the install folder, the plug-ins it loads and the local database: one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
