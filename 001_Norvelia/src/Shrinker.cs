/*
 * On start, tweens the object to 66% of its scale over one second and adds a sound source that
 * plays a shrink clip once; destruction tweens it back to the cached scale.
 */
using UnityEngine;
using TorlaNex.MightAndMayhem.Client.Data;

public class Shrinker : MonoBehaviour
{
    private Vector3 cachedScale;

    public Shrinker() {}

    void Start()
    {
        cachedScale = transform.localScale;
        LeanTween.scale(gameObject, cachedScale * 0.66f, 1f);

        SoundSource source = gameObject.AddComponent<SoundSource>();
		source.Sound = Resources.Load("Audio/bq_reditem_shrink_noscream") as AudioClip;
        source.PlayOnStart = true;
        source.SoundType = SoundManager.SoundTypes.FX;
        source.DelayInSecondsMax = 0f;
    }

    void OnDestroy()
    {
        LeanTween.scale(gameObject, cachedScale, 1f);
    }
}
