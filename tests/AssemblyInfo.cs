using Xunit;

// Windows Forms wants one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
