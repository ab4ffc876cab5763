// Namespaces of the in-house libraries that src names in using lines. Those that hold none of the
// types src uses stay empty here; the others gain their types in their own files.
namespace MeldeNor { }
namespace MeldeNor.Advertisement { }
namespace MeldeNor.Logic { }
namespace MeldeNor.kernel { }
namespace MeldeNor.Framework { }
namespace MeldeNor.VirtualEconomy { }
namespace MeldeNor.IAP { }
namespace Extensions.UnityEvent { }
namespace MathHack { }
namespace MusiX.ExternalxLib.Util { }
namespace StageManager.Chart.V2 { }
namespace MusicEngine { }
namespace Midheaven { }
namespace APE { }
