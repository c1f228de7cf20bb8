// Tests share static state (APIClient.Base, settings folders, licence files in the base directory).
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
