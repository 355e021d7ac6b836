// Stand-in for HighlightPlus: the namespace is imported by the project but nothing in it is used.
namespace HighlightPlus
{
    internal static class HighlightPlusNamespace { }
}
