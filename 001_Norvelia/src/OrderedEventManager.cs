/*
 * Keeps delegates in numbered priority buckets and invokes them in ascending priority, each bucket
 * in insertion order, passing the same arguments to each one through DynamicInvoke.
 */
using System;
using System.Collections.Generic;

public class OrderedEventManager
{
    private List<List<Delegate>> Handlers = new List<List<Delegate>>();
    public OrderedEventManager()
    {
        Handlers = new List<List<Delegate>>();
    }

    /// <summary>
    /// Priorities start at 1: adding at 3 to an empty manager creates three buckets and stores the
    /// handler in the third. A priority of 0 or less gives a negative index, and the List indexer
    /// throws.
    /// </summary>
    public void AddHandler(Delegate handler, int priority)
    {
        while(Handlers.Count < priority)
        {
            Handlers.Add(new List<Delegate>());
        }

        Handlers[priority - 1].Add(handler);
    }

    /// <summary>
    /// Removes a single occurrence, from the lowest-numbered bucket that holds it.
    /// </summary>
    public void RemoveHandler(Delegate handler)
    {
        foreach(var handlerList in Handlers)
        {
            if(handlerList.Contains(handler))
            {
                handlerList.Remove(handler);
                break;
            }
        }
    }

    public void InvokeHandlers(params object[] args)
    {
        for (int index = 0; index < Handlers.Count; index++)
        {
            foreach (var handler in Handlers[index])
                handler.DynamicInvoke(args);
        }
    }
}
