// PlayerPrefs, the engine's objects and the game's statics are process-wide: the tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
