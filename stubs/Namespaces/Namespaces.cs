// Namespaces that the game's files import and use nothing from (third-party libraries not served here).
// Each holds one internal marker type: an empty namespace is not emitted into the assembly, so
// `using SLua;` in another assembly would not find it.
namespace SLua { internal static class NamespaceMarker { } }
namespace Debuger { internal static class NamespaceMarker { } }
namespace PathologicalGames { internal static class NamespaceMarker { } }
namespace DdmHighPerformanceTableView { internal static class NamespaceMarker { } }
namespace CorePluginEventTool { internal static class NamespaceMarker { } }
namespace UnityEngine.UI { internal static class NamespaceMarker { } }
