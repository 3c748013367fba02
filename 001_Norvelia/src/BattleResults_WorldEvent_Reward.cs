/*
 * Runs a world event reward reveal on a results screen. Set stores the reward. ShowRewards hides
 * the requirement display, pops in a loot icon, then enables tapping and pulses the icon. OnTapped
 * starts ReceiveReward, which fades the icon, opens the chest modal and waits for its callback. It
 * then shows the reward's own icon and marks the reward received.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.MightAndMayhem.Client.Models;
using TorlaNex.MightAndMayhem.Client.Models.BattleSystem;

public class BattleResults_WorldEvent_Reward : MonoBehaviour
{
    public RawImage BaseRewardIcon;
    public RawImage ActionRewardIcon;

    public Slider ProgressBar;

    public GameObject Requirement;
    public GameObject RequirementHeader;

    public GameObject TapToOpen;

    public bool CanReceiveReward;
    public bool HasReceivedReward;

    /// <summary>
    /// Static, so it is shared by every instance: a tap on any reward is ignored while another is
    /// being received.
    /// </summary>
    private static bool isRewarding = false;
    /// <summary>
    /// Set by NextSequence, the chest modal callback. It is cleared just before the modal opens so
    /// an earlier true cannot skip the wait.
    /// </summary>
    private bool sequenceReady = false;

    private BattleRewardModel cachedReward;

    private void Awake()
    {
        // Initial state: the base icon is visible, the action icon is hidden and the bar is empty.
        TapToOpen.SetActive(false);

        DisplayUtils.SetAlpha(BaseRewardIcon, 1f);
        DisplayUtils.SetAlpha(ActionRewardIcon, 0f);

        ProgressBar.value = 0f;
    }

    public void Set(BattleRewardModel reward)
    {
        cachedReward = reward;
    }

    public void ShowRewards()
    {
        StartCoroutine(ShowRewards_Routine());
    }

    public void ReceiveReward()
    {
        StartCoroutine(ReceiveReward_Routine());
    }

    public IEnumerator ShowRewards_Routine()
    {
        Requirement.SetActive(false);
        RequirementHeader.SetActive(false);

        DisplayUtils.FadeUIObjectOpacity(BaseRewardIcon.gameObject, 0f, 0.2f);
        LeanTween.alpha(ActionRewardIcon.gameObject, 1f, 0.1f);

        yield return new WaitForSeconds(0.1f);

        LeanTween.alpha(Requirement, 0f, 0.2f);
        LeanTween.alpha(RequirementHeader, 0f, 0.2f);
        LeanTween.alpha(ActionRewardIcon.gameObject, 0f, 0.2f);

        LeanTween.scale(ActionRewardIcon.gameObject, Vector3.one * 1.3f, 0.2f);
        LeanTween.scale(Requirement.gameObject, Vector3.one * 1.3f, 0.2f);
        LeanTween.scale(RequirementHeader.gameObject, Vector3.one * 1.3f, 0.2f);

        yield return new WaitForSeconds(0.2f);

        DisplayUtils.SetWorldEventRewardIcon(WorldEventReward.Loot, BaseRewardIcon);

        LeanTween.alpha(BaseRewardIcon.gameObject, 1f, 0.4f);
        // The icon pops from 10% size with an elastic ease over two seconds, but tapping is
        // enabled after one.
        LeanTween.scale(BaseRewardIcon.gameObject, Vector3.one, 2f).setFrom(Vector3.one * 0.1f).setEase(LeanTweenType.easeOutElastic);

        yield return new WaitForSeconds(1f);

        // This enables OnTapped and keeps the pulse loop running.
        CanReceiveReward = true;
        StartCoroutine(PulseReward_Routine());
    }

    public IEnumerator PulseReward_Routine()
    {
        TapToOpen.SetActive(true);

        Transform ot = BaseRewardIcon.transform;
        float counter = 0f;
        // The loop ends once the reward is received, then the scale is reset to exactly one.
        while (CanReceiveReward && !HasReceivedReward)
        {
            ot.localScale = Vector3.one + (Vector3.one * 0.03f * Mathf.Sin(counter));
            counter += Time.deltaTime * 2f;
            yield return null;
        }

        ot.localScale = Vector3.one;
    }

    public IEnumerator ReceiveReward_Routine()
    {
        TapToOpen.SetActive(false);

        LeanTween.alpha(BaseRewardIcon.gameObject, 0f, 0.3f);
        LeanTween.scale(BaseRewardIcon.gameObject, new Vector3(1.5f, 1.5f, 1f), 0.3f);

        yield return new WaitForSeconds(0.3f);

        // Reset before the modal opens, so the wait below only ends on this modal's callback.
        sequenceReady = false;

        ModalChest.Show(cachedReward.RewardChest, true, NextSequence, false);

        while (!sequenceReady)
        {
            yield return null;
        }

        // RewardId is cast to WorldEventReward to pick the icon shown after the chest closes.
        DisplayUtils.SetWorldEventRewardIcon((WorldEventReward)cachedReward.RewardId, BaseRewardIcon);
        BaseRewardIcon.transform.localScale = Vector3.one;

        LeanTween.alpha(BaseRewardIcon.gameObject, 1f, 0.5f);

        yield return new WaitForSeconds(0.5f);

        isRewarding = false;
        HasReceivedReward = true;
    }

    private void NextSequence()
    {
        sequenceReady = true;
    }

    public void OnTapped()
    {
        // Three guards: tapping works only after the reveal, only once per node, and not while any
        // instance is rewarding.
        if (!CanReceiveReward)
        {
            return;
        }

        if (HasReceivedReward)
        {
            return;
        }

        if (isRewarding)
        {
            return;
        }

        isRewarding = true;
        ReceiveReward();
    }
}
