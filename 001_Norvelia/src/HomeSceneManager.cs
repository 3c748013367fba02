using System;
using UnityEngine;

/// <summary>
/// Root of the home scene (loaded additively by the main menu and its tutorial). Once the scene
/// has started it publishes its camera and raises OnSceneLoaded; every HomeSceneObject below it is
/// initialized then.
/// </summary>
public class HomeSceneManager : MonoBehaviour
{
    public static Action OnSceneLoaded;

    /// <summary>
    /// Raised when the tutorial's castle upgrade has played out.
    /// </summary>
    public static Action OnTutorialUpgradeCompleted;

    /// <summary>
    /// While set, the tutorial drives the scene: taps on scene objects are ignored.
    /// </summary>
    public static bool TutorialOverride = false;

    public static HomeSceneManager ActiveInstance;
    public static Camera ActiveSceneCamera;

    public Camera SceneCamera;

    /// <summary>
    /// The castle object that the tutorial's upgrade punches.
    /// </summary>
    public GameObject Castle;

    void Awake()
    {
        ActiveInstance = this;
        ActiveSceneCamera = SceneCamera != null ? SceneCamera : GetComponentInChildren<Camera>();
    }

    void Start()
    {
        foreach (HomeSceneObject obj in GetComponentsInChildren<HomeSceneObject>(true))
        {
            obj.Init();
        }

        if (OnSceneLoaded != null)
        {
            OnSceneLoaded();
        }
    }

    void OnDestroy()
    {
        if (ActiveInstance == this)
        {
            ActiveInstance = null;
            ActiveSceneCamera = null;
        }
    }

    /// <summary>
    /// Plays the castle upgrade of the tutorial, then raises OnTutorialUpgradeCompleted.
    /// </summary>
    public void TutorialUpgrade()
    {
        if (Castle != null)
        {
            LeanTween.punchScale(Castle, 0.1f, 1f).setOnComplete(RaiseTutorialUpgradeCompleted);
        }
        else
        {
            RaiseTutorialUpgradeCompleted();
        }
    }

    void RaiseTutorialUpgradeCompleted()
    {
        if (OnTutorialUpgradeCompleted != null)
        {
            OnTutorialUpgradeCompleted();
        }
    }
}
