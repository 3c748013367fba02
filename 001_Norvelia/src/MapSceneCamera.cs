using UnityEngine;

/// <summary>
/// A simple class that pans a camera in the x/y plane, according to finger drag gestures. That is, objects under the finger
/// should feel "attached" to the finger, so as you slide your finger, objects should follow it faithfully.
/// </summary>

[RequireComponent(typeof(DragRecognizer))]
[AddComponentMenu("FingerGestures/Toolbox/Camera/Pan")]
public class MapSceneCamera : MonoBehaviour
{
    /// <summary>
    /// This hacky bool is to check if we should use presets or not. We don't want to be using presets the first time we come in from a battle scene.
    /// We need to use these on needle moving, tho, because the player might've breaked the build and destroyed that script's OnDestroy event.
    /// </summary>
    public static bool IgnorePresets = false;

    /// <summary>
    /// The currently active camera.
    /// </summary>
    public static MapSceneCamera ActiveCamera = null;

    /// <summary>
    /// Sensitivity multiplier when panning via a finger drag.
    /// </summary>
    public float sensitivity = 1f;

    /// <summary>
    /// How fast the camera moves to the destination position. Setting this to 0 will snap instantly to the next position.
    /// </summary>
    public float smoothSpeed = 10f;

    /// <summary>
    /// Only the box is applied by ConstrainToMoveArea; when a mesh is assigned, positions pass
    /// through unchanged.
    /// </summary>
    public BoxCollider boxConstraint; // if set, the camera will be confined to remain within this box
    public MeshCollider meshConstraint; // if set, the camera will be confined to remain within this mesh

    public bool allowPinchZoom = true;
    public float pinchZoomSensitivity = 8f;
    /// <summary>
    /// Zoom is the camera's world height: Update writes zoomLevel straight into idealPos.y, so
    /// these bound the height.
    /// </summary>
    public float minZoom;
    public float maxZoom = 10;

    // the following delegate can be used to perform additional logic when the pan event occurs
    public delegate void PanEventHandler(MapSceneCamera source, Vector3 move);
    public event PanEventHandler OnPan;

    /// <summary>
    /// Camera height in world units; saved to "MCamZm" on destroy and restored in Awake.
    /// </summary>
    float zoomLevel = 0;
    /// <summary>
    /// Drags arriving before this time are dropped, so a pinch does not also pan the map.
    /// </summary>
    float nextDragTime = 0;
    Vector3 idealPos;

    // cache transform for better performance
    Transform cachedTransform;

    DragGesture dragGesture; // current drag gesture being performed

    void Awake()
    {
        cachedTransform = transform;
        MapSceneCamera.ActiveCamera = this;

        // load camera's latest position and rotation
        if (IgnorePresets)
        {
            // The flag is consumed here, so only the first camera after it is set skips the saved
            // view; later loads restore presets again.
            IgnorePresets = false;
            zoomLevel = 7;
        }
        else
        {
            // Seed defaults on first run so the unconditional reads below always find a key.
            if (!PlayerPrefs.HasKey("MCamPx")) { PlayerPrefs.SetFloat("MCamPx", .23f); }
            if (!PlayerPrefs.HasKey("MCamPy")) { PlayerPrefs.SetFloat("MCamPy", 7f); }
            if (!PlayerPrefs.HasKey("MCamPz")) { PlayerPrefs.SetFloat("MCamPz", -.34f); }

            // The stored rotation is read back as raw quaternion components; the four keys must
            // stay in x, y, z, w order.
            if (!PlayerPrefs.HasKey("MCamRx")) { PlayerPrefs.SetFloat("MCamRx", cachedTransform.rotation.x); }
            if (!PlayerPrefs.HasKey("MCamRy")) { PlayerPrefs.SetFloat("MCamRy", cachedTransform.rotation.y); }
            if (!PlayerPrefs.HasKey("MCamRz")) { PlayerPrefs.SetFloat("MCamRz", cachedTransform.rotation.z); }
            if (!PlayerPrefs.HasKey("MCamRw")) { PlayerPrefs.SetFloat("MCamRw", cachedTransform.rotation.w); }

            if (!PlayerPrefs.HasKey("MCamZm")) { PlayerPrefs.SetFloat("MCamZm", 7f); }
            zoomLevel = PlayerPrefs.GetFloat("MCamZm");
        }

        // Runs in both branches: when presets are ignored, this still applies the last saved
        // position and rotation, and only zoom is forced to 7.
        cachedTransform.position = new Vector3(PlayerPrefs.GetFloat("MCamPx", .23f), PlayerPrefs.GetFloat("MCamPy", 7f), PlayerPrefs.GetFloat("MCamPz", -.34f));
        cachedTransform.rotation = new Quaternion(PlayerPrefs.GetFloat("MCamRx", cachedTransform.rotation.x), PlayerPrefs.GetFloat("MCamRy", cachedTransform.rotation.y), PlayerPrefs.GetFloat("MCamRz", cachedTransform.rotation.z), PlayerPrefs.GetFloat("MCamRw", cachedTransform.rotation.w));

        // Start the target at the restored position so the camera does not glide away on its first
        // frame.
        idealPos = cachedTransform.position;

        if (!GetComponent<DragRecognizer>())
        {
            Debug.LogWarning("No drag recognizer found on " + name + ". Disabling TBPan.");
            enabled = false;
            return;
        }
    }

    /// <summary>
    /// Persists the view at teardown; anything that skips OnDestroy leaves the previous values in
    /// place.
    /// </summary>
    void OnDestroy()
    {
        // save that data!
        PlayerPrefs.SetFloat("MCamPx", cachedTransform.position.x);
        PlayerPrefs.SetFloat("MCamPy", cachedTransform.position.y);
        PlayerPrefs.SetFloat("MCamPz", cachedTransform.position.z);

        PlayerPrefs.SetFloat("MCamRx", cachedTransform.rotation.x);
        PlayerPrefs.SetFloat("MCamRy", cachedTransform.rotation.y);
        PlayerPrefs.SetFloat("MCamRz", cachedTransform.rotation.z);
        PlayerPrefs.SetFloat("MCamRw", cachedTransform.rotation.w);

        PlayerPrefs.SetFloat("MCamZm", zoomLevel);
    }

    // called by FingerGestures on every drag gesture
    void OnDrag(DragGesture gesture)
    {
        if (Time.time < nextDragTime)
            return;

        // An ended gesture clears the pending drag, so no residual move is applied after release.
        dragGesture = (gesture.State == GestureRecognitionState.Ended) ? null : gesture;
    }

    void OnPinch(PinchGesture gesture)
    {
        // zoom by the pinch amount and hold off dragging for a moment
        zoomLevel = Mathf.Clamp(zoomLevel - gesture.Delta * pinchZoomSensitivity, minZoom, maxZoom);
        // Example: a pinch at time 10.0 blocks drag input until 10.25.
        nextDragTime = Time.time + 0.25f;
    }

    void Update()
    {
        // apply changes
        if (dragGesture != null)
        {
            // Each drag is consumed once per frame; a zero delta is skipped so OnPan only fires on
            // real movement.
            if (dragGesture.DeltaMove.SqrMagnitude() > 0)
            {
                Vector2 move = sensitivity * dragGesture.DeltaMove;

                // compute new camera position from finger move 
                Vector3 worldMove = (move.x * cachedTransform.right + move.y * cachedTransform.up);

                // move camera
                idealPos = (idealPos - worldMove);

                if (OnPan != null)
                    OnPan(this, worldMove);
            }

            dragGesture = null;
        }

        // Even if we aren't currently panning from a drag, we should check to see if we should still be interpolating our position to our idealPos.

        idealPos = ConstrainToMoveArea(idealPos);
        // Height is always forced to the zoom level after clamping, overriding any y from pans or
        // FlyTo.
        idealPos.y = zoomLevel;

        if (smoothSpeed > 0)
        {
            // Exponential ease: with smoothSpeed 10 at 60 fps each frame covers about 1/6 of the
            // remaining distance.
            cachedTransform.position = Vector3.Lerp(cachedTransform.position, idealPos, Time.deltaTime * smoothSpeed);
        }
        else
        {
            cachedTransform.position = idealPos;
        }
    }

    /// <summary>
    /// Snaps with no easing; worldPos.y becomes the new zoom level.
    /// </summary>
    public static void TeleportTo(Vector3 worldPos)
    {
        if (ActiveCamera == null)
            return;

        ActiveCamera.zoomLevel = worldPos.y;
        ActiveCamera.cachedTransform.position = ActiveCamera.idealPos = worldPos;
    }

    public static void FlyTo(Vector3 worldPos)
    {
        if (ActiveCamera == null)
            return;

        ActiveCamera.idealPos = new Vector3(worldPos.x, ActiveCamera.cachedTransform.position.y, worldPos.z);

        // A y of zero or below keeps the current zoom, so callers can pan without changing height.
        if (worldPos.y > 0) ActiveCamera.zoomLevel = worldPos.y;
    }

    /// <summary>
    /// Projects a point onto the plane through the camera that is spanned by its right and up axes.
    /// </summary>
    public Vector3 ConstrainToPanningPlane(Vector3 p)
    {
        // convert position to camera space
        Vector3 local = cachedTransform.InverseTransformPoint(p);

        // ignore z coordinate
        local.z = 0;

        // convert back to world space
        return cachedTransform.TransformPoint(local);
    }

    public Vector3 ConstrainToMoveArea(Vector3 p)
    {
        if (meshConstraint != null)
        {
            return p;
        }
        else if (boxConstraint != null)
        {
            Vector3 boxMin = boxConstraint.bounds.min;
            Vector3 boxMax = boxConstraint.bounds.max;

            // constrain object within box min/max
            p.x = Mathf.Clamp(p.x, boxMin.x, boxMax.x);
            p.z = Mathf.Clamp(p.z, boxMin.z, boxMax.z);
        }

        return p;
    }
}
