/*
 * Plays a one-shot popup animation on floating text and an optional sprite: a fade in, a scale up
 * and a rise, then a fade out and a reset. Init stores the transform's starting y-scale and
 * y-position as baselines and starts the coroutine. The running flag blocks overlapping runs.
 */
using UnityEngine;
using System.Collections;

public class FloatingTextController : MonoBehaviour 
{
    public LocalizedText	textTarget;
    public LocalizedText	sourceTarget;
    public UnityEngine.UI.Image		spriteTarget;
    Transform				cachedTransform;
    float					originalScale;
    float					originalPosition;
    bool					running;

    public void	Init(float duration)
    {
        // A call made while an animation is still running is ignored, including its duration.
        if (running)
            return;

        running = true;

        cachedTransform = transform;
        originalScale = cachedTransform.localScale.y;
        originalPosition = cachedTransform.localPosition.y;
        StartCoroutine(Init_Routine(duration));
    }
	
    public IEnumerator		Init_Routine(float time)
    {
        OnUpdateAlpha(0f);
        OnUpdateScale(0.5f);
        OnUpdatePosition(0f);

        // With a duration of 2, alpha reaches 0.8 after 0.4 s, the scale reaches full after 1 s
        // and the 150-unit rise ends after 2 s.
        LeanTween.value(gameObject, OnUpdateAlpha, 0f, 0.8f, time * 0.2f).setEase(LeanTweenType.easeOutQuad);
        LeanTween.value(gameObject, OnUpdateScale, 0.5f, 1f, time * 0.5f).setEase(LeanTweenType.easeOutQuad);
        LeanTween.value(gameObject, OnUpdatePosition, 0f, 150f, time).setEase(LeanTweenType.easeOutQuad);

        yield return new WaitForSeconds(time * 0.5f);

        // The fade-out fills the second half, so the text is fully transparent as the rise
        // finishes.
        LeanTween.value(gameObject, OnUpdateAlpha, 0.8f, 0f, time * 0.5f).setEase(LeanTweenType.easeOutQuad);

        yield return new WaitForSeconds(time * 0.5f);

        // Resets to invisible at the baseline scale and position so the next Init starts from the
        // same state.
        OnUpdateAlpha(0f);
        OnUpdateScale(1f);
        OnUpdatePosition(0f);

        running = false;
    }

    void			OnUpdateAlpha(float val)
    {
        if (textTarget != null)
        {
            textTarget.alpha = val;
        }

        if (sourceTarget != null)
        {
            sourceTarget.alpha = val;
        }

        if (spriteTarget != null)
        {
            DisplayUtils.SetAlpha(spriteTarget, val);
        }
    }

    void			OnUpdateScale(float val)
    {
        if (cachedTransform != null)
            cachedTransform.localScale = new Vector3(originalScale * val, originalScale * val, cachedTransform.localScale.z);
    }

    void			OnUpdatePosition(float val)
    {
        if (cachedTransform != null)
            cachedTransform.localPosition = new Vector3(cachedTransform.localPosition.x, originalPosition + val, cachedTransform.localPosition.z);
    }
}
