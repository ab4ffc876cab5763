/*
 * Plays a position tween backwards by swapping from and to and playing forward, tracking the swap
 * in isReversed.
 */
using UnityEngine;

internal class TweenPositionCurved : TweenPosition
{
    bool isReversed = false;

    /// <summary>
    /// Swaps only when the direction changes, then always restarts forward from the beginning;
    /// calling Play(false) twice swaps once, and a later Play(true) swaps back.
    /// </summary>
    public override void Play( bool forward )
    {
        if( isReversed == false )
        {
            if( forward == false )
            {
                isReversed = true;
                SwapDestination();
            }
        }
        else
        {
            if( forward == true )
            {
                isReversed = false;
                SwapDestination();
            }
        }
        Utils.ActuallyResetToBeginning( this, true );
        base.Play( true );
    }

    void SwapDestination()
    {
        var temp = to;
        to = from;
        from = temp;
    }
}
