using UnityEngine;

/// <summary>
/// Keeps the camera on a sphere around Target: Yaw turns around the vertical axis, Pitch tilts up
/// from the horizon, both in degrees, at Distance units. The pose is saved on destroy and restored
/// on start unless presets are ignored.
/// </summary>
public class HomeSceneCamera_Orbit : HomeSceneCamera
{
    public Transform Target;

    public float Distance = 700f;
    public float Yaw = 0f;
    public float Pitch = 10f;

    Transform cachedTransform;

    void Start()
    {
        cachedTransform = transform;

        if (!IgnorePresets && PlayerPrefs.HasKey("HCamDs"))
        {
            Distance = PlayerPrefs.GetFloat("HCamDs");
            Yaw = PlayerPrefs.GetFloat("HCamYw");
            Pitch = PlayerPrefs.GetFloat("HCamPt");
        }
    }

    void LateUpdate()
    {
        Vector3 center = Target != null ? Target.position : Vector3.zero;
        Quaternion rotation = Quaternion.Euler(Pitch, Yaw, 0f);

        cachedTransform.position = center + rotation * (Vector3.back * Distance);
        cachedTransform.rotation = rotation;
    }

    void OnDestroy()
    {
        PlayerPrefs.SetFloat("HCamDs", Distance);
        PlayerPrefs.SetFloat("HCamYw", Yaw);
        PlayerPrefs.SetFloat("HCamPt", Pitch);
    }
}
