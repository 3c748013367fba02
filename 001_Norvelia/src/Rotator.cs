/*
 * Spins a target about its vertical axis: while the pointer is pressed over this object,
 * horizontal mouse movement sets the yaw directly; after release the target coasts on decaying
 * inertia, then returns to a slowly ramping auto-spin. Pointer callbacks set the flags that Update
 * reads each frame.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class Rotator : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler
{
	public bool AutoSpin = true;
	public bool InertiaEnabled = true;
    public Transform DragTarget;

	private float dragVelocity = 0f;
    private float baseVelocity = 0f;
	private bool isDown = false;
	private bool isValid = false;

    private Vector3 origin;
    private float offset = 0f;

	private void Update()
	{
        if (DragTarget == null) return;

        // Leaving the object mid-drag clears isValid, so dragging stops and inertia takes over
        // even with the button held.
        if(!isDown || !isValid)
		{
			if(InertiaEnabled && Mathf.Abs(dragVelocity) > 0.05f)
			{
                baseVelocity = 0f; // if we got inertia, don't bother with other stuff and do Lerp to 0
                // Example: releasing with delta.x of -10 gives dragVelocity 10, turning 200
                // degrees per second and shrinking each frame until it drops below 0.05.
                dragVelocity = Mathf.Lerp(dragVelocity, 0f, Time.deltaTime * 5f);
                DragTarget.localEulerAngles += Vector3.up * dragVelocity * Time.deltaTime * 20f;
            }
			else if(AutoSpin)
            { // if we got nothing, but we'd still like to spin
                if (baseVelocity < 10f){ // if we haven't reached base velocity yet, spin faster and faster
                    baseVelocity = Mathf.Lerp(baseVelocity, 10f, Time.deltaTime * 5f);
                }
                DragTarget.localEulerAngles += Vector3.up * baseVelocity * Time.deltaTime;
            }
		}
		else
		{
			if(Input.GetMouseButton(0))
			{
                var dif = Input.mousePosition - origin;
                var rot = dif.x;
                // Yaw is the yaw at press minus pixels moved, one degree per pixel: 30 pixels
                // right of origin turns the target 30 degrees the other way.
                DragTarget.eulerAngles = new Vector3(DragTarget.eulerAngles.x, offset - rot, DragTarget.eulerAngles.z);
			}
		}
	}

	public void OnPointerDown(PointerEventData eventData){
		isDown = true;
        origin = Input.mousePosition;
        offset = DragTarget.eulerAngles.y;
	}

	public void OnPointerUp(PointerEventData eventData){
		isDown = false;
		dragVelocity = -eventData.delta.x;
	}

	public void OnPointerEnter(PointerEventData eventData){
		isValid = true;
	}

	public void OnPointerExit(PointerEventData eventData){
		isValid = false;
	}
}
