/*
 * Loading screen whose progress bar eases each frame toward a static target that other code sets,
 * shown over a background prefab chosen at random on every launch but the first. Awake builds the
 * background, resets progress and, if the game is in the Startup state, starts the server
 * connection.
 */
using UnityEngine;
using UnityEngine.UI;

public class StartupScreen : UI_Menu
{
  public Slider ProgressBar;
  public Transform BackgroundContainer;
  private RectTransform ActiveBackground;
  /// <summary>
  /// Static so progress can be set without an instance; Update moves CurrentProgressValue toward
  /// it.
  /// </summary>
  public static float TargetProgressValue;
  public static float CurrentProgressValue;
  public static StartupScreen ActiveInstance;
  public static int cachedBG = 1;

  public static void Show()
  {
    if (ActiveInstance != null)
      return;
    Display("StartupScreen", true);
  }

  public static void Hide()
  {
    if (ActiveInstance == null)
      return;
    ActiveInstance.Close();
  }

  protected override void Awake()
  {
    base.Awake();
    if (this.BackgroundContainer != null)
    {
      if(ActiveBackground != null)
        Destroy(ActiveBackground.gameObject);
      // The presence of the PlayerPrefs key marks an earlier launch; the first launch always uses
      // background 1 and sets the key.
      if(PlayerPrefs.HasKey("hsls"))
        StartupScreen.cachedBG = MathUtils.GetRandomInt(1, 7);
      else
      {
        PlayerPrefs.SetInt("hsls", 1);
        StartupScreen.cachedBG = 1;
      }
      // The prefab is loaded by path from the index, then parented with unit scale and zero offset
      // and size delta.
      GameObject img = UnityEngine.Object.Instantiate<GameObject>(Resources.Load("UI/LoadingScreens/LS" + StartupScreen.cachedBG.ToString()) as GameObject);
      ActiveBackground = img.GetComponent<RectTransform>();
      ActiveBackground.SetParent(BackgroundContainer);
      ActiveBackground.localScale = Vector3.one;
      ActiveBackground.anchoredPosition = Vector2.zero;
      ActiveBackground.sizeDelta = Vector2.zero;
    }
    StartupScreen.ActiveInstance = this;
    StartupScreen.CurrentProgressValue = 0.0f;
    StartupScreen.TargetProgressValue = 0.0f;
    this.ProgressBar.value = 0.0f;
    // Opening the screen in the Startup state starts the server connection.
    if (Game.gameState == GameRunningState.Startup)
      Game.TransitionGameState(GameRunningState.GameServerConnecting);
  }

  protected override void Update()
  {
    base.Update();
    // Using deltaTime as t closes that fraction of the remaining gap each frame: from 0 toward 1
    // with a frame of 0.016 s, the value becomes 0.016. It approaches the target without quite
    // reaching it.
    StartupScreen.CurrentProgressValue = Mathf.Lerp(StartupScreen.CurrentProgressValue, StartupScreen.TargetProgressValue, Time.deltaTime);
    this.ProgressBar.value = StartupScreen.CurrentProgressValue;
  }
}
