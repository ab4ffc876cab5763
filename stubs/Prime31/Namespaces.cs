// Stand-in for the Prime31 plugin namespaces that src imports (Utils.cs, SearchBoxScript.cs) without using a type from them.
namespace Prime31
{
	internal static class NamespaceMarker { }
}

namespace P31
{
	internal static class NamespaceMarker { }
}
