/*
 * One daily-reward slot that spins to reveal its reward and can then be tapped to claim it. Reset
 * arms the slot and schedules an automatic spin after a delay, and the spin reveals the slot's
 * reward from the account's options, indexed by the object's id. A later tap claims the reward
 * once the modal reports all slots ready, and the static hasSelectedReward then makes every slot
 * ignore further taps. Claiming flashes this slot, fades its siblings and requests the reward.
 */
using UnityEngine;
using UnityEngine.UI;
using TorlaNex.MightAndMayhem.Client;
using TorlaNex.MightAndMayhem.Client.Data;
using System.Collections;

public class ModalDailyReward_SlotNode : MonoBehaviour
{
    /// <summary>
    /// Shared by all slots, so one claim blocks the rest; Reset on any slot clears it for all of
    /// them.
    /// </summary>
    public static bool hasSelectedReward = false;

    public Image Icon;
    public Image IconAlpha;
    public Image IconCover;
    public Image Background;

    /// <summary>
    /// Read only when SetRewardIcon is asked for a random icon.
    /// </summary>
    private int rewardCounter;
    /// <summary>
    /// A finished spin sets canSpin to false and hasSpun to true; isSpinning is true only from Spin
    /// until Spin_Routine ends.
    /// </summary>
    public bool canSpin;
    public bool isSpinning;
    public bool hasSpun;

    void Awake()
    {
        DisplayUtils.SetAlpha(this.IconAlpha, 0);
        DisplayUtils.SetAlpha(this.IconCover, 0);
    }

    /// <summary>
    /// Shows the placeholder sprite and hides both flash layers before the automatic spin.
    /// </summary>
    public void Reset(float delay = 0.0f)
    {
        this.canSpin = true;
        ModalDailyReward_SlotNode.hasSelectedReward = false;
        DisplayUtils.SetAlpha(this.IconCover, 0f);
        DisplayUtils.SetAlpha(this.IconAlpha, 0f);
        this.Icon.sprite = SpriteMap.GetSprite("iDR0");

        LeanTween.punchScale(this.Icon.gameObject, 0.1f, 0.25f);

        StartCoroutine(Idle_Routine(delay));
    }

    public void Spin()
    {
        if(!this.canSpin)
            return;

        if(this.isSpinning)
            return;

        this.hasSpun = false;
        this.isSpinning = true;

        if(DailyRewardModal.ActiveInstance != null)
            DailyRewardModal.ActiveInstance.SpinningHasStarted();

        StartCoroutine(Spin_Routine());
    }

    /// <summary>
    /// Loads this slot's reward sprite into the flash layer, waits one frame, switches the main
    /// icon to the reward, then shows the cover and flashes the overlay: it starts at full alpha
    /// and fades out while growing to double size over 0.15 s.
    /// </summary>
    private IEnumerator Spin_Routine()
    {
        const string kRewardIconSpriteNameFormat = "iDR{0}";
        this.IconAlpha.sprite = SpriteMap.GetSprite(string.Format(kRewardIconSpriteNameFormat, Account.account.DailyRewardOptions[this.gameObject.GetId()]));
        this.rewardCounter = MathUtils.GetRandomInt(0, 16);

        yield return null;

        this.SetRewardIcon(false, 0.25f);

        IconAlpha.transform.localScale = Vector3.one;
        DisplayUtils.SetAlpha(IconCover, 1f);
        DisplayUtils.SetAlpha(IconAlpha, 1f);
        LeanTween.alpha(IconAlpha.gameObject, 0f, 0.15f);
        LeanTween.scale(IconAlpha.gameObject, Vector3.one * 2f, 0.15f);

        this.isSpinning = false;
        this.canSpin = false;
        this.hasSpun = true;
    }

    private IEnumerator SelectReward_Routine()
    {
        if(DailyRewardModal.ActiveInstance != null)
            DailyRewardModal.ActiveInstance.RewardSelected();

        LeanTween.alpha(this.Background.gameObject, 0f, 0.1f);
        IconAlpha.transform.localScale = Vector3.one;
        DisplayUtils.SetAlpha(IconAlpha, 1f);
        LeanTween.alpha(IconAlpha.gameObject, 0f, 0.15f);
        LeanTween.scale(IconAlpha.gameObject, Vector3.one * 2f, 0.15f);

        Transform transform = this.transform;
        // Every sibling slot except this one fades out; children without the component are
        // skipped.
        foreach(Transform child in transform.parent.gameObject.GetImmediateChildren())
        {
            if(child == transform)
                continue;

            var slotNode = child.GetComponent<ModalDailyReward_SlotNode>();
            if(slotNode != null)
                slotNode.FadeOut();
        }

        // Waits for the 0.15 s flash to finish before the reward is requested.
        yield return new WaitForSeconds(0.15f);

        GameOperations.RequestDailyReward(Account.account.DailyRewardOptions[this.gameObject.GetId()]);
    }

    /// <summary>
    /// Skips the automatic spin if a reward has been claimed, the slot has already spun, or it is
    /// spinning when the delay ends.
    /// </summary>
    private IEnumerator Idle_Routine(float delay)
    {
        if(delay > 0)
            yield return new WaitForSeconds(delay);

        if(!ModalDailyReward_SlotNode.hasSelectedReward && this.canSpin && !this.isSpinning)
            this.Spin();
    }

    private void SetRewardIcon(bool isRandom, float punchDuration)
    {
        const string kRewardIconSpriteNameFormat = "iDR{0}";

        // Random mode uses rewardCounter + 1; otherwise the slot's real option is shown.
        if(isRandom)
            this.Icon.sprite = SpriteMap.GetSprite(string.Format(kRewardIconSpriteNameFormat, this.rewardCounter + 1));
        else
            this.Icon.sprite = SpriteMap.GetSprite(string.Format(kRewardIconSpriteNameFormat, Account.account.DailyRewardOptions[this.gameObject.GetId()]));
    }

    public void FadeOut()
    {
        LeanTween.alpha(this.Icon.gameObject, 0f, 0.1f);
        LeanTween.alpha(IconCover.gameObject, 0f, 0.1f);
        LeanTween.alpha(this.Background.gameObject, 0f, 0.1f);
    }

    /// <summary>
    /// The first tap spins a slot that hasn't spun on its own. A tap after the spin claims the
    /// reward, but only once DailyRewardModal.AllReady holds. Taps during a spin are ignored.
    /// </summary>
    public void OnTapped()
    {
        if(ModalDailyReward_SlotNode.hasSelectedReward)
            return;

        if(this.canSpin && !this.isSpinning)
        {
            this.Spin();
        }
        else
        {
            if(this.isSpinning)
                return;

            if(this.hasSpun && !ModalDailyReward_SlotNode.hasSelectedReward && DailyRewardModal.AllReady)
            {
                ModalDailyReward_SlotNode.hasSelectedReward = true;
                StartCoroutine(SelectReward_Routine());
            }
        }
    }
}
