using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Singleton for managing timescale.
/// 
/// Can slow down or accelerate the time scale over a given ammount of time.
/// </summary>
public class TimeManager : MonoBehaviour
{
    #region Interface
    /// <summary>
    /// Sets the time scale of the game.
    /// 
    /// This will take effect immediately and cancel any pending counteractions.
    /// </summary>
    public static void SetTimescale(float amount)
    {
        if (Instance == null)
        {
            return;
        }

        Instance.setTimescale(amount);
    }

    /// <summary>
    /// Changes the timescale by a value. i.e. Mutiplies the current timescale value with the one given.
    /// 
    /// Optionally sets a delayed counteraction.
    /// </summary>
    /// <param name="amount">The value by wich to increase the timevalue.</param>
    /// <param name="duration">In seconds. How long to wait before counteracting the timescale change. Set to 0 for immediate change.</param>
    public static void MultiplyTimescale(float amount, float duration = 0.0f)
    {
        if (Instance == null)
        {
            return;
        }

        // The change applies at once; the undo is scheduled only when a duration is given, so a
        // duration of 0 makes it permanent.
        Time.timeScale *= amount;
        SoundManager.MatchTimeScale();

        if (duration == 0)
            return;

        // Only the scheduled undo is tracked; it is dropped if SetTimescale runs first.
        Instance.multiplyTimescale(amount, duration);
    }

    /// <summary>
    /// Resets the timescale to normal (1.0)
    /// 
    /// Can be resetted with a delay.
    /// </summary>
    public static void ResetTimescale(float delay)
    {
        if (Instance == null)
        {
            return;
        }

        Instance.StartCoroutine(Instance.resetTimeScale_Routine(delay));
    }
    #endregion

    #region Routines
    IEnumerator resetTimeScale_Routine(float delay)
    {
        var elapsed = 0.0f;

        while (elapsed < delay)
        {
            // Uses unscaled time, so the delay still ends when the time scale is 0.
            elapsed += Time.unscaledDeltaTime;
            yield return null;
        }

        // Going through setTimescale also cancels every pending multiply undo.
        Instance.setTimescale(1.0f);
    }
    #endregion

    #region Implementation
    static TimeManager Instance;
    int ids = 0;
    List<int> validIds = new List<int>();

    void Start()
    {
        Instance = this;
    }

    void setTimescale(float amount)
    {
        // Clearing the ids makes each pending multiplyTimescale_Routine skip its division, so an
        // absolute scale is never undone by stale factors.
        validIds.Clear();
        Time.timeScale = amount;
        SoundManager.MatchTimeScale();
    }

    void multiplyTimescale(float amount, float duration = 0.0f)
    {
        var newId = ids++;
        validIds.Add(newId);
        StartCoroutine(multiplyTimescale_Routine(amount, duration, newId));
    }
    #endregion

    #region Auxiliar routines
    IEnumerator multiplyTimescale_Routine(float amount, float duration, int id)
    {
        var elapsed = 0.0f;

        while (elapsed < duration)
        {
            elapsed += Time.unscaledDeltaTime;
            yield return null;
        }

        if (validIds != null && validIds.Contains(id))
        {
            // Dividing by the same factor undoes the change even when other changes overlap.
            // Example: 1 × 0.5 × 2 = 1, and after undoing only the 0.5 the scale is 2. An amount
            // of 0 is never undone, because dividing by 0 would make the scale invalid.
            if (amount != 0)
            {
                Time.timeScale /= amount;
                SoundManager.MatchTimeScale();
            }
            validIds.Remove(id);
        }
    }
    #endregion
}
