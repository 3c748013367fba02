/*
 * Shows one character in a selection list with its level, icon and, while it is not deployable, a
 * training bar and remaining time. Set caches the character, tags the GameObject with its guid and
 * starts UpdateTraining, which polls every 0.3 seconds. When a character seen training becomes
 * deployable, the icon is redrawn without its undeployable look and the static
 * OnCharacterTrainingCompleted callback gets this node, ending the loop.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;

using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.MightAndMayhem.Client.Models;

public class CharacterSelectionNode : MonoBehaviour
{
    public LocalizedText Level;

    public LocalizedText TrainingTime;

    public RawImage Icon;

    public Image Border;

    public Slider TrainingBar;

    /// <summary>
    /// Static, so every node reports through the same delegate; it is raised only when a node saw
    /// its character finish training.
    /// </summary>
    public static Action<CharacterSelectionNode> OnCharacterTrainingCompleted = null;

    public CharacterData cachedCharacter;

    /// <summary>
    /// Set only after a countdown was displayed. It separates a character that just finished
    /// training from one that was never seen training.
    /// </summary>
    private bool wasTraining = false;

    public void Set(CharacterData characterData)
    {
        cachedCharacter = characterData;

        // The guid tag lets other code find this node's GameObject by character.
        gameObject.SetGuid(cachedCharacter.CharacterGuid);

        Level.SetText(cachedCharacter.Level.ToString());

        DisplayUtils.SetCharacterIcon(cachedCharacter.CharacterId, cachedCharacter.Evolution, Icon, !cachedCharacter.IsDeployable);

        if (!cachedCharacter.IsDeployable)
        {
            StartCoroutine(UpdateTraining());
        }
        else
        {
            TrainingBar.gameObject.SetActive(false);
            TrainingTime.gameObject.SetActive(false);
        }
    }

    public void SetSelected(bool isSelected)
    {
        Border.gameObject.SetActive(isSelected);
    }

    private IEnumerator UpdateTraining()
    {
        while (true)
        {
            if (cachedCharacter == null)
            {
                break;
            }

            if (cachedCharacter.IsDeployable)
            {
                TrainingBar.gameObject.SetActive(false);
                TrainingTime.gameObject.SetActive(false);

                // A character never seen training keeps the loop polling with the bars hidden.
                if (wasTraining)
                {
                    wasTraining = false;
                    DisplayUtils.SetCharacterIcon(cachedCharacter.CharacterId, cachedCharacter.Evolution, Icon, false);

                    if (OnCharacterTrainingCompleted != null)
                    {
                        OnCharacterTrainingCompleted(this);
                    }
                    break;
                }
            }
            else
            {
                // A completion time of DataUtils.MaxValue shows no countdown, and wasTraining
                // stays unchanged.
                if (cachedCharacter.CompletionTime == DataUtils.MaxValue)
                {
                    TrainingBar.gameObject.SetActive(false);
                    TrainingTime.gameObject.SetActive(false);
                }
                else
                {
                    wasTraining = true;
                    TrainingBar.gameObject.SetActive(true);

                    int totalTrainingCost = cachedCharacter.TrainingTimeCost;

                    // The total is sale-adjusted with REVIVE_TIME before the progress ratio is
                    // computed below.
                    totalTrainingCost = GameMetadata.GetCostAdjustmentForSaleType(SaleTypes.REVIVE_TIME, totalTrainingCost);

                    // Progress is the fraction elapsed: for example, 30 seconds remaining of 120
                    // gives 0.75. The total is sale-adjusted, so the bar's scale shrinks during a
                    // REVIVE_TIME sale.
                    TrainingBar.value = 1f - ((float)cachedCharacter.TrainingTimeRemaining / totalTrainingCost);
                    TrainingTime.gameObject.SetActive(true);
                    TrainingTime.SetText(DisplayUtils.ConvertSecondsToTimeString(cachedCharacter.TrainingTimeRemaining));
                }
            }

            // Polls about three times a second rather than every frame.
            yield return new WaitForSeconds(0.3f);
        }
    }
}
