using Xunit;

// Tests that run the engine in this process share its statics, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = false)]
[CollectionDefinition("engine", DisableParallelization = true)]
public class EngineCollection { }
