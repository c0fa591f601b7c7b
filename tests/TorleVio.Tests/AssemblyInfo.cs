using Xunit;

// The data access classes keep their connection and transaction in static fields.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
