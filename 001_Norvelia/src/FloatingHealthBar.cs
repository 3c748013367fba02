/*
 * Draws a health slider above one battle character that appears when its health changes and then
 * fades out. Init binds the bar to a CharacterManager, sets the starting fill and subscribes to
 * BattleEvents.OnVisualHealthModified. Each matching event makes the bar fully visible, tweens the
 * fill to the new health ratio over 0.75 s and asks AlertManager to start a 0.75 s fade after 2 s.
 * When the fade ends, the bar is deactivated. Every frame, Update keeps the bar over the character
 * and tints it from red to green according to the slider value.
 */
using UnityEngine;

public class FloatingHealthBar : MonoBehaviour
{
    public UnityEngine.UI.Slider HealthBar;
    public UnityEngine.UI.Image HealthBarForeground;
    public UnityEngine.UI.Image HealthBarBackground;
    CharacterManager	Source;
    RectTransform	cachedTransform;

    public void Awake()
    {
        // Both images start transparent, so the bar stays invisible until EnableBar or a health
        // event raises their alpha.
        DisplayUtils.SetAlpha(HealthBarForeground, 0f);
        DisplayUtils.SetAlpha(HealthBarBackground, 0f);
    }

    public void	Init(CharacterManager source)
    {
        cachedTransform = GetComponent<RectTransform>();
        if (source == null)
            return;

        Source = source;

        BattleEvents.OnVisualHealthModified += OnVisualHealthModified;

        // Casting to float avoids integer division: 30 of 120 health gives 0.25 instead of 0.
        HealthBar.value = (float)Source.CachedCharacter.CurrentHealth / Source.CachedCharacter.Health;
        HealthBar.gameObject.SetActive (false);

    }
    // PUBLIC
    public void	EnableBar()
    {
        HealthBar.gameObject.SetActive (true);
        DisplayUtils.SetAlpha(HealthBarForeground, 1f);
        DisplayUtils.SetAlpha(HealthBarBackground, .5f);
    }

    public void	DisableBar()
    {
        HealthBar.gameObject.SetActive (false);
    }

    // PRIVATE
    void OnVisualHealthModified(CharacterManager character)
    {
        if (gameObject == null)
            return;

        if (HealthBar == null)
            return;

        if (Source == null)
            return;

        if (character != Source)
            return;

        // Cancel any existing actions
        LeanTween.cancel(gameObject);

        HealthBar.gameObject.SetActive(true);
        DisplayUtils.SetAlpha(HealthBarForeground, 1f);
        DisplayUtils.SetAlpha(HealthBarBackground, .5f);

        // Get the current and the target health fill values
        float from = HealthBar.value;
        float to = (float)Source.CachedCharacter.CurrentHealth / Source.CachedCharacter.Health;

        // Create a tween to animate
        LeanTween.value(gameObject, OnTweenUpdate, from, to, 0.75f).setEase(LeanTweenType.linear).setUseEstimatedTime(true);
		
        // Register an alert event
        AlertManager.RegisterEvent(2f, BeginFadeOut);
    }

    void BeginFadeOut(object[] parameters)
    {
        // Unity's overloaded equality makes this true once the component has been destroyed, which
        // can happen before the delayed callback runs.
        if (this == null)
            return;

        // Create a tween to animate
        LeanTween.value (gameObject, OnFadeUpdate, 1f, 0f, 0.75f).setOnComplete(OnFadeComplete).setEase(LeanTweenType.linear).setUseEstimatedTime(true);
    }

    void OnTweenUpdate(float progress)
    {
        if (this == null)
            return;

        if (HealthBar == null)
            return;
    
        UpdatePosition();

        HealthBar.value = progress;
    }

    void OnFadeUpdate(float progress)
    {
        if (this == null)
            return;

        if (HealthBar == null)
            return;

        UpdatePosition();

        DisplayUtils.SetAlpha(HealthBarForeground, progress);
        // The background stays at half the foreground's alpha, matching the 1 and 0.5 used when
        // the bar is shown.
        DisplayUtils.SetAlpha(HealthBarBackground, progress / 2f);
    }

    void OnFadeComplete()
    {
        if (this == null)
            return;

        if (HealthBar == null)
            return;

        HealthBar.gameObject.SetActive(false);
    }

    void UpdatePosition()
    {
        // ALWAYS try to update the position
        GameObject worldObject = Source.GetWorldObject();
        if (worldObject != null)
        {
            Vector3 worldPos = RectTransformUtility.WorldToScreenPoint(Camera.main, worldObject.transform.position);
            worldPos.x -= 50f;
            worldPos.y += 150f;

            Canvas canvas = gameObject.GetComponentInParent<Canvas>();
            if (cachedTransform != null)
            {
                cachedTransform.anchoredPosition = worldPos / ((canvas == null || canvas.scaleFactor == 0f) ? 1f : canvas.scaleFactor);
            }
        }
    }

    void Update()
    {
        if (Source == null)
            return;

        if (HealthBar == null)
            return;

        UpdatePosition();

        // Red falls and green rises around a value of 0.5. A value of 1 gives (0, 1) green, 0.5
        // gives (1, 1) yellow, 0.25 gives (1, 0.5) orange and 0 gives red.
        float unramped = Mathf.Max(0f, HealthBar.value - .5f) * 2f;
        float r = 1f - unramped;
        float g = Mathf.Min(1f, HealthBar.value * 2f);

        // The current alpha is kept, so this per-frame tint does not undo the fade.
        HealthBarForeground.color = new Color(r, g, 0f, HealthBarForeground.color.a);
    }

    public void OnDestroy()
    {
        BattleEvents.OnVisualHealthModified -= OnVisualHealthModified;
    }
	
}
