using Xunit;

// The tests share one log.txt, one database and one web site.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
