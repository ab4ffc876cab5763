using MeldeNor.Logic;
using MeldeNor.Networking;
using LinqHack;

/// <summary>
/// Coin bar script used in the menu
/// </summary>
public class CoinsBarScript : BarScript
{
}
