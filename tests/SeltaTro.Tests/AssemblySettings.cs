using Xunit;

// The kiosk keeps its settings and application in static state, so its tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
