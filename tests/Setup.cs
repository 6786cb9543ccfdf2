// The engine stand-in is one world per process: tests run one at a time, each on a new Workshop.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
