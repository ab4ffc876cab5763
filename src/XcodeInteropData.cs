using System;
using System.Runtime.InteropServices;

/// <summary>
/// What the native iOS plugin hands back. Field order and types must match the native structs.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
internal struct ArrayContainer
{
	public IntPtr pointer;
	public Int32 length;
}

[StructLayout(LayoutKind.Sequential)]
internal struct MediaData
{
	public IntPtr readerPtr;
	public IntPtr outputPtr;
	public double sampleRate;
	public Int32 channelCount;
}

[StructLayout(LayoutKind.Sequential)]
internal struct BufferData
{
	public Int32 bufferLength;
	public IntPtr dataPointer;
	public IntPtr sbRef;
}
