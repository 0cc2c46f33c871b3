// Namespaces that the game's files import and use nothing from (third-party libraries not served here).
namespace SLua { }
namespace Debuger { }
namespace PathologicalGames { }
namespace DdmHighPerformanceTableView { }
namespace CorePluginEventTool { }
namespace UnityEngine.UI { }
namespace UnityEngine.EventSystems { }
