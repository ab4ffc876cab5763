/*
 * Base for a progression record: subclasses supply TypeId and GetJSON, and Update reads the coin
 * and xp values from a reply table through SafeConvert, then marks the record submitted.
 */
using UnityEngine;
using System.Collections;

abstract class Progression
{
    public bool IsSubmitted;
    public int CoinCount;
    public int XP;

    public abstract int TypeId { get; }
    public abstract Hashtable GetJSON();

    protected Progression() { }

    public void Update(Hashtable data)
    {
        CoinCount = SafeConvert.ToInt32(data["coin"]);
        XP = SafeConvert.ToInt32(data["xp"]);
        IsSubmitted = true;
    }
}
