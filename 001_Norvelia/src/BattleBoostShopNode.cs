/*
 * Fills one shop entry for a battle boost crate from GameMetadata: name, description, AP cost,
 * icon, a price after sale adjustments, a sale tag and how many the account owns. An unknown id
 * logs an error and leaves the node unchanged.
 */
using TorlaNex.MightAndMayhem.Client.Data;
using UnityEngine;
using UnityEngine.UI;

public class BattleBoostShopNode : MonoBehaviour
{
	#region Public Fields

	public LocalizedText Name;
	public LocalizedText Description;
	public LocalizedText Owned;
	public LocalizedText APCost;
	public LocalizedText Requirement;
	public LocalizedText Price;
	public RawImage Icon;
	public Image CurrencyType;
	public Image Starburst;
	public GameObject SaleTag;
	public GameObject PriceContainer;

	#endregion

	#region Methods

	public void Set(int id)
	{
		if (!GameMetadata.BattleBoosts.ContainsKey(id))
		{
			Debug.LogError("iShopBattleBoost.Set : Invalid BattleBoost ID [" + id + "]");
			return;
		}
			
		var battleBoost = GameMetadata.BattleBoosts[id];

		Name.SetText(battleBoost.NameId);
		Description.SetText(battleBoost.DescriptionId);
		APCost.SetText("{0} {1}", 0, battleBoost.APCost, Localization.GetString(Localization.CommonStrings.AP));
		DisplayUtils.SetBattleBoostIcon(battleBoost, Icon, false);
		DisplayUtils.SetAlpha(Icon, 1.0f);

		// The price is four times the unit cost, so 25 becomes 100; the single-boost crate sale
		// adjusts that, and then the all-crates sale adjusts the result.
		var cost = battleBoost.PurchaseCost * 4;
		cost = GameMetadata.GetCostAdjustmentForSaleType(SaleTypes.BattleBoostCratesOne, cost, battleBoost.ID);
		cost = GameMetadata.GetCostAdjustmentForSaleType(SaleTypes.BattleBoostCratesAll, cost);

		// The tag shows when a sale exists for all crates or for this boost's crate.
		SaleTag.SetActive(GameMetadata.GetSaleForSaleType(SaleTypes.BattleBoostCratesAll) != null
							 || GameMetadata.GetSaleForSaleType(SaleTypes.BattleBoostCratesOne, battleBoost.ID) != null);
		DisplayUtils.SetCurrencyIcon(CurrencyType, battleBoost.PurchaseCurrencyType);
		PriceContainer.SetActive(true);
		Price.SetText(cost.ToString());

		if (Requirement != null)
			Requirement.SetText(" ");
		
		Starburst.enabled = true;

		// The owned count appears only when the account holds at least one of this boost.
		if (Account.BattleBoosts.ContainsKey(id) && Account.BattleBoosts[id] > 0)
			Owned.SetText(3238, 0, Account.BattleBoosts[id]);
		else
			Owned.SetText(" ");
	}

	#endregion
}
