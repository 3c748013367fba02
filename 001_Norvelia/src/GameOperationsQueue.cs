/*
 * Keeps a first-in, first-out queue of game operation items behind one lock, so one thread can add
 * items while another takes them out. Items of type ClientOperationItem get a sequence number from
 * a shared counter when they are added, starting at 1. Other items keep whatever sequence they
 * already have.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GameOperationsQueue
{
    [NonSerialized]
    public Queue<IGameOperationItem> _dataQueue;
    [NonSerialized]
    private readonly object _queueLock = new object();
    [NonSerialized]
    public volatile int _sequence = 1;

    public GameOperationsQueue()
    {
        _dataQueue = new Queue<IGameOperationItem>();
    }

    public void Enqueue(IGameOperationItem item)
    {
        if (item is ClientOperationItem)
        {
            item.SetSequence(_sequence++);
        }

        lock (_queueLock)
        {
            _dataQueue.Enqueue(item);
        }
    }

    /// <summary>
    /// Throws InvalidOperationException from Queue.Dequeue when the queue is empty; use TryDequeue
    /// where an empty queue is expected.
    /// </summary>
    public IGameOperationItem Dequeue()
    {
        lock (_queueLock)
        {
            return _dataQueue.Dequeue();
        }
    }

    public int Count
    {
        get
        {
            lock (_queueLock)
            {
                return _dataQueue.Count;
            }
        }
    }

    /// <summary>
    /// Does the same work as Enqueue, but numbers the item while holding the lock, and it always
    /// returns true.
    /// </summary>
    public bool TryEnqueue(IGameOperationItem item)
    {
        lock (_queueLock)
        {
            if (item is ClientOperationItem)
            {
                item.SetSequence(_sequence++);
            }
            _dataQueue.Enqueue(item);
            return true;
        }
    }

    /// <summary>
    /// An empty queue is not treated as an error for the caller. The exception is only logged, and
    /// the method returns false with item set to null.
    /// </summary>
    public bool TryDequeue(out IGameOperationItem item)
    {
        lock (_queueLock)
        {
            try
            {
                if (_dataQueue.Count > 0)
                {
                    item = _dataQueue.Dequeue();
                    return true;
                }
                else
                {
                    throw new InvalidOperationException("Tried to read from an empty queue");
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                item = null;
                return false;
            }
        }
    }
}
