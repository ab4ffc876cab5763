/*
 * A booster item whose GameCount is ItemParam truncated to int; initialization only runs and
 * yields the base Initialize.
 */
using System.Collections;
using UnityEngine;

public class BoosterAsset : Item
{
	public static int MaxBoosterCount = 1000;
	public int GameCount
	{
		get { return (int)ItemParam; }
	}

    public override IEnumerator Initialize()
    {
        Work w = Work.Do( base.Initialize() );
        yield return w;
    }
}
