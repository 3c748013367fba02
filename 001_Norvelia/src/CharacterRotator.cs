/*
 * Rotates DragTarget about its vertical axis while the pointer is held over this UI element, and
 * otherwise lets it coast with inertia or spin slowly. AnimateRotation blends to a given rotation
 * and suspends all other movement until it finishes.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.EventSystems;

public class CharacterRotator : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler
{
    public Transform DragTarget;
    public bool DragEnabled = true;
    public bool AutoSpin = false;
    public bool InertiaEnabled = false;

    bool isDown = false;
    bool isValid = false;

    bool animating = false;
    float dragVelocity = 0;
    float baseVeolicty = 0;
    Vector3 origin;
    float offset;
	
	// Update is called once per frame
	void Update () {
        if (animating) return;
        if (DragTarget == null) return;
        // Releasing the pointer or leaving the element hands control to inertia first, then to
        // AutoSpin once the coasting speed falls to 0.05 or below.
        if (!isDown || !isValid)
        {
            if (InertiaEnabled && Mathf.Abs(dragVelocity) > 0.05f)
            {
                baseVeolicty = 0;
                dragVelocity = Mathf.Lerp(dragVelocity, 0, Time.deltaTime * 5);
                // Speed eases toward zero at five times frame time, and each frame turns the
                // target by speed × frame time × 20 degrees.
                DragTarget.localEulerAngles += Vector3.up * dragVelocity * Time.deltaTime * 20;
            }
            else if(AutoSpin)
            {
                // Spin speed ramps up toward 10 degrees per second.
                if(baseVeolicty < 10f) baseVeolicty = Mathf.Lerp(baseVeolicty, 10, Time.deltaTime * 5);
                DragTarget.localEulerAngles += Vector3.up * baseVeolicty * Time.deltaTime;
            }

            return;
        }

        if(DragEnabled && Input.GetMouseButton(0))
        {
            var offsetPos = Input.mousePosition - origin;
            var move = offsetPos.x;

            // One pixel of horizontal mouse travel equals one degree: starting at 30° and moving
            // 45 pixels right gives -15°.
            DragTarget.eulerAngles = new Vector3(DragTarget.eulerAngles.x, offset - move, DragTarget.eulerAngles.z);
        }
	}

    public void AnimateRotation(Quaternion target, float duration = 1)
    {
        // A call made while an animation is running is ignored.
        if (animating) return;
        if (DragTarget == null) return;
        animating = true;
        StartCoroutine(AnimateRotation_Routine(target, duration));
    }

    IEnumerator AnimateRotation_Routine(Quaternion target, float duration)
    {
        float time = 0;
        var start = DragTarget.rotation;
        while(time < duration)
        {
            DragTarget.rotation = Quaternion.Slerp(start, target, time / duration);
            time += Time.deltaTime;
            yield return null;
        }

        animating = false;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (DragTarget == null) return;
        isDown = true;
        origin = Input.mousePosition;
        offset = DragTarget.eulerAngles.y;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        isDown = false;
        // The last frame's horizontal pointer movement, negated, becomes the coasting speed.
        dragVelocity = -eventData.delta.x;
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        isValid = true;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        isValid = false;
    }
}
