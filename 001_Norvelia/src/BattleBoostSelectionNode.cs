/*
 * Shows one battle boost choice. Set stores the boost id on the GameObject and fills the info text
 * and icon from GameMetadata. Start subscribes to the account's boost add, remove and modify
 * events, so a node set with useAccountBoosts refreshes when its own id changes. Owned boosts show
 * a count, and unowned ones show a price after sale adjustments.
 */
using TorlaNex.MightAndMayhem.Client.Data;
using UnityEngine;
using UnityEngine.UI;

public class BattleBoostSelectionNode : MonoBehaviour
{
	#region Public Fields
		
	public LocalizedText Info;
	public Image Border;
	public Image Lock;
	public RawImage Icon;
	
	#endregion
		
	#region Private Fields

	private bool UseAccountBoosts;

	#endregion
		
	#region Methods

	void Start()
	{
		Account.BattleBoostAdded += OnBattleBoostModified;
		Account.BattleBoostRemoved += OnBattleBoostModified;
		Account.BattleBoostModified += OnBattleBoostModified;
	}

	private void OnDestroy()
	{
		Account.BattleBoostAdded -= OnBattleBoostModified;
		Account.BattleBoostRemoved -= OnBattleBoostModified;
		Account.BattleBoostModified -= OnBattleBoostModified;
	}

	private void OnBattleBoostModified(int id)
	{
		// Only nodes bound to account boosts refresh; the id is read back from the GameObject,
		// where Set stored it.
		if (id == gameObject.GetId() && UseAccountBoosts)
			Set(id, UseAccountBoosts);
	}

	public void Set(int boostId, bool useAccountBoosts = false)
	{
		// The id and flag are stored before the id is checked, so an unknown id still receives
		// later account events.
		gameObject.SetId(boostId);
		UseAccountBoosts = useAccountBoosts;

		if (!GameMetadata.BattleBoosts.ContainsKey(boostId))
			return;

		var nodeEffect = GameMetadata.BattleBoosts[boostId];

		if (nodeEffect == null)
			return;

		if (UseAccountBoosts)
		{
			if (Account.HasBattleBoost(nodeEffect.ID))
			{
				// A count above one shows as "^" followed by the number, so 3 gives "^3"; a single
				// boost shows blank text.
				Info.SetText(Account.BattleBoosts[boostId] > 1 ? string.Format("^{0}", Account.BattleBoosts[boostId]) : " ");
				Lock.enabled = false;
				DisplayUtils.SetAbilityIcon(nodeEffect.GetAbility(), Icon, false);
			}
			else
			{
				var cost = nodeEffect.PurchaseCost;
				// The sale for this boost id adjusts the cost first, and the sale for all boosts
				// then applies to that result.
				cost = GameMetadata.GetCostAdjustmentForSaleType(SaleTypes.BATTLE_BOOST_ID, cost, nodeEffect.ID);
				cost = GameMetadata.GetCostAdjustmentForSaleType(SaleTypes.BATTLE_BOOST_ALL, cost);

				Info.SetText(string.Format("{0}{1}", DisplayUtils.GetCurrencyIcon(nodeEffect.PurchaseCurrencyType), cost));
				Lock.enabled = false;
				DisplayUtils.SetAbilityIcon(nodeEffect.GetAbility(), Icon, false);
			}
		}
		else
		{
			Info.SetText(" ");
			Lock.enabled = false;
			DisplayUtils.SetAbilityIcon(nodeEffect.GetAbility(), Icon, false);
		}
	}

	public void SetSelected(bool isSelected)
	{
		Border.gameObject.SetActive(isSelected);
	}

	#endregion
}
