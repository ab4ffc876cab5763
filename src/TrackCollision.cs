/*
 * Pairs a track index with a list of ints to hide, which starts empty.
 */
using System;

class TrackCollision
{
    public int Index;
    public BetterList<int> ToHide;

    public TrackCollision(int index)
    {
        Index = index;
        ToHide = new BetterList<int>();
    }
}
