/*
 * Shows one character tile in the barracks: its level or a lock, its icon, and a training progress
 * bar. Set chooses between the owned and unowned layouts, and for owned characters it starts a
 * coroutine that polls the training state every 0.1 seconds and redraws the icon. The node
 * subscribes to two Account events in Start and unsubscribes in OnDestroy. An evolution change
 * reruns Set, and a level change refreshes the level text with a punch animation. The static
 * lastTrainingCompleted lets other code mark one character so that its next owned Set plays the
 * training effect once.
 */
using System;

using UnityEngine;
using UnityEngine.UI;

using System.Collections;
using System.Collections.Generic;

using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.MightAndMayhem.Client.Models;

public class BarracksMenu_CharacterNode : MonoBehaviour
{
    /// <summary>
    /// Reset to Empty by the first owned node whose Set matches it, so the effect plays only once.
    /// </summary>
    public static Guid lastTrainingCompleted = Guid.Empty;
    
    public LocalizedText Level;
    public LocalizedText ReviveProgressText;
    public RawImage Icon;
    public Slider ReviveProgress;
    public GameObject Border;

    public GameObject LevelContainer;
    public GameObject LockContainer;
    public GameObject NewStatus;

    public CharacterData cachedCharacterData;

    /// <summary>
    /// Holds whether the last poll saw training, so the effect plays on the change from training to
    /// finished.
    /// </summary>
    private bool isTraining;

    void Start()
    {
        isTraining = false;
        Account.CharacterLevelModified += OnCharacterLevelModified;
        Account.CharacterEvolutionModified += OnCharacterEvolutionModified;
    }

    void OnDestroy()
    {
        Account.CharacterLevelModified -= OnCharacterLevelModified;
        Account.CharacterEvolutionModified -= OnCharacterEvolutionModified;
    }

    public void Set(CharacterData characterData, bool markAsNew = false)
    {
        cachedCharacterData = characterData;

        SetSelected(false);

        NewStatus.SetActive(markAsNew);
        if (Account.HasCharacter(characterData.CharacterGuid))
        {
            LockContainer.SetActive(false);
            LevelContainer.SetActive(true);


            StartCoroutine(UpdateUnits());
            Level.SetText(cachedCharacterData.Level.ToString());

            if (lastTrainingCompleted == characterData.CharacterGuid)
            {
                lastTrainingCompleted = Guid.Empty;

                PlayParticleEffect();
            }
        }
        else
        {
            LockContainer.SetActive(true);
            LevelContainer.SetActive(false);

            ReviveProgress.gameObject.SetActive(false);

            // Unowned tiles get the icon here with the extra true argument, since the polling loop
            // is not started for them.
            DisplayUtils.SetCharacterIcon(cachedCharacterData.CharacterId, cachedCharacterData.Evolution, Icon, true);
        }
    }

    public void SetSelected(bool enabled)
    {
        Border.SetActive(enabled);
    }

    void OnCharacterEvolutionModified(Guid uid)
    {
        if (uid == cachedCharacterData.CharacterGuid)
        {
            // Reuses the cached data with markAsNew left at false, so the new marker is hidden
            // again.
            Set(cachedCharacterData);
        }
    }

    void OnCharacterLevelModified(Guid uid)
    {
        if (uid != cachedCharacterData.CharacterGuid)
            return;

        Level.SetText(cachedCharacterData.Level.ToString());

        // Punches the level label's scale by 0.2 over one second.
        LeanTween.punchScale(Level.gameObject, .2f, 1);
    }

    IEnumerator UpdateUnits()
    {
        while (true)
        {
            if(cachedCharacterData == null)
                yield break;

            // Training counts only when the flag is set and CompletionTime is not the
            // DataUtils.MaxValue sentinel.
            if (cachedCharacterData.CompletionTime != DataUtils.MaxValue && cachedCharacterData.IsTraining)
            {
                isTraining = true;

                int fullAmt = cachedCharacterData.TrainingTimeCost;

                fullAmt = GameMetadata.GetCostAdjustmentForSaleType(SaleTypes.REVIVE_TIME, fullAmt);

                ReviveProgress.gameObject.SetActive(true);
                // Progress is 1 minus remaining divided by the adjusted full time. Example: 150
                // seconds left of 600 gives 0.75.
                ReviveProgress.value = 1 - (float)cachedCharacterData.TrainingTimeRemaining / fullAmt;
                ReviveProgressText.SetText(DisplayUtils.ConvertSecondsToTimeString(cachedCharacterData.TrainingTimeRemaining));
            }
            else
            {
                ReviveProgress.gameObject.SetActive(false);
                if (isTraining)
                {
                    isTraining = false;

                    PlayParticleEffect();
                }
            }

            // Characters that can't be deployed are drawn like unowned ones, with the extra true
            // argument.
            if(!cachedCharacterData.IsDeployable || !Account.HasCharacter(cachedCharacterData.CharacterGuid))
            {
                DisplayUtils.SetCharacterIcon(cachedCharacterData.CharacterId, cachedCharacterData.Evolution, Icon, true);
            }
            else
            {
                DisplayUtils.SetCharacterIcon(cachedCharacterData.CharacterId, cachedCharacterData.Evolution, Icon);
            }
            // Polls ten times a second; the loop ends only when the cached data is null or the
            // coroutine is stopped.
            yield return new WaitForSeconds(0.1f);
        }
    }

    void PlayParticleEffect()
    {
        // Spawns the effect under the icon, 15 units toward the camera on z.
        DisplayUtils.LoadUIParticle("Char_Training_Menu", Icon.transform, new Vector3(0, 0, -15));
    }
}
