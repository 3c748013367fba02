/*
 * Moves the main camera, either to an offset from the first sub-target or to a fixed Position,
 * then restores it after Duration. The saved default position and rotation are static and shared
 * by every instance, so overlapping camera moves all return the camera to the pose it had before
 * the first of them. MoveCameraBack runs when a move finishes, or straight after an instant snap,
 * and restarts the single timed coroutine that restores the pose.
 */
using UnityEngine;
using System.Collections;

public class CA_CameraMove : CA_BaseAction
{
    public float MoveTime;
    public float Duration;
    public bool MoveToTarget;
    public Vector3 Position;
    public bool LookAt;

    /// <summary>
    /// Shared by all instances; while true, a new move does not overwrite the saved default pose.
    /// </summary>
    private static bool IsMoved = false;

    private static Vector3 CameraDefaultPos;
    private static Quaternion CameraDefaultRot;

    public CA_CameraMove()
        : base()
    {
    }

    public override void OnLoad()
    {
        base.OnLoad();

        ActionType = CineModAction.CameraMove;
    }

    public override void OnActivate()
    {
        base.OnActivate();

        if (Source == null)
        {
            return;
        }

        // Capture the pose only when the camera is at rest, so a second move during the first
        // keeps the original default.
        if(!IsMoved)
        {
            CameraDefaultPos = Camera.main.transform.position;
            CameraDefaultRot = Camera.main.transform.rotation;

            Debug.Log("CamTrans [" + CameraDefaultPos + "]");
        }

        // With MoveToTarget set but no sub-targets, nothing moves and no restore is scheduled.
        if (MoveToTarget)
        {
            if (SubTargets != null)
            {
                if (SubTargets.Count > 0)
                {
                    if (MoveTime > 0)
                    {
                        LeanTween.moveLocal(Camera.main.gameObject, SubTargets[0].GetWorldObject().transform.position + Position, MoveTime).setEase(LeanTweenType.linear).setOrientToPath(true).setOnComplete(MoveCameraBack);
                        IsMoved = true;
                    }
                    else
                    {
                        Camera.main.transform.position = SubTargets[0].GetWorldObject().transform.position + Position;
                        IsMoved = true;
                        MoveCameraBack();
                    }
                }
            }
        }
        else
        {
            LeanTween.moveLocal(Camera.main.gameObject, Position, MoveTime).setEase(LeanTweenType.linear).setOrientToPath(true).setOnComplete(MoveCameraBack);
            IsMoved = true;
        }
    }

    public void MoveCameraBack()
    {
        if (SubTargets != null && SubTargets.Count > 0 && LookAt)
        {
            Camera.main.transform.LookAt(SubTargets[0].GetWorldObject().transform);
        }

        // Stopping first restarts the countdown, so each completed move waits the full Duration
        // before the restore.
        StopCoroutine("WaitToMoveBack");
        StartCoroutine("WaitToMoveBack");
    }

    System.Collections.IEnumerator WaitToMoveBack()
    {
        yield return new WaitForSeconds(Duration);
        Debug.Log("Moving camera back");

        Camera.main.transform.position = CameraDefaultPos;
        Camera.main.transform.rotation = CameraDefaultRot;
        IsMoved = false;
    }
}
