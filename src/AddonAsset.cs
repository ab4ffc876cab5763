/*
 * Reads an addon's charge cost per use from ItemParam, truncated to int; initialization only runs
 * and yields the base Initialize.
 */
using System.Collections;
using UnityEngine;

public class AddonAsset : IngameAsset
{
    public int ChargesConsumedPerUse
    {
        get { return (int)this.ItemParam; }
    }

    public override IEnumerator Initialize()
    {
        Work w = Work.Do( base.Initialize() );
        yield return w;
    }
}
