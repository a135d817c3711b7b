using Xunit;

/// The engine stand-in is one static world: tests that run scenes take turns.
[CollectionDefinition("engine", DisableParallelization = true)]
public class EngineCollection { }
