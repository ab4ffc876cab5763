// Stand-in for third-party namespaces that src only names in `using` lines (HOTween, Google Mobile Ads, HoloToolkit, Unity UI); no types are used.
namespace Holoville.HOTween
{
	internal static class NamespaceMarker { }
}

namespace GoogleMobileAds.Api
{
	internal static class NamespaceMarker { }
}

namespace HoloToolkit.Persistence
{
	internal static class NamespaceMarker { }
}

namespace UnityEngine.UI
{
	internal static class NamespaceMarker { }
}
