/*
 * Runs timed and condition-based alerts through one scene object that other code reaches through
 * the static accessor. Timed events stay in a list sorted by due time, and one coroutine fires the
 * head once server time reaches it. Condition events are polled by a second coroutine that tests
 * each one's predicate in turn. Both kinds share a single id counter, so cancel and trigger calls
 * find an event by id in either list. Firing removes the event from its list, shows its text as a
 * push alert if it has any, and then calls its callback with the stored arguments.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.MightAndMayhem.Client;

/// <summary>
/// Predicate polled about every 0.1 seconds; returning true fires the matching conditional event
/// once.
/// </summary>
public delegate bool AlertEventCondition();

public class AlertManager : MonoBehaviour
{
   /// <summary>
   /// Cached instance; it is filled lazily by the ins accessor rather than by Awake.
   /// </summary>
   public static AlertManager _singleton;

   private int _eventIdGen;
   /// <summary>
   /// Pre-increments, so the first id handed out is 1 and each read yields a new id shared by both
   /// queues.
   /// </summary>
   private int EventIdGen { get { return ++_eventIdGen; } }

   /// <summary>
   /// Kept in ascending EventTime order by SortEventQueue after every add, so index 0 is always the
   /// next event due.
   /// </summary>
   private List<AlertEvent> EventQueue = new List<AlertEvent>();
   private List<ConditionalEvent> ConditionalEventQueue = new List<ConditionalEvent>();

   public static GameObject rootObject;

   public static AlertManager ins
   {
      get
      {
         // Reuses an existing "AlertManager" object and its component when present, and only
         // creates what is missing.
         if (_singleton == null)
         {
            rootObject = GameObject.Find("AlertManager");
            if (rootObject == null)
            {
               rootObject = new GameObject("AlertManager");
               // A newly created root is handed to ManagerInit.AddChild before the component is
               // attached.
               ManagerInit.AddChild(rootObject.transform);
            }
            _singleton = rootObject.GetComponent<AlertManager>();
            if (_singleton == null)
            {
               _singleton = rootObject.AddComponent<AlertManager>();
            }
         }
         return _singleton;
      }
   }

   #region Public
   public static int RegisterConditionalEvent(AlertEventCondition condition, Action<object[]> callbackFunction = null, params object[] args)
   {
      return RegisterConditionalEvent(condition, string.Empty, callbackFunction, args);
   }
   /// <summary>
   /// Adds no time check: the event waits until its condition returns true or it is cancelled.
   /// </summary>
   public static int RegisterConditionalEvent(AlertEventCondition condition, string displayText, Action<object[]> callbackFunction = null, params object[] args)
   {
      ConditionalEvent newEvent = new ConditionalEvent();
      newEvent.Condition = condition;
      newEvent.DisplayText = displayText;
      newEvent.EventCallback = callbackFunction;
      newEvent.Args = args;

      return ins.QueueEvent(newEvent);
   }

   public static int RegisterEvent(float delayInSeconds, Action<object[]> callbackFunction = null, params object[] args)
   {
      // The delay is turned into an absolute server time here, so a delay of 5 fires on the first
      // 0.1-second check at or after ServerTime.Now plus 5 seconds.
      DateTime eventTime = ServerTime.Now.AddSeconds(delayInSeconds);
      return RegisterEvent(eventTime, string.Empty, callbackFunction, args);
   }

   public static int RegisterEvent(DateTime eventTime, Action<object[]> callbackFunction = null, params object[] args)
   {
      return RegisterEvent(eventTime, string.Empty, callbackFunction, args);
   }

   public static int RegisterEvent(float delayInSeconds, string displayText, Action<object[]> callbackFunction = null, params object[] args)
   {
      DateTime eventTime = ServerTime.Now.AddSeconds(delayInSeconds);
      return RegisterEvent(eventTime, displayText, callbackFunction, args);
   }

   public static int RegisterEvent(DateTime eventTime, string displayText, Action<object[]> callbackFunction = null, params object[] args)
   {
      AlertEvent newEvent = new AlertEvent();
      newEvent.EventTime = eventTime;
      newEvent.DisplayText = displayText;
      newEvent.EventCallback = callbackFunction;
      newEvent.Args = args;

      return ins.QueueEvent(newEvent);
   }

   /// <summary>
   /// Fires the event right away whatever its time or condition; an unknown id does nothing.
   /// </summary>
   public static void TriggerEvent(int eventId)
   {
      ins.DequeueAndTriggerEvent(eventId);
   }

   public static void CancelEvent(int eventId)
   {
      ins.DequeueEvent(eventId);
   }

   public static void CancelAllEvents()
   {
      ins.EventQueue.Clear();
      ins.ConditionalEventQueue.Clear();
   }

   /// <summary>
   /// Sorting after each insert keeps the head of the queue valid for UpdateLoop's single head
   /// check.
   /// </summary>
   private int QueueEvent(AlertEvent data)
   {
      data.EventId = ins.EventIdGen;

      EventQueue.Add(data);
      SortEventQueue();

      return data.EventId;
   }

   private int QueueEvent(ConditionalEvent data)
   {
      data.EventId = ins.EventIdGen;
      
      ConditionalEventQueue.Add(data);

      return data.EventId;
   }

   /// <summary>
   /// Timed events are searched first and the conditional list only if no match is found; because
   /// ids are unique across both lists, at most one event is removed.
   /// </summary>
   private void DequeueEvent(int eventId)
   {
      AlertEvent removeEvent = null;
      foreach (AlertEvent item in EventQueue)
      {
         if (item.EventId == eventId) { removeEvent = item; break; }
      }

      if (removeEvent != null)
      {
         EventQueue.Remove(removeEvent);
      }
      else
      {
         ConditionalEvent removeConditionalEvent = null;
         foreach (ConditionalEvent item in ConditionalEventQueue)
         {
            if (item.EventId == eventId) { removeConditionalEvent = item; break; }
         }

         if (removeConditionalEvent != null)
         {
            ConditionalEventQueue.Remove(removeConditionalEvent);
         }
      }
   }

   private void DequeueAndTriggerEvent(int eventId)
   {
      AlertEvent triggerEvent = null;
      foreach (AlertEvent item in EventQueue)
      {
         if (item.EventId == eventId) { triggerEvent = item; break; }
      }

      if (triggerEvent != null)
      {
         FireEvent(triggerEvent);
      }
      else
      {
         ConditionalEvent triggerConditionalEvent = null;
         foreach (ConditionalEvent item in ConditionalEventQueue)
         {
            if (item.EventId == eventId) { triggerConditionalEvent = item; break; }
         }

         if (triggerConditionalEvent != null)
         {
            FireEvent(triggerConditionalEvent);
         }
      }
   }

   private void SortEventQueue()
   {
      EventQueue.Sort((x,y) => x.EventTime.CompareTo(y.EventTime));
   }

   private void FireEvent(AlertEvent data)
   {
      // Removing before the callback runs lets the callback register or cancel events without
      // seeing itself still queued.
      if (EventQueue.Contains(data))
         EventQueue.Remove(data);

      // Null and empty text both skip the push alert, so callback-only events stay silent.
      if (data.DisplayText != null && data.DisplayText != string.Empty)
      {
         ModalPushAlert.ShowAlert(data.DisplayText);
      }

      if (data.EventCallback != null)
         data.EventCallback(data.Args);
   }

   private void FireEvent(ConditionalEvent data)
   {
      if (ConditionalEventQueue.Contains(data))
         ConditionalEventQueue.Remove(data);

      if (data.DisplayText != null && data.DisplayText != string.Empty)
      {
         ModalPushAlert.ShowAlert(data.DisplayText);
      }

      if (data.EventCallback != null)
         data.EventCallback(data.Args);
   }

   /// <summary>
   /// Checks only the head, so at most one timed event fires per pass. After showing text it waits
   /// 3 seconds (0.1 for empty text), then the usual 0.1, so shown alerts are spaced about 3.1
   /// seconds apart.
   /// </summary>
   IEnumerator UpdateLoop()
   {
      while (true)
      {
         if (EventQueue.Count > 0)
         {
            if (EventQueue[0].EventTime <= ServerTime.Now)
            {
               AlertEvent data = EventQueue[0];

               FireEvent(data);

               yield return new WaitForSeconds(data.DisplayText == string.Empty ? 0.1f : 3f);
            }
         }
         
         yield return new WaitForSeconds(0.1f);
      }
   }

   IEnumerator ConditionalUpdateLoop()
   {
      while (true)
      {
         int cnt = 0;

         // cnt advances only when a condition is false; a fired event is removed, which shifts the
         // next event into the same index.
         while (ConditionalEventQueue.Count > 0 && cnt < ConditionalEventQueue.Count)
         {
            if (ConditionalEventQueue[cnt].Condition())
            {
               ConditionalEvent data = ConditionalEventQueue[cnt];

               FireEvent(data);

               // The list can change during this wait, and scanning then resumes at the same
               // index.
               yield return new WaitForSeconds(data.DisplayText == string.Empty ? 0.1f : 3f);
            }
            else
            {
               cnt++;
            }
         }
         
         yield return new WaitForSeconds(0.1f);
      }
   }
   #endregion

   #region MonoBehaviour Implementation
   /// <summary>
   /// Neither polling loop runs until Unity calls Start on the component.
   /// </summary>
   public void Start()
   {
      StartCoroutine(UpdateLoop());
      StartCoroutine(ConditionalUpdateLoop());
   }

   public void OnDestroy()
   {

   }
   #endregion
}

public class AlertEvent
{
   public int EventId;
   public DateTime EventTime;
   public Action<object[]> EventCallback;
   public string DisplayText;
   public object[] Args;
}

public class ConditionalEvent
{
   public int EventId;
   public AlertEventCondition Condition;
   public Action<object[]> EventCallback;
   public string DisplayText;
   public object[] Args;
}
