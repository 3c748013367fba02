/*
 * Runs the daily reward picker. Awake builds one slot per entry in
 * Account.account.DailyRewardOptions by cloning a hidden template. An intro fades in the
 * background, slides the content down, and starts SpinSequence. SpinSequence gives every
 * ModalDailyReward_SlotNode a staggered start and waits until each one reports hasSpun. It then
 * offers one paid reroll. A confirmed reroll deducts gems and sends a request, and the
 * OnDailyRewardOptionsReceived event reruns SpinSequence when new options arrive. Slot nodes
 * report back through the public SpinningHasStarted and RewardSelected hooks.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TorlaNex.MightAndMayhem.Client.Models;
using TorlaNex.MightAndMayhem.Client.Models.BattleSystem;
using UnityEngine;
using UnityEngine.UI;

public class DailyRewardModal : UI_Menu
{
	/// <summary>
	/// The static AllReady is false from the start of each SpinSequence until its end, so outside
	/// code can tell when spinning is in progress.
	/// </summary>
	public static bool AllReady = false;
	
    public Image Background;
    public GameObject Content;
	public LocalizedText Info;
	public LocalizedText PickOneText;
    public GameObject SlotContainer;
	public GameObject SlotTemplate;
	public GameObject RerollButton;
	
	/// <summary>
	/// Once set, the next SpinSequence shows the post-reroll message instead of the reroll button.
	/// This limits each modal to one reroll.
	/// </summary>
	private bool hasRerolled;
	

	public static DailyRewardModal ActiveInstance;
	
	public static void Show()
	{
		if (ActiveInstance != null) return;
		Display("DailyRewardModal", false);
	}
	
	public static void Hide()
	{
		if (ActiveInstance == null) return;
		ActiveInstance.Close();
	}

    protected override void Awake()
    {
        base.Awake();
        ActiveInstance = this;
		
		// This subscription to the static event is removed in OnDestroy, so a destroyed modal no
		// longer receives new options.
		GameOperations.OnDailyRewardOptionsReceived += OnDailyRewardOptionsReceived;
		
		// Clean up template
		SlotTemplate.SetActive(false);
		
		RerollButton.SetActive(false);
		
		RebuildSlots();
		
		// Info stays invisible until SpinningHasStarted sets its alpha back to 1.
		Info.alpha = 0;
		Info.SetText(5159);
		
		DisplayUtils.SetAlpha(Background, 0);
		Content.transform.localPosition = Vector3.up * Screen.height * 2;
		StartCoroutine(IntroSequence());
    }
	
	protected override void OnDestroy()
	{
		base.OnDestroy();
		
		GameOperations.OnDailyRewardOptionsReceived -= OnDailyRewardOptionsReceived;
	}
	
	
    void RebuildSlots()
    {
		// The container is cleared before one node is added per option, so calling this again does
		// not duplicate slots.
		DestroyImmediateChildren(SlotContainer, false);

        for (int k = 0; k < Account.account.DailyRewardOptions.Count; k++)
        {
            AddSlotNode(k);
        }
    }

    void AddSlotNode(int index)
    {
        GameObject obj = GameObject.Instantiate(SlotTemplate);
        obj.SetActive(true);

        Transform clone_rect = obj.transform;
        Transform rect = SlotTemplate.transform;
		clone_rect.SetParent(rect.parent);
        clone_rect.localPosition = rect.localPosition;
        clone_rect.localScale = rect.localScale;

        // Each clone is tagged with its option index. For example, the third option's slot gets id
        // 2.
        obj.SetId(index);
    }
	
	
    IEnumerator IntroSequence()
    {
        LeanTween.alpha(Background.gameObject, 0.5f, 0.25f);
		yield return new WaitForSeconds(0.2f);
		LeanTween.moveLocal(Content, Vector3.zero, 0.3f).setEase(LeanTweenType.easeOutQuad);
		yield return new WaitForSeconds(0.5f);
		
		StartCoroutine(SpinSequence());
    }
	
	
    IEnumerator SpinSequence()
    {
		AllReady = false;
		yield return null;
		
		ModalDailyReward_SlotNode[] slots = SlotContainer.GetComponentsInChildren<ModalDailyReward_SlotNode>();
		
		// Start delays grow by 0.25 s per slot. Three slots start at 0.25, 0.5 and 0.75 s.
		float delay = 0.25f;
		foreach (ModalDailyReward_SlotNode slot in slots) {
			slot.Reset(delay);
			delay += 0.25f;
		}
		
		yield return null;

		// The loop checks every frame until no slot still has hasSpun false. With zero slots, Any
		// returns false and the sequence moves on at once.
		while (slots.Any((i) => { return i.hasSpun == false; })) {
			yield return null;
		}
		
		yield return new WaitForSeconds(0.25f);
		
		if (hasRerolled) {
			Info.SetText(5161);
			LeanTween.punchScale(Info.gameObject, 0.2f, 0.5f);
		} 
		else {
			// Info is hidden again here, and the reroll button is offered only when no reroll has
			// been used yet.
			Info.alpha = 0.0f;
			
			RerollButton.SetActive(true);
			LeanTween.punchScale(RerollButton, 0.2f, 1.0f);
		}
		
		AllReady = true;
    }
	
	
    IEnumerator CloseSequence()
    {
		LeanTween.moveLocal(Content, Vector3.up * Screen.height * -2, 0.3f).setEase(LeanTweenType.easeInQuad);
		yield return new WaitForSeconds(0.2f);
        LeanTween.alpha(Background.gameObject, 0.0f, 0.25f);
		yield return new WaitForSeconds(0.3f);
		
		Close();
    }

	

    public void SpinningHasStarted()
    {
		Info.alpha = 1.0f;
    }
	
	public void RewardSelected()
	{
		RerollButton.SetActive(false);
	}
	
	private void OnDailyRewardOptionsReceived()
	{
		StartCoroutine(SpinSequence());
	}

	public void OnRerollTapped()
	{
		// A reroll costs 25 gems. This check runs before the confirmation dialog opens.
		if (Account.Gems < 25) {
			ModalPushAlert.ShowAlert(Localization.GetString(2385, DisplayUtils.GetCurrencyIcon(CurrencyTypes.Gems)));
			return;
		}
		

        Dictionary<string, System.Action> options = new Dictionary<string, System.Action>();
        options.Add(Localization.GetString(Localization.CommonStrings.Yes), OnRerollPurchaseConfirmed);
        // The "No" choice has no action attached, so picking it only dismisses the dialog.
        options.Add(Localization.GetString(Localization.CommonStrings.No), null);
        ModalAlert.ShowAlert(Localization.GetString(Localization.CommonStrings.Are_you_sure), Localization.GetString(5160), options);
	}
	
	private void OnRerollPurchaseConfirmed()
	{
		// The balance is checked again at confirmation, so a drop in gems while the dialog was
		// open still blocks the purchase.
		if (Account.Gems < 25) {
			ModalPushAlert.ShowAlert(Localization.GetString(2385, DisplayUtils.GetCurrencyIcon(CurrencyTypes.Gems)));
			return;
		}
		
		hasRerolled = true;
		RerollButton.SetActive(false);
		// Gems are taken locally before the request. The slots spin again only when
		// OnDailyRewardOptionsReceived fires.
		Account.Gems -= 25;
		GameOperations.RequestDailyRewardReroll();
	}
}
