/*
 * Bobs the object up and down around its starting local position on a sine wave, with Range as the
 * height and Frequency as the angular speed.
 */
using System;
using UnityEngine;

public class FloatingObjectController : MonoBehaviour
{
    private Transform _cachedTransform;
    public float Frequency = 1f;
    public float Range = 1f;
    public float Seed;
    private Vector3 startPosition = Vector3.zero;
    private Transform CachedTransform
    {
        get
        {
            if (this._cachedTransform == null)
            {
                this._cachedTransform = base.transform;
            }
            return this._cachedTransform;
        }
    }
    private void Start()
    {
        this.startPosition = this.CachedTransform.localPosition;
    }
    private void Update()
    {
        if (this.CachedTransform != null)
        {
            // Seed is the running phase and its start value offsets objects from each other; with
            // Frequency 1 and Range 1 the top offset of 1 is reached when Seed is about 1.57.
            this.Seed += Time.deltaTime;
            this.CachedTransform.localPosition = this.startPosition + (Vector3.up * (Mathf.Sin(this.Seed * this.Frequency) * this.Range));
        }
    }
}
