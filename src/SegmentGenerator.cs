/*
 * Produces mesh segments on a background thread into a fixed ring buffer of vertex and UV arrays.
 * The worker fills the slot at _head and advances it; the reader takes the slot at _tail with
 * GetData and frees it with IncrementPointer, which wakes the worker. _inBuffer, guarded by _lock,
 * counts the filled slots. The reader must check InBuffer before GetData and call IncrementPointer
 * after each read.
 */
using System;

using System.Threading;
using UnityEngine;

class SegmentGenerator
{
    private readonly object _lock = new object();
    private Vector3[][] _vectors;
    private Vector2[][] _uvs;
    private int[] _indices;
    private Thread _thread;
    private int _bufferSize;
    private int _currentIndex;
    private bool _enabled = true;
    private int _inBuffer;
    private AutoResetEvent _blocker;
    private VertexMapping _map;
    private int _head, _tail;

    public SegmentGenerator(int bufferSize, int startIndex, VertexMapping map)
    {
        _bufferSize = bufferSize;
        _currentIndex = startIndex;
        _map = map;
        _blocker = new AutoResetEvent(false);
        _vectors = new Vector3[bufferSize][];
        for (int i = 0; i < _vectors.Length; i++)
            _vectors[i] = new Vector3[map.VertexCount];
        _uvs = new Vector2[bufferSize][];
        for (int i = 0; i < _uvs.Length; i++)
            _uvs[i] = new Vector2[map.VertexCount];
        _indices = new int[bufferSize];
    }

    public bool ReachedEnd { get; private set; }
    public int InBuffer { get { return _inBuffer; } }

    public void CreateThread()
    {
        _thread = new Thread(ThreadWorker);
        _thread.Start();
    }

    private void ThreadWorker()
    {
        try
        {
            do
            {
                while (_inBuffer < _bufferSize)
                {
                    // The slot at _head is filled outside the lock; the reader can see it only
                    // after _inBuffer is incremented below.
                    bool reachedEnd = !_map.Generate(ref _currentIndex, _vectors[_head], _uvs[_head]);
                    // The stored index is the map position after this segment was generated.
                    _indices[_head] = _currentIndex;
                    // When the map runs out, the worker stops without publishing the slot and sets
                    // ReachedEnd.
                    if (reachedEnd)
                    {
                        ReachedEnd = true;
                        _enabled = false;
                        return;
                    }
                    lock (_lock)
                    {
                        _inBuffer++;
                        if (++_head == _bufferSize)
                            _head = 0;
                    }
                }

                // When the buffer is full, the worker sleeps until IncrementPointer or Release
                // signals the event.
                _blocker.WaitOne();
            }
            while (_enabled);
            _enabled = false;
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
        finally
        {
            Release(false);
        }
    }

    public void Release(bool join = true)
    {
        // A second call returns at once, because _enabled is cleared on the first.
        if (!_enabled)
            return;
        _enabled = false;
        _blocker.Set();
        if (_thread != null)
        {
            // Waits up to one second for the worker, then interrupts it. The worker itself passes
            // join = false, because it cannot join itself.
            if (join && !_thread.Join(1000))
            {
                _thread.Interrupt();
                XCode.NSLog("Thread join timeout, aborting instead.");
            }
            _thread = null;
        }
        if (_blocker != null)
        {
            _blocker.Close();
            _blocker = null;
        }
    }

    /// <summary>
    /// Reads the oldest filled slot, leaving it in place until IncrementPointer is called.
    /// </summary>
    public int GetData(Mesh mesh)
    {
        mesh.uv = _uvs[_tail];
        mesh.vertices = _vectors[_tail];
        return _indices[_tail];
    }

    public void IncrementPointer()
    {
        lock (_lock)
        {
            _inBuffer--;
            if (++_tail == _bufferSize)
                _tail = 0;
        }
        _blocker.Set();
    }
}
