// Stand-in for the SOLLETIX.ShowRoom and SOLLETIX.MagicTangram namespaces that MenuManager names in its usings (no type of them is used).
// A namespace holding no type is not visible from another assembly, so each gets one internal placeholder type.
namespace SOLLETIX.ShowRoom
{
    internal static class NamespacePlaceholder
    {
    }
}

namespace SOLLETIX.MagicTangram
{
    internal static class NamespacePlaceholder
    {
    }
}
