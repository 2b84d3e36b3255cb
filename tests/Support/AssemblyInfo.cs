// The tests share one process-wide setting (REPORTER_HOME) and one display: run them one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
