/*
 * Shows 3D objects inside a UI RawImage by putting them in front of an orthographic camera whose
 * render texture the image displays. Without a camera argument, a new camera is made on a
 * container under a shared, persistent UI3D root, with containers spaced 1000 units apart on x so
 * their views stay separate. Each attached object is moved in front of the camera, set to the UI
 * layer that the camera culls on, and can be lowered and framed by its collider or renderer
 * bounds. The camera gets an AutoDestroyWhenTargetIsNull component initialised with the image's
 * transform.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static class RawImageExtensions
{
    private static float _nextPosition = 0;
    /// <summary>
    /// Each read advances the slot and wraps at 20: starting from 0, reads return 1, 2, … 19, 0, 1
    /// and so on.
    /// </summary>
    private static float nextPosition
    {
        get
        {
            _nextPosition = (_nextPosition + 1) % 20;
            return _nextPosition;
        }
    }

    private static GameObject _instanceObj;
    private static Transform _instance;

    /// <summary>
    /// Lazily creates the UI3D root once, keeps it across scene loads and hands it to
    /// ManagerInit.AddChild.
    /// </summary>
    private static Transform instance
    {
        get
        {
            if (_instanceObj == null)
            {
                _instanceObj = new GameObject("UI3D");
                UnityEngine.Object.DontDestroyOnLoad(_instanceObj);
                _instance = _instanceObj.transform;
                ManagerInit.AddChild(_instance);
            }

            return _instance;
        }
    }

    public static Camera Render3D(this RawImage targetImage, GameObject obj, Camera targetCamera = null, bool fitToBounds = false, float focusDistance = 1, bool focusNewOnly = false)
    {
        return AttachToUI(targetImage, new List<GameObject>() { obj }, targetCamera, fitToBounds, focusDistance, focusNewOnly);
    }

    public static Camera Render3D(this RawImage targetImage, List<GameObject> objs, Camera targetCamera = null, bool fitToBounds = false, float focusDistance = 1, bool focusNewOnly = false)
    {
        return AttachToUI(targetImage, objs, targetCamera, fitToBounds, focusDistance, focusNewOnly);
    }

    /// <summary>
    /// Null image or list returns null with nothing changed; null entries in the list are skipped.
    /// </summary>
    public static Camera AttachToUI(RawImage targetImage, List<GameObject> objs, Camera targetCamera = null, bool fitToBounds = false, float focusDistance = 1, bool focusNewOnly = false)
    {
        if (objs == null || targetImage == null)
        {
            return null;
        }

        if (targetCamera == null)
        {
            targetCamera = nextCamera;
        }

        Resources.UnloadUnusedAssets();

        if (targetCamera.targetTexture == null)
        {
            // Square texture sized to the power of two closest to the larger screen side; for
            // example 1920 by 1080 gives 2048.
            int size = Mathf.ClosestPowerOfTwo((Screen.width > Screen.height ? Screen.width : Screen.height));

            // A camera that already has a target texture keeps it, so a reused camera keeps
            // drawing into the same texture.
            targetCamera.targetTexture = new RenderTexture(size, size, 24);
        }

        targetImage.texture = targetCamera.targetTexture;

        foreach (GameObject obj in objs)
        {
            if (obj == null)
            {
                continue;
            }

            Transform target = obj.transform;

            target.SetParent(targetCamera.transform);
            // Puts each object 500 units ahead of the camera, turned 180 degrees about y so it
            // faces the lens, and resets its scale to 1.
            target.localPosition = new Vector3(0, 0, 500);
            target.localRotation = Quaternion.Euler(target.localEulerAngles.x, 180, target.localEulerAngles.z);
            target.localScale = Vector3.one;

            // Must match the camera's culling mask, which only includes the UI layer, or the
            // object would not appear in the texture.
            SetLayerRecursively(target, "UI");

            if (fitToBounds)
            {
                bool colliders = false;

                // Bounds start at the object's position with zero size, so colliders are used when
                // any exist and renderers only when none do.
                Bounds bounds = new Bounds(target.position, Vector3.zero);

                foreach (Collider collider in obj.GetComponentsInChildren<Collider>())
                {
                    colliders = true;

                    bounds.Encapsulate(collider.bounds);
                }

                if (!colliders)
                {
                    foreach (Renderer renderer in obj.GetComponentsInChildren<Renderer>())
                    {
                        bounds.Encapsulate(renderer.bounds);
                    }
                }

                // Lowers the object by half its bounds height; for example extents.y 2 puts it at
                // y = -2.
                target.localPosition = new Vector3(target.localPosition.x, bounds.extents.y * -1, target.localPosition.z);
            }
        }

        if (fitToBounds)
        {
            AlertManager.RegisterEvent(0.01f, (object[] o) =>
            {
                // The size is set in a callback registered with AlertManager for 0.01 instead of
                // immediately. With focusNewOnly false it measures the whole camera object,
                // including anything attached earlier; for example extents.y 3 and focusDistance
                // 1.2 give an orthographic size of 3.6.
                targetCamera.orthographicSize = CalculateBounds(focusNewOnly ? objs : new List<GameObject>() { targetCamera.gameObject }).extents.y * focusDistance;
            });
        }

        AutoDestroyWhenTargetIsNull autoDestory = targetCamera.gameObject.GetComponent<AutoDestroyWhenTargetIsNull>();

        if (autoDestory == null)
        {
            autoDestory = targetCamera.gameObject.AddComponent<AutoDestroyWhenTargetIsNull>();
        }

        autoDestory.Init(targetImage.transform);

        return targetCamera;
    }

    /// <summary>
    /// The first object's position seeds the bounds, and each object then adds its colliders, or
    /// its renderers if it has no colliders. An empty list returns a default zero-size bounds at
    /// the origin.
    /// </summary>
    private static Bounds CalculateBounds(List<GameObject> objs)
    {
        bool colliders = false;

        Bounds bounds = new Bounds();

        foreach (GameObject obj in objs)
        {
            if (!colliders)
            {
                colliders = true;

                bounds = new Bounds(obj.transform.position, Vector3.zero);
            }

            bool individualCollider = false;

            foreach (Collider collider in obj.GetComponentsInChildren<Collider>())
            {
                individualCollider = true;

                bounds.Encapsulate(collider.bounds);
            }

            if (!individualCollider)
            {
                foreach (Renderer renderer in obj.GetComponentsInChildren<Renderer>())
                {
                    bounds.Encapsulate(renderer.bounds);
                }
            }
        }

        return bounds;
    }

    /// <summary>
    /// GetComponentsInChildren includes t itself, which is the branch that sets the layer; every
    /// other transform found is handled by a recursive call.
    /// </summary>
    private static void SetLayerRecursively(Transform t, string layerName)
    {
        Transform[] children = t.GetComponentsInChildren<Transform>();

        foreach (Transform child in children)
        {
            if (child != t)
            {
                SetLayerRecursively(child, layerName);
            }
            else
            {
                t.gameObject.layer = LayerMask.NameToLayer(layerName);
            }
        }
    }

    /// <summary>
    /// Each read adds a new camera on a new container; it culls only the UI layer and clears to
    /// grey with zero alpha.
    /// </summary>
    private static Camera nextCamera
    {
        get
        {
            Camera render = nextContainer.AddComponent<Camera>();

            render.orthographic = true;
            render.cullingMask = 1 << LayerMask.NameToLayer("UI");
            render.clearFlags = CameraClearFlags.SolidColor;
            render.backgroundColor = new Color(0.5f, 0.5f, 0.5f, 0);
            render.orthographicSize = 10;

            return render;
        }
    }

    private static GameObject nextContainer
    {
        get
        {
            float next = nextPosition;

            // Skips slots whose container name already exists; if all 20 slots are taken, slots
            // past 19 are tried in turn.
            int tries = 0;
            while (cameraExistsInHierarchy(next))
            {
                next = ++tries < 20 ? nextPosition : tries;
            }

            GameObject obj = new GameObject(string.Format("Cam{0}", next));

            Transform target = obj.transform;

            target.SetParent(instance);
            target.localPosition = new Vector3(next * 1000, 0, 0);

            obj.AddComponent<AutoDestroyWhenEmpty>();

            return obj;
        }
    }

    /// <summary>
    /// Enumerating a Transform visits its direct children, so this compares the Cam names directly
    /// under the UI3D root.
    /// </summary>
    private static bool cameraExistsInHierarchy(float pos)
    {
        foreach (Transform child in instance.GetComponentInChildren<Transform>())
        {
            if (child.name == string.Format("Cam{0}", pos))
            {
                return true;
            }
        }

        return false;
    }
}
