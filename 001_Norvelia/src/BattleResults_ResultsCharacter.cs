/*
 * Animates one character's entry on a battle results screen. Set hides every element, caches the
 * character and, outside sandbox mode, stores earned experience and the sale-adjusted training
 * cost for a lost character. Run then loads the icon and starts the Intro coroutine. Intro fades
 * in the icon and level, then plays the experience bar fill when experience was earned and the
 * account still has the character, running PlayLevelUpSequence once per gained level. After that
 * it shows the skull for dead characters and sets IsReady. Update pulses the cost label only once
 * IsReady is true.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

using TorlaNex.MightAndMayhem.Client.Models;
using TorlaNex.MightAndMayhem.Client.Data;

public class BattleResults_ResultsCharacter : MonoBehaviour
{
    public LocalizedText Cost;
    public LocalizedText Level;
    public LocalizedText LevelUp; // This is the number next to the 'LEVEL UP' text
    public LocalizedText LevelUpText;

    public Image LevelBG;
    public Image Skull;
    public Image Gem; 
    public Image EXPBar;
    public Image EXPBar_BG;
    public RawImage Icon;

    public Slider EXPBar_Slider;

    /// <summary>
    /// Cleared by Set and set at the end of Intro or by ReadyToContinue; Update does nothing until
    /// it is true.
    /// </summary>
    [HideInInspector]
    public bool IsReady;

    private TorlaNex.MightAndMayhem.Client.Data.CharacterData cachedData;

    private bool IsDead;
    private bool IsSandbox;
    /// <summary>
    /// Assigned only when Set gets positive xp below maximum level; Intro plays the bar sequence
    /// only when it is positive.
    /// </summary>
    private int EXPEarned;

    /// <summary>
    /// Phase of the sine pulse in Update; it keeps growing for as long as the cost pulses.
    /// </summary>
    private float elapsedTime;

    /// <summary>
    /// Makes the experience bar sequence run at most once per component, even if Run is called
    /// again.
    /// </summary>
    private bool hasPlayedLevelUpSequence;

    public void Set(TorlaNex.MightAndMayhem.Client.Data.CharacterData c, bool isDead, int xp = 0, bool isSandbox = false)
    {
        IsReady = false;
        IsDead = isDead;
        IsSandbox = isSandbox;
        cachedData = c;

        // Everything starts transparent with an empty bar so Intro can fade each element in.
        Cost.alpha = 0f;

        Level.alpha = 0f;
        LevelUp.alpha = 0f;
        LevelUpText.alpha = 0f;
        DisplayUtils.SetAlpha(LevelBG, 0f);
        DisplayUtils.SetAlpha(Skull, 0f);
        DisplayUtils.SetAlpha(Gem, 0f);
        DisplayUtils.SetAlpha(Icon, 0f);
        DisplayUtils.SetAlpha(EXPBar, 0f);
        DisplayUtils.SetAlpha(EXPBar_BG, 0f);

        EXPBar_Slider.value = 0f;

        Level.SetText(cachedData.Level.ToString());

        if (!IsSandbox)
        {
            // If the character was boosted instead of lost, show the level up bar and start level up sequence
            if (xp > 0 && cachedData.Level < DataUtils.MaximumCharacterLevel)
            {
                EXPEarned = xp;
                // The bar starts at the ratio before the boost, because the boost itself is
                // applied later in Intro.
                EXPBar_Slider.value = cachedData.GetBoostRatioToNextLevel();
            }

            // Show training cost if the character was lost
            if (Cost != null && IsDead)
            {
                // The displayed training cost is the GameMode sale-adjusted value, not the raw
                // FinishTrainingCost.
                int cost = GameMetadata.GetCostAdjustmentForSaleType(SaleTypes.GameMode, cachedData.FinishTrainingCost);
                Cost.SetText(cost.ToString());
            }
        }
    }

    public void Run()
    {
        DisplayUtils.SetCharacterIcon(cachedData.CharacterId, cachedData.Evolution, Icon, IsDead);
        StartCoroutine(Intro());
    }

    private IEnumerator Intro()
    {
        LeanTween.alpha(Icon.gameObject, 1f, 0.25f);
        LeanTween.alpha(Level.gameObject, 1f, 0.25f);
        LeanTween.alpha(LevelBG.gameObject, 1f, 0.25f);

        yield return new WaitForSeconds(0.35f);

        // The sequence is skipped if the account no longer has this character, since the boost
        // below targets it by guid.
        if (!hasPlayedLevelUpSequence && !IsSandbox && EXPEarned > 0 && Account.HasCharacter(cachedData.CharacterGuid))
        {
            hasPlayedLevelUpSequence = true;

            LeanTween.alpha(EXPBar_BG.gameObject, 1f, 0.25f);
            LeanTween.alpha(EXPBar.gameObject, 1f, 0.25f);

            yield return new WaitForSeconds(0.5f);

            // The level is captured before the local boost so the loop can count gained levels.
            // For example, a boost from level 4 to 6 fills the bar to 1, plays the sequence for 5,
            // fills again and plays it for 6. The next loop then fills to the new ratio.
            int currentLevel = cachedData.Level;
            Account.BoostCharacter_Local(cachedData.CharacterGuid, EXPEarned);

            while (cachedData.Level > currentLevel)
            {
                // The bar fills at 0.5 per second, so a full bar takes about two seconds.
                EXPBar_Slider.value += Time.deltaTime * 0.5f;
                if (EXPBar_Slider.value >= 1f)
                {
                    EXPBar_Slider.value = 0f;
                    currentLevel++;
                    // Filling pauses until the level-up animation has completed.
                    yield return StartCoroutine(PlayLevelUpSequence(currentLevel));
                }

                yield return null;
            }

            while (EXPBar_Slider.value < cachedData.GetBoostRatioToNextLevel())
            {
                EXPBar_Slider.value += Time.deltaTime * 0.5f;
                yield return null;
            }

            // Snaps to the exact ratio, because the per-frame increment may overshoot it.
            EXPBar_Slider.value = cachedData.GetBoostRatioToNextLevel();

            yield return new WaitForSeconds(0.5f);

            LeanTween.alpha(EXPBar_BG.gameObject, 0f, 0.5f);
            LeanTween.alpha(EXPBar.gameObject, 0f, 0.5f);

            yield return new WaitForSeconds(0.5f);
        }

        if (IsDead)
        {
            Transform ot = Skull.transform;
            LeanTween.alpha(Skull.gameObject, 1f, 0.25f);
            // The skull shrinks from five times its scale back to its normal scale while fading
            // in.
            LeanTween.scale(Skull.gameObject, ot.localScale, 0.25f).setFrom(ot.localScale * 5f);

            yield return new WaitForSeconds(0.35f);

            IsReady = true;
        }
        else
        {
            IsReady = true;
        }
    }

    /// <summary>
    /// This plays the sequence in which a character was boosted enough to level up, so it shows the original level fade/shrink away, then the '+1' pop in
    /// and then shows the new level with particles.
    /// </summary>
    /// <returns></returns>
    private IEnumerator PlayLevelUpSequence(int newLevel)
    {
        // The level display hides so the level-up label and new number can pop in where it was.
        LeanTween.alpha(Level.gameObject, 0f, 0.15f);
        LeanTween.alpha(LevelBG.gameObject, 0f, 0.15f);
        LeanTween.alpha(EXPBar_BG.gameObject, 0f, 0.15f);
        LeanTween.alpha(EXPBar.gameObject, 0f, 0.15f);

        LevelUp.SetText(newLevel.ToString());

        Transform ot = LevelUpText.transform;
        LeanTween.alpha(LevelUpText.gameObject, 1f, 0.25f);
        LeanTween.scale(LevelUpText.gameObject, ot.localScale, 0.5f).setFrom(ot.localScale * 0.1f).setEase(LeanTweenType.easeInBack);

        yield return new WaitForSeconds(0.4f);

		Transform ot2 = LevelUp.transform;
        LeanTween.alpha(LevelUp.gameObject, 1f, 0.25f);
        LeanTween.scale(LevelUp.gameObject, ot2.localScale, 0.5f).setFrom(ot2.localScale * 25f).setEase(LeanTweenType.easeOutBounce);

        yield return new WaitForSeconds(0.4f);

        Transform ot3 = transform;
        DisplayUtils.LoadUIParticle("Menu_Results_CharLevelUp", ot3, 1f, 1f);

        // The position is captured before the shake so it can be restored once the shake and
        // particle have settled.
        Vector3 position = new Vector3(ot3.position.x, ot3.position.y, ot3.position.z);

        LeanTween.shakePosition(gameObject, 15f, 0.3f);

        yield return new WaitForSeconds(1f);

        // This is done so that the particle effect "PosOffset" sub-property isn't stuck at a certain spot
        yield return null;
        yield return null;

        // Puts the node back exactly where it was before shakePosition moved it.
        ot3.position = position;

        LeanTween.alpha(LevelUp.gameObject, 0f, 0.15f);
        LeanTween.alpha(LevelUpText.gameObject, 0f, 0.15f);

        Level.SetText(cachedData.Level.ToString());

        LeanTween.alpha(Level.gameObject, 1f, 0.15f);
        LeanTween.alpha(LevelBG.gameObject, 1f, 0.15f);
        LeanTween.alpha(EXPBar_BG.gameObject, 1f, 0.15f);
        LeanTween.alpha(EXPBar.gameObject, 1f, 0.15f);

        yield return new WaitForSeconds(0.15f);
    }

    private void Update()
    {
        if (!IsReady)
        {
            return;
        }

        if (!IsSandbox && IsDead && Cost != null && Cost.enabled)
        {
            elapsedTime += Time.deltaTime * 8f;

            // Maps the sine into 0..1, so the scale runs from 1.0 to 1.1 and the red and blue
            // channels from 0.5 to 1.0. This tints the text between green and white while keeping
            // its alpha.
            float boost = (Mathf.Sin(elapsedTime) + 1f) * 0.5f;

            Cost.cachedTransform.localScale = new Vector3(1f + (boost * 0.1f), 1.0f + (boost * 0.1f), 1f);
            Cost.color = new Color(0.5f + (boost * 0.5f), 1f, 0.5f + (boost * 0.5f), Cost.color.a);
        }
    }

    /// <summary>
    /// Its signature matches the tutorial overlay's callback, and it only releases the IsReady
    /// gate.
    /// </summary>
    private void ReadyToContinue(ModalTutorialOverlay.TutorialOverlayOutput output)
    {
        IsReady = true;
    }
}
