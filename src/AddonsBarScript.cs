/*
 * Declares a BarScript subclass that adds nothing and inherits all of its behaviour.
 */
using MeldeNor.Networking;
using MeldeNor.Logic;
using LinqHack;

public class AddonsBarScript : BarScript
{
}
