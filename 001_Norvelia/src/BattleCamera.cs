using UnityEngine;

/// <summary>
/// The camera a battle is seen through. The environment scene may bring one; otherwise Create
/// makes an orbital one that looks at the centre of the field. The latest camera shown is the
/// current one: it takes over from the one before it until it is unloaded, and ShakeCamera shakes
/// it.
/// </summary>
public class BattleCamera : MonoBehaviour
{
    public enum CameraTypes
    {
        Orbital,
        POV
    }

    public CameraTypes CameraType = CameraTypes.Orbital;

    /// <summary>
    /// Where Create places an orbital camera: this far behind the local team's side of the field
    /// and this high, looking at the centre.
    /// </summary>
    public float Distance = 18f;
    public float Height = 9f;

    public Camera CachedCamera;

    private static BattleCamera current;
    private BattleCamera previous;

    private float shakeMax;
    private float shakeTime;
    private float shakeTimeLeft;
    private Vector3 shakeOffset = Vector3.zero;

    public static BattleCamera Create(CameraTypes type)
    {
        GameObject go = new GameObject("BattleCamera");
        go.AddComponent<Camera>();

        BattleCamera cam = go.AddComponent<BattleCamera>();
        cam.CameraType = type;

        BattleSceneLoader.AddChild(go.transform, BattleSceneLoader.BattleObjectTypes.Environment);

        if (type == CameraTypes.Orbital)
        {
            cam.transform.position = new Vector3(0f, cam.Height, cam.Distance);
            cam.transform.LookAt(Vector3.zero);
        }

        return cam;
    }

    /// <summary>
    /// Shakes the current camera by up to shakeMax units, fading out over shakeTime seconds. A new
    /// shake replaces one still running.
    /// </summary>
    public static void ShakeCamera(float shakeMax, float shakeTime)
    {
        if (current == null)
        {
            return;
        }

        current.shakeMax = shakeMax;
        current.shakeTime = shakeTime;
        current.shakeTimeLeft = shakeTime;
    }

    protected virtual void Awake()
    {
        if (CachedCamera == null)
        {
            CachedCamera = GetComponentInChildren<Camera>();
        }

        previous = current;
        current = this;

        if (previous != null && previous.CachedCamera != null)
        {
            previous.CachedCamera.enabled = false;
        }
    }

    public void Unload()
    {
        Destroy(gameObject);
    }

    protected virtual void OnDestroy()
    {
        if (current != this)
        {
            return;
        }

        current = previous;

        if (current != null && current.CachedCamera != null)
        {
            current.CachedCamera.enabled = true;
        }
    }

    /// <summary>
    /// Moves the camera for this frame before any shake is added.
    /// </summary>
    protected virtual void UpdatePosition()
    {
    }

    private void LateUpdate()
    {
        // Last frame's shake is taken off first, so the shake never drifts the camera.
        transform.position -= shakeOffset;
        shakeOffset = Vector3.zero;

        UpdatePosition();

        if (shakeTimeLeft <= 0f)
        {
            return;
        }

        shakeTimeLeft -= Time.deltaTime;

        float strength = shakeTime > 0f ? shakeMax * Mathf.Clamp01(shakeTimeLeft / shakeTime) : 0f;
        shakeOffset = new Vector3(Random.Range(-strength, strength), Random.Range(-strength, strength), 0f);
        transform.position += shakeOffset;
    }
}
