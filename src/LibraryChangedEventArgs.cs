/*
 * Immutable event payload holding one LastModified value, fixed by the constructor.
 */
using System;
using UnityEngine;

[Serializable]
public sealed class LibraryChangedEventArgs : EventArgs
{
    public readonly double LastModified;

    public LibraryChangedEventArgs(double lastModified)
    {
        LastModified = lastModified;
    }
}
