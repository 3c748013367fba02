using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Tappable object of the home scene. HomeSceneManager initializes it once the scene has loaded;
/// a second tap on the same object counts as a double tap.
/// </summary>
public class HomeSceneObject : MonoBehaviour, IPointerClickHandler
{
    protected Transform cachedTransform;

    static HomeSceneObject lastTapped = null;

    bool hasInitialized = false;

    public void Init()
    {
        if (hasInitialized)
        {
            return;
        }

        hasInitialized = true;
        cachedTransform = transform;
        OnInit();
    }

    protected virtual void OnInit() { }
    protected virtual void OnTap() { }
    protected virtual void OnDoubleTap() { }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (HomeSceneManager.TutorialOverride)
        {
            return;
        }

        MapObjectContextMenu.Hide();

        if (lastTapped == this)
        {
            lastTapped = null;
            OnDoubleTap();
        }
        else
        {
            lastTapped = this;
            OnTap();
        }
    }
}
