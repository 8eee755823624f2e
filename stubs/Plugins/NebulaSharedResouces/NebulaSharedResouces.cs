// Stand-in for NebulaSharedResouces: the app imports its Models, Resources and Helpers namespaces but uses none of their types.
namespace NebulaSharedResouces.Models { internal static class Placeholder { } }
namespace NebulaSharedResouces.Resources { internal static class Placeholder { } }
namespace NebulaSharedResouces.Helpers { internal static class Placeholder { } }
