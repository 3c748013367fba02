/*
 * Orbits the camera around the world origin with drag gestures and moves it toward or away from
 * the origin with pinch gestures, both within fixed limits. Start sets a custom perspective
 * projection and places the camera at a default pose or at the pose saved in PlayerPrefs.
 * OnDestroy writes the pose back. The gesture handlers do nothing until Start has cached the
 * transform.
 */
using UnityEngine;

/// <summary>
/// Mouse look provides control for the mouse actions
/// </summary>
[AddComponentMenu("Camera-Control/Mouse Look")]
public class MouseLook : MonoBehaviour
{
    /// <summary>
    /// When true, OnDestroy leaves the saved pose unchanged.
    /// </summary>
    public static bool IgnoreCameraSave = false;

    Vector3 startingRotation;
    float fov = 60;
    private float aspect;
    Matrix4x4 perspective;
    float near = 0.3f;
    float far = 1000;
    /// <summary>
    /// Pitch limits in degrees, compared with eulerAngles.x, which Unity reports in the range 0 to
    /// 360.
    /// </summary>
    int xRotationMax = 45;
    int xRotationMin = 5;
    /// <summary>
    /// Yaw limits in degrees around 180, which is where the default rotation of -180 lands.
    /// </summary>
    int yRotationMax = 220;
    int yRotationMin = 140;
    /// <summary>
    /// Limits on the distance from the origin, in world units.
    /// </summary>
    public int ZoomMax = 23;
    public int ZoomMin = 15;
    Vector3 DefaultPosition = new Vector3(0, 6, 20);
    Vector3 DefaultRotation = new Vector3(13.0f, -180.0f, -6.0f);

    private void OnDrag(DragGesture gesture)
    {
        if (cachedTransform == null)
            return;

        float currentX = cachedTransform.rotation.eulerAngles.x;
        float currentY = cachedTransform.rotation.eulerAngles.y;

        // Example: a DeltaMove.y of 20 gives newX = currentX - 1. The pitch is applied only if
        // that result stays between 5 and 45.
        float newX = currentX - gesture.DeltaMove.y * 0.05f;
        float newY = currentY + gesture.DeltaMove.x * 0.05f;

        // Each axis is checked on its own, so a diagonal drag still turns along whichever axis
        // stays in range.
        if (newX <= xRotationMax && newX >= xRotationMin)
            cachedTransform.RotateAround(Vector3.zero, cachedTransform.right, -gesture.DeltaMove.y * 0.05f);

        if (newY <= yRotationMax && newY >= yRotationMin)
            cachedTransform.RotateAround(Vector3.zero, Vector3.up, gesture.DeltaMove.x * 0.05f);
    }

    private void OnPinch(PinchGesture gesture)
    {
        if (cachedTransform == null)
            return;

        var distanceFromTarget = Vector3.Distance(cachedTransform.position, Vector3.zero);
        // A positive Delta moves toward the origin only while the camera is farther than ZoomMin.
        // A negative Delta moves it away only while it is nearer than ZoomMax. The check uses the
        // distance before the move, so one step can pass a limit slightly.
        if ((gesture.Delta > 0 && distanceFromTarget > ZoomMin) || (gesture.Delta < 0 && distanceFromTarget < ZoomMax))
        {
            // A Delta of 100 or more is ignored. A Delta of 40 moves the camera 1 unit forward.
            if(gesture.Delta < 100)
                cachedTransform.position += cachedTransform.forward * gesture.Delta * 0.025f;
        }
    }

    private Transform cachedTransform;

    void Start()
    {
        cachedTransform = transform;
        aspect = Screen.width / (float)Screen.height;

        //set up custom projection matrix:
        perspective = Matrix4x4.Perspective(fov, aspect, near, far);
        GetComponent<Camera>().projectionMatrix = perspective;

        // && binds tighter than ||, so the default pose is used when no pose is saved or when the
        // current battle is TheBazaar.
        if (PlayerPrefs.HasKey("BCPx") == false || BattleSystem.CurrentBattle != null && BattleSystem.CurrentBattle.BattleData != null && BattleSystem.CurrentBattle.BattleData.BattleType == TorlaNex.MightAndMayhem.Client.Models.BattleSystem.BattleTypes.TheBazaar)
        {
            Debug.Log("Setting Default Camera position.");
            cachedTransform.position = DefaultPosition;
            cachedTransform.localEulerAngles = DefaultRotation;
        }
        else
        {
            // Any missing key is filled from the current transform, so the reads below get that
            // value instead of 0.
            if (!PlayerPrefs.HasKey("BCPx"))
                PlayerPrefs.SetFloat("BCPx", cachedTransform.position.x);

            if (!PlayerPrefs.HasKey("BCPy"))
                PlayerPrefs.SetFloat("BCPy", cachedTransform.position.y);

            if (!PlayerPrefs.HasKey("BCPz"))
                PlayerPrefs.SetFloat("BCPz", cachedTransform.position.z);

            if (!PlayerPrefs.HasKey("BCRx"))
                PlayerPrefs.SetFloat("BCRx", cachedTransform.localEulerAngles.x);

            if (!PlayerPrefs.HasKey("BCRy"))
                PlayerPrefs.SetFloat("BCRy", cachedTransform.localEulerAngles.y);

            cachedTransform.position = new Vector3(PlayerPrefs.GetFloat("BCPx"), PlayerPrefs.GetFloat("BCPy"), PlayerPrefs.GetFloat("BCPz"));
            // Roll is forced to 0, unlike the -6 in DefaultRotation, because roll is never saved.
            cachedTransform.localEulerAngles = new Vector3(PlayerPrefs.GetFloat("BCRx"), PlayerPrefs.GetFloat("BCRy"), 0);
        }
    }

    private void OnDestroy()
    {
        if (IgnoreCameraSave)
            return;

        // These keys are read back by Start the next time the camera is created.
        PlayerPrefs.SetFloat("BCPx", cachedTransform.position.x);
        PlayerPrefs.SetFloat("BCPy", cachedTransform.position.y);
        PlayerPrefs.SetFloat("BCPz", cachedTransform.position.z);

        PlayerPrefs.SetFloat("BCRx", cachedTransform.localEulerAngles.x);
        PlayerPrefs.SetFloat("BCRy", cachedTransform.localEulerAngles.y);
    }
}

public class QueuedText
{
    public BattleAbilityEffect Effect;
    public QueuedTextTypes Type;
    public QueuedTextTriggers Trigger;
    public float Amount;
    public string Icon;
    public string Source;
    public int SourceLanguageId;

    public QueuedText(BattleAbilityEffect effect, float amount, QueuedTextTypes type, QueuedTextTriggers trigger, string icon = "", string source = "", int sourceLanguageId = 0)
    {
        Effect = effect;
        Amount = amount;
        Type = type;
        Trigger = trigger;
        Icon = icon;
        Source = source;
        SourceLanguageId = sourceLanguageId;
    }
}
