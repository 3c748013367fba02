/*
 * Shows a battle-boost picker as a modal. Show stores the boost list, options and callback in
 * static fields and then calls Display; the new instance's Awake reads those fields and builds one
 * node per boost. Tapping a node fills the name, AP cost and description; tapping it again or
 * pressing select confirms it. In purchase mode, unowned boosts show a cost and a purchase button
 * instead. CloseSequence slides the modal out, then hands the confirmed boost ID, or -1, to the
 * stored callback.
 */
using TorlaNex.MightAndMayhem.Client;
using TorlaNex.MightAndMayhem.Client.Data;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class ModalSelectBattleBoost : UI_Menu
{
	/// <summary>
	/// Set in Awake; Show returns early while it is non-null, and Hide closes whatever it points
	/// to.
	/// </summary>
	public static ModalSelectBattleBoost ActiveInstance = null;

	public GameObject Background;
	public GameObject Content;
	public LocalizedText Name;
	public LocalizedText Info;
	public LocalizedText Description;
	public LocalizedText PurchaseCost;
	public GameObject BoostGrid;
	public GameObject BoostTemplate;
	public GameObject SelectButton;
	public GameObject PurchaseButton;
	public GameObject CloseButton;

	private GameObject SelectedBoost;

	/// <summary>
	/// Static so the values passed to Show are still there when the new instance's Awake and
	/// GetSortedBoosts read them.
	/// </summary>
	private static Action<int> CachedCallbackHandler;
	private static List<int> CachedBoosts;
	private static bool AllowPurchases;
	private static bool IncludeOwned;

	private bool isReady;
	/// <summary>
	/// Stays -1 unless ConfirmSelection accepts the pick; CloseSequence passes it to the callback
	/// either way.
	/// </summary>
	private int confirmedSelection = -1;

	public static void Show(List<int> boosts, Action<int> callbackHandler, bool includeOwned = false, bool allowBoostPurchases = false)
	{
		// It's okay to pass zero boosts if we have allowBoostPurchases = true.

		if (boosts == null || boosts.Count == 0)
		{
			if (!allowBoostPurchases)
			{
				Debug.LogError("ModalSelectBattleBoost.Show : No boosts to list.");
				return;
			}
		}

		// We don't allow displaying the modal more than once,
		// otherwise our global pointer would end up only tracking the last one :/
		if (ActiveInstance != null)
		{
			return;
		}

		CachedCallbackHandler = callbackHandler;
		// An empty call can only get here in purchase mode, and swapping null for an empty list
		// keeps the LINQ in GetSortedBoosts off a null source.
		CachedBoosts = boosts ?? new List<int>();
		AllowPurchases = allowBoostPurchases;
		IncludeOwned = includeOwned;

		ModalSelectBattleBoost.Display("ModalSelectBattleBoost");
	}

	/// <summary>
	/// Goes straight to Close and skips CloseSequence, so the stored callback is not invoked.
	/// </summary>
	public static void Hide()
	{
		if (ActiveInstance == null)
		{
			return;
		}

		ActiveInstance.Close();
	}

	#region Script Lifecycle Functions

	protected override void Awake()
	{
		base.Awake();
		ActiveInstance = this;

		// While the modal is open, a boost added to the account confirms the current selection;
		// OnDestroy unsubscribes so the event stops reaching a destroyed modal.
		Account.BattleBoostAdded += OnBattleBoostAdded;

		SelectButton.SetActive(true);
		PurchaseButton.SetActive(false);

		BoostTemplate.SetActive(false);
		RebuildBoosts();

		if (BattleSystem.CurrentBattle != null && BattleSystem.CurrentBattle.BattleData != null)
		{
			// Force User to Boost for tutorial
			if (BattleSystem.CurrentBattle.BattleData.MissionID == 2
				&& !Account.ContextualTutorialHasCompleted(ContextualTutorials.InBattle_SelectBoost))
			{
				// With the background button non-interactable and the close button hidden, the
				// modal can't be dismissed through either control.
				Background.GetComponent<Button>().interactable = false;
				CloseButton.SetActive(false);
			}
		}

		// Setup for Opening
		DisplayUtils.SetUIObjectOpacity(Background, 0f);
		Content.transform.localPosition = Vector3.up * (Screen.height * 2);

		StartCoroutine(OpenSequence());
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();

		Account.BattleBoostAdded -= OnBattleBoostAdded;
	}

	#endregion

	#region Animation Sequences

	private IEnumerator OpenSequence()
	{
		// Taps are ignored until the last wait. The background fades to 0.75 alpha over 0.25 s,
		// the content slide starts at 0.1 s, and isReady turns true at 0.35 s.
		isReady = false;

		if (BattleManager.Instance != null)
		{
			MenuBarBottomMain.Set(MenuBarBottomMain.State.Wallet, true);
		}

		LeanTween.alpha(Background.gameObject, 0.75f, 0.25f).setEase(LeanTweenType.easeInQuad);

		yield return new WaitForSeconds(0.1f);

		LeanTween.moveLocal(Content, Vector3.zero, 0.3f).setEase(LeanTweenType.easeOutQuad);

		yield return new WaitForSeconds(0.25f);

		isReady = true;
	}

	private IEnumerator CloseSequence()
	{
		isReady = false;

		if (BattleManager.Instance != null)
		{
			MenuBarBottomMain.Set(MenuBarBottomMain.State.Hidden);
		}

		// The content slides two screen heights down, and the background fade starts at 0.2 s; the
		// callback runs at 0.5 s, just before Close.
		LeanTween.moveLocal(Content, Vector3.up * (Screen.height * -2), 0.3f).setEase(LeanTweenType.easeOutQuad);

		yield return new WaitForSeconds(0.2f);

		LeanTween.alpha(Background.gameObject, 0f, 0.25f);

		yield return new WaitForSeconds(0.3f);

		if (CachedCallbackHandler != null)
		{
			// Pass off the callback with the selection result
			CachedCallbackHandler(confirmedSelection);
		}

		Close();
	}

	#endregion

	#region Boost Selections

	/// <summary>
	/// Destroys the old grid children, clones one node per sorted ID, and auto-selects the first so
	/// the panel is filled whenever any boost exists.
	/// </summary>
	private void RebuildBoosts()
	{
		// If we're going to rebuild the boost tray, clear out all of the old ones

		DestroyImmediateChildren(BoostGrid, false);

		GameObject FirstBoost = null;

		var boosts = GetSortedBoosts();
		foreach (var boostId in boosts)
		{
			Transform tBoost = CreateBoostNode(boostId);

			if (FirstBoost == null)
			{
				FirstBoost = tBoost.gameObject;
			}
		}

		if (FirstBoost != null)
		{
			BoostSelected(FirstBoost);
		}
	}

	/// <summary>
	/// Without purchases, returns the given IDs ordered. With purchases, the ordered given IDs come
	/// first, then other eligible metadata boosts: purchasable ones (level requirement at most 100,
	/// no event or the current event), or owned ones when IncludeOwned is set. E.g. given [5,3]
	/// with 1 and 4 eligible gives [3,5,1,4].
	/// </summary>
	private List<int> GetSortedBoosts()
	{
		if (!AllowPurchases)
		{
			return CachedBoosts
				.OrderBy(k => GameMetadata.BattleBoosts[k].ID)
				.ToList();
		}

		return CachedBoosts.OrderBy(k => GameMetadata.BattleBoosts[k].ID)
				.Union(GameMetadata.BattleBoosts.Values
							  .Where(b => !CachedBoosts.Contains(b.ID) && ((AllowPurchases && b.LevelRequirement <= 100 && (b.EventId <= 0 || b.EventId == GameMetadata.CurrentWorldEventId)) || (IncludeOwned && Account.HasBattleBoost(b.ID))))
							  .Select(b => b.ID)
							  .OrderBy(k => GameMetadata.BattleBoosts[k].ID)
				   ).ToList();
	}

	private Transform CreateBoostNode(int boostId)
	{
		// Instantiate the Boost from the template

		GameObject oBoost = GameObject.Instantiate(BoostTemplate);
		oBoost.SetActive(true);

		Transform tBoost = oBoost.transform;
		Transform tTemplate = BoostTemplate.transform;

		tBoost.SetParent(tTemplate.parent);
		tBoost.localPosition = tTemplate.localPosition;
		tBoost.localScale = tTemplate.localScale;

		// Set the icon for the boost

		BattleBoostSelectionNode boostNode = oBoost.GetComponent<BattleBoostSelectionNode>();
		boostNode.Set(boostId, AllowPurchases);

		return tBoost;
	}

	/// <summary>
	/// The first tap on a node selects it and fills the panel. A second tap on the selected node
	/// confirms it, except in purchase mode when the boost is unowned, where it does nothing.
	/// </summary>
	private void BoostSelected(GameObject node)
	{
		const string ErrBoostFormat = "Invalid Boost Node Selected [{0}]";

		// If its the same boost, go to the next screen
		bool wasSelected = (SelectedBoost != null && SelectedBoost == node);


		// If we have a different selecttion, reset the current one
		
		if (SelectedBoost != null && SelectedBoost != node)
		{
			SelectedBoost.GetComponent<BattleBoostSelectionNode>().SetSelected(false);
		}

		// Select the new boost

		node.GetComponent<BattleBoostSelectionNode>().SetSelected(true);

		// Ensure the Boost ID belongs to a valid Boost

		if (!GameMetadata.BattleBoosts.ContainsKey(node.GetId()))
		{
			Debug.LogError(string.Format(ErrBoostFormat, node.GetId()));
			return;
		}

		BattleBoost boost = GameMetadata.BattleBoosts[node.GetId()];

		if (wasSelected)
		{
			if (AllowPurchases &&
				!Account.HasBattleBoost(boost.ID))
			{
				// Ignore
			}
			else
			{
				ConfirmSelection();
			}
		}
		else
		{
			SelectedBoost = node;

			// Set Name
			Name.SetText(boost.NameId);

			if (AllowPurchases)
			{
				if (Account.HasBattleBoost(boost.ID))
				{
					SelectButton.SetActive(true);
					PurchaseButton.SetActive(false);

					// Set Info
					Info.SetText(string.Format("{0} {1}", boost.APCost, Localization.GetString(Localization.CommonStrings.AP)));

					// Set Description
					Description.SetText(boost.DescriptionId);
				}
				else
				{
					SelectButton.SetActive(false);
					PurchaseButton.SetActive(true);

					// Set Cost
					int cost = boost.PurchaseCost;
					// The perk adjustment for this boost is applied first, then the global sale
					// adjustment to the already adjusted price.
					cost = GameMetadata.GetCostAdjustmentForSaleType(SaleTypes.Perk, cost, boost.ID);
					cost = GameMetadata.GetCostAdjustmentForSaleType(SaleTypes.GlobalSale, cost);

					PurchaseCost.SetText(string.Format("{0}{1}", DisplayUtils.GetCurrencyIcon(boost.PurchaseCurrencyType), cost));

					// Set Info
					Info.SetText(string.Format("{0} {1}", boost.APCost, Localization.GetString(Localization.CommonStrings.AP)));

					// Set Description
					Description.SetText(boost.DescriptionId);
				}
			}
			else
			{
				// Set Info
				Info.SetText(string.Format("{0} {1}", boost.APCost, Localization.GetString(Localization.CommonStrings.AP)));

				// Set Description
				Description.SetText(boost.DescriptionId);
			}
		}
	}

	#endregion

	#region Submissions/Events

	/// <summary>
	/// Always starts CloseSequence. confirmedSelection is set only when purchases are off or the
	/// selected boost is owned, so an unowned pick closes with -1.
	/// </summary>
	private void ConfirmSelection()
	{
		if (SelectedBoost != null)
		{
			if (!AllowPurchases ||
				Account.HasBattleBoost(SelectedBoost.GetId()))
			{
				SoundManager.ExecuteSoundEvent("Select");

				// Cache the confirmed selection
				confirmedSelection = SelectedBoost.GetId();
			}
		}

		// Else invalid selection just close
		StartCoroutine(CloseSequence());
	}

	private void PurchaseBoost()
	{
		if (SelectedBoost == null)
		{
			return;
		}

		if (!AllowPurchases)
		{
			return;
		}

		const string ErrBoostFormat = "Invalid Boost Node Selected [{0}]";

		// Ensure the Boost ID belongs to a valid boost

		if (!GameMetadata.BattleBoosts.ContainsKey(SelectedBoost.GetId()))
		{
			Debug.LogError(string.Format(ErrBoostFormat, SelectedBoost.GetId()));
			return;
		}

		BattleBoost boost = GameMetadata.BattleBoosts[SelectedBoost.GetId()];

		// Make sure the Account doesn't already have the boost

		if (!Account.HasBattleBoost(boost.ID))
		{
			// Confirmation is not done here; it comes through OnBattleBoostAdded once Account
			// raises BattleBoostAdded.
			Account.PurchaseBattleBoost(boost.ID, 1, "Modal");
		}
		else
		{
			ConfirmSelection();
		}
	}

	private void OnBattleBoostAdded(int boostId)
	{
		SoundManager.ExecuteSoundEvent("Purchase");

		ConfirmSelection();
	}

	#endregion

	#region Interactions

	/// <summary>
	/// Each public handler returns while isReady is false, so taps during the open or close
	/// animation do nothing.
	/// </summary>
	public void OnDismiss()
	{
		if (!isReady)
		{
			return;
		}

		StartCoroutine(CloseSequence());
	}

	public void OnBattleBoostTapped(GameObject node)
	{
		if (!isReady)
		{
			return;
		}

		BoostSelected(node);
	}

	public void OnConfirmSelection()
	{
		if (!isReady)
		{
			return;
		}

		ConfirmSelection();
	}

	public void OnPurchaseSelection()
	{
		if (!isReady)
		{
			return;
		}

		PurchaseBoost();
	}

	#endregion
}
