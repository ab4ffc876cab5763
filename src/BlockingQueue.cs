/*
 * A bounded producer-consumer queue guarded by a lock on the inner Queue: Enqueue blocks while
 * maxSize items are held and Dequeue blocks while it is empty, and each wakes all waiters with
 * Monitor.PulseAll after changing it. Dispose sets a flag and wakes every waiter so blocked
 * callers return; after that Enqueue drops items and Dequeue returns default(T).
 */
using System.Collections.Generic;
using System.Threading;

class BlockingQueue<T>
{
    private readonly Queue<T> queue = new Queue<T>();
    public readonly int maxSize;
    bool _disposed = false;
    string _name;

    public BlockingQueue( int maxSize, string name )
    {
        this.maxSize = maxSize;
        _name = name;
    }

    public bool IsDisposed
    {
        get { return _disposed; }
    }

    public int Count { get { return queue.Count; } }

    public void Enqueue( T item )
    {
        if ( _disposed )
        {
            return;
        }

        lock ( queue )
        {
            // A loop, not an if, because PulseAll wakes producers and consumers alike, so each
            // must recheck its condition; with maxSize 0 or less this waits until Dispose.
            while ( queue.Count >= maxSize && !_disposed)
            {
                Monitor.Wait( queue );
            }
            if ( _disposed )
            {
                return;
            }

            queue.Enqueue( item );
            Monitor.PulseAll( queue );
        }
    }

    public T Dequeue()
    {
        if ( _disposed )
        {
            return default(T);
        }

        T item = default(T);
        lock ( queue )
        {
            while ( queue.Count == 0 && !_disposed )
            {
                Monitor.Wait( queue );
            }

            // A default(T) result can mean disposal, so callers can't tell it apart from a stored
            // default value.
            if ( _disposed )
            {
                return default(T);
            }

            item = queue.Dequeue();
            Monitor.PulseAll( queue );
        }
        return item;
    }

    public void Dispose()
    {
        // The flag is set before the lock is taken, so every waiter woken by the PulseAll below
        // sees it and leaves its wait loop.
        _disposed = true;
        Utils.Printf( "BlockingQueue<{0}> dispose",typeof(T).FullName );
        lock ( queue )
        {
            queue.Clear();
            Monitor.PulseAll( queue );
        }
    }
}
