/*
 * Base for tappable map nodes: subclasses override the load, unload and tap hooks, and a shared
 * static tracks the last tapped node so a second tap on it counts as a double tap.
 */
using UnityEngine;
using UnityEngine.EventSystems;

using TorlaNex.MightAndMayhem;
using TorlaNex.MightAndMayhem.Client;
using TorlaNex.MightAndMayhem.Client.Data;

public class MapSceneObject : MonoBehaviour, IPointerClickHandler
{
    public static bool ObjectsDisabled = false;
    protected Transform cachedTransform;
    protected bool ignoreInputs = false;

    static MapSceneObject lastTapped = null;

    bool hasInitialized = false;

    // --- Mono Events ---
    void Start()
    {
        cachedTransform = transform;
        if (!hasInitialized) InitReady();
    }

    void OnDestroy()
    {
        OnUnload();
    }

    public int Id;

    /// <summary>
    /// Before Start has run, only Id is stored and Start performs the load; afterwards a changed id
    /// unloads and reloads, while the same id does nothing.
    /// </summary>
    public void Init(int id)
    {
        bool idChanged = Id != id;
        Id = id;

        if (cachedTransform == null) return;

        if (!hasInitialized) InitReady();
        else if (idChanged) { OnUnload(); InitReady(); }
    }

    void InitReady()
    {
        hasInitialized = true;
        OnLoad();
    }

    // --- Private --- 
    protected virtual void OnLoad() { }
    protected virtual void OnUnload() { }
    protected virtual void OnTap() { }
    protected virtual void OnDoubleTap() { }
    protected virtual void OnTapDismissed() { }

    // -- Event Subsriptions --
    // Pointer Control
    public void OnPointerClick(PointerEventData eventData)
    {
        MapObjectContextMenu.Hide();

        // A repeat tap fires OnDoubleTap, then clears the selection; a tap on another node first
        // dismisses the previous one.
        if (lastTapped == this)
        {
            OnDoubleTap();
            lastTapped = null;
            OnTapDismissed();
        }
        else
        {
            if (lastTapped != null) lastTapped.OnTapDismissed();
            OnTap();
            lastTapped = this;
        }
    }

    /// <summary>
    /// Clears the selection from outside a node, as the deselector does.
    /// </summary>
    public static void DismissAll()
    {
        MapObjectContextMenu.Hide();
        if (lastTapped != null) { lastTapped.OnTapDismissed(); lastTapped = null; }
    }
}
