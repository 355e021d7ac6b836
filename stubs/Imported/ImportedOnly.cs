// Stand-ins for namespaces the project imports but uses nothing from: UniTask (Cysharp.Threading.Tasks),
// Unity modules (Visual Scripting, Mouse Cursor Control, Collections) and DefaultNamespace.Interactions.
namespace Cysharp.Threading.Tasks
{
    internal static class UniTaskNamespace { }
}

namespace Unity.VisualScripting
{
    internal static class VisualScriptingNamespace { }
}

namespace Unity.MouseCursorControl
{
    internal static class MouseCursorControlNamespace { }
}

namespace Unity.Collections.LowLevel.Unsafe
{
    internal static class CollectionsUnsafeNamespace { }
}

namespace DefaultNamespace.Interactions
{
    internal static class InteractionsNamespace { }
}
