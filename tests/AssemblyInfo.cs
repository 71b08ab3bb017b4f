// The engine and Steam stand-ins hold one global world: tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
