using UnityEngine;

/// <summary>
/// A short point-of-view shot from a caster toward its target. It stands at offset from the point
/// between them, or from the source itself with spawnAtSource, always looking at the target;
/// with followSource it keeps its place beside the moving source. Unload hands the view back.
/// </summary>
public class POVCamera : BattleCamera
{
    private Transform source;
    private Transform target;
    private Vector3 offset;
    private bool spawnAtSource;
    private bool followSource;

    public static POVCamera Create(Transform source, Transform target, Vector3 offset, bool spawnAtSource = false, bool followSource = false)
    {
        if (source == null || target == null)
        {
            return null;
        }

        GameObject go = new GameObject("POVCamera");
        go.AddComponent<Camera>();

        POVCamera cam = go.AddComponent<POVCamera>();
        cam.CameraType = CameraTypes.POV;
        cam.source = source;
        cam.target = target;
        cam.offset = offset;
        cam.spawnAtSource = spawnAtSource;
        cam.followSource = followSource;

        BattleSceneLoader.AddChild(go.transform, BattleSceneLoader.BattleObjectTypes.Default);

        cam.Place();

        return cam;
    }

    private void Place()
    {
        Vector3 anchor = spawnAtSource ? source.position : (source.position + target.position) * 0.5f;

        transform.position = anchor + offset;
        transform.LookAt(target.position);
    }

    protected override void UpdatePosition()
    {
        if (!followSource || source == null || target == null)
        {
            return;
        }

        Place();
    }
}
