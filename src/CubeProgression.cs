/*
 * Two progression records with fixed type ids, 1001 carrying a count and 1002 carrying a rank;
 * each GetJSON returns a table holding actionId and that one value.
 */
using UnityEngine;
using System.Collections;

class CubeProgression : Progression
{
    public int actionId;
	public int count;
	
    /// <summary>
    /// TypeId and the actionId key both read this field, so changing it changes both.
    /// </summary>
    public CubeProgression(int cCount)
    {
        actionId = 1001;
		count = cCount;
    }

    public override int TypeId { get { return actionId; } }

    public override Hashtable GetJSON()
    {
        Hashtable hash = new Hashtable();
        hash["actionId"] = actionId;
        hash["count"] = count;
        return hash;
    }
}

class RankProgression : Progression
{
    public int actionId;
    public int rank;


    public RankProgression(int iRank)
    {
        actionId = 1002;
        rank = iRank;
    }

    public override int TypeId { get { return actionId; } }

    public override Hashtable GetJSON()
    {
        Hashtable hash = new Hashtable();
        hash["actionId"] = actionId;
        hash["rank"] = rank;

        return hash;
    }
}
