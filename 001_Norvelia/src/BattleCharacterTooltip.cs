using System;
using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.MightAndMayhem.Client.Models;
using UnityEngine;
using UnityEngine.UI;

public class BattleCharacterTooltip : UI_Menu {
	#region Private Variables
	/// <summary>
	/// Static so that the static Show can pass the character to the instance that Awake sets up; it
	/// must be set before UI_Menu.Display builds the menu.
	/// </summary>
	private static CharacterManager targetCharacter;
	#endregion

	#region Public Variables
	public LocalizedText Name;
	public LocalizedText Level;
	public LocalizedText Health;
	public LocalizedText Power;
	public RawImage Icon;
	public RawImage RaceIcon;
	public GameObject AbilityGrid;
	public GameObject AbilityTemplate;
	public RectTransform Container;
	#endregion

	#region Events
	/// <summary>
	/// Set by Show and cleared in Awake, so a second Show made before the menu has finished opening
	/// is ignored.
	/// </summary>
	public static bool TooltipIsActivating = false;
	#endregion

	/// <summary>
	/// Show and Hide share this timestamp, so both ignore calls made within 0.30 seconds of the
	/// last activation.
	/// </summary>
	private static DateTime lastActivation = DateTime.MinValue;

	public static BattleCharacterTooltip ActiveInstance;

	public static void Show(CharacterManager character) {
		if(TooltipIsActivating)
			return;

		if(ActiveInstance != null && targetCharacter == character)
			return;

		// Debounce: with an activation at t=0, a Show at t=0.2 returns here, while one at t=0.4
		// goes on.
		if((ServerTime.Now - lastActivation).TotalSeconds < 0.30)
			return;

		// Hide runs before lastActivation is refreshed, so its own 0.30 second check passes and
		// the current tooltip closes.
		Hide();

		lastActivation = ServerTime.Now;

		// Coming after Hide and the timestamp update, a Show made once the battle has ended still
		// closes the open tooltip and restarts the 0.30 second window, without opening a new one.
		if(BattleSystem.CurrentBattle.BattleEnded)
			return;

		TooltipIsActivating = true;

		targetCharacter = character;

		UI_Menu.Display("BattleCharacterTooltip", false);
	}

	public static void Hide() {
		if((ServerTime.Now - lastActivation).TotalSeconds < 0.30)
			return;

		if(ActiveInstance == null)
			return;

		ActiveInstance.Close();
	}

	protected override void Awake() {
		base.Awake();

		if(targetCharacter == null) {
			TooltipIsActivating = false;

			Close();

			return;
		}

		ActiveInstance = this;

		// The early exit above clears this flag too, so later Show calls are not blocked.
		TooltipIsActivating = false;

		AbilityTemplate.SetActive(false);

		Name.SetText(targetCharacter.CachedCharacter.GetName(), 0);
		// Levels above 100 show localized string 253 instead of the number.
		Level.SetText(targetCharacter.CachedCharacter.Level <= 100 ? targetCharacter.CachedCharacter.Level.ToString() : Localization.GetString(253), 0);
		Health.SetText("{0} / {1}", 0, targetCharacter.CachedCharacter.CurrentHealth, targetCharacter.CachedCharacter.Health);
		Power.SetText("{0}", 0, targetCharacter.CachedCharacter.CurrentPower);
		DisplayUtils.SetCharacterIcon(targetCharacter.CachedCharacter.CharacterID, targetCharacter.CachedCharacter.Evolution, Icon, false, false);
		DisplayUtils.SetCharacterRaceIcon(targetCharacter.CachedCharacter.CharacterID, RaceIcon);

		BuildAbilities();

		// Animates the container's world y from -275 to -25 over 0.1 seconds, keeping x and z.
		LeanTween.value(gameObject, OnUpdatePosition, -275f, -25f, 0.1f);
	}

	private void OnUpdatePosition(float val) {
		if(Container != null)
			Container.position = new Vector3(Container.position.x, val, Container.position.z);
	}

	private void BuildAbilities() {
		// Clears nodes left from an earlier build before one node is added per ability.
		DestroyImmediateChildren(AbilityGrid);

		foreach(BattleAbility battleAbility in targetCharacter.AllAbilities)
			AddBattleAbilityNode(battleAbility);
	}

	protected void AddBattleAbilityNode(BattleAbility ba) {
		GameObject node = Instantiate(AbilityTemplate);
		node.SetActive(true);

		Transform nodeT = node.transform;
		Transform templateT = AbilityTemplate.transform;
		nodeT.SetParent(templateT.parent);
		nodeT.localPosition = templateT.localPosition;
		nodeT.localScale = templateT.localScale;

		// Decides whether the node stands for an equipped item or an ability; OnAbilityTapped
		// later reads back the id, guid and sid set here.
		bool equip = targetCharacter.CachedCharacter.HasItemEquipped(ba.ItemGuid);

		node.SetId(equip ? 0 : ba.AbilityData.ID);
		node.SetGuid(equip ? ba.ItemGuid : Guid.Empty);
		node.SetSid(equip ? "item" : "ability");

		// Children are matched by name, and any child with another name is left untouched.
		foreach(Transform child in GetImmediateChildren(node)) {
			if(child.name == "Level") {
				if(equip)
					child.GetComponent<LocalizedText>().SetText(targetCharacter.CachedCharacter.GetEquippedItemByGuid(ba.ItemGuid).GetIconDisplayItemLevel(), 0);
				else
					child.GetComponent<LocalizedText>().SetText(" ", 0);
			}

			if(child.name == "LevelBG") {
				if(equip)
					child.GetComponent<Image>().gameObject.SetActive(targetCharacter.CachedCharacter.GetEquippedItemByGuid(ba.ItemGuid).ItemLevel > 0);
				else
					child.GetComponent<Image>().gameObject.SetActive(false);
			}

			// An Active ability of a Disabled character gets its icon drawn with the third
			// argument true and its "X" child shown; every other case passes false and hides "X".
			if(targetCharacter.CachedCharacter.HasStatusEffect(EffectTypes.Disabled) && ba.AbilityData.AbilityType == AbilityTypes.Active) {
				if(child.name == "Icon") {
					if(equip)
						DisplayUtils.SetItemIcon(targetCharacter.CachedCharacter.GetEquippedItemByGuid(ba.ItemGuid).ItemId, child.GetComponent<RawImage>(), true, false);
					else
						DisplayUtils.SetAbilityIcon(ba.AbilityData, child.GetComponent<RawImage>(), true, false);
				}
				else if(child.name == "X") {
					child.gameObject.SetActive(true);
				}
			}
			else {
				if(child.name == "Icon") {
					if(equip)
						DisplayUtils.SetItemIcon(targetCharacter.CachedCharacter.GetEquippedItemByGuid(ba.ItemGuid).ItemId, child.GetComponent<RawImage>(), false, false);
					else
						DisplayUtils.SetAbilityIcon(ba.AbilityData, child.GetComponent<RawImage>(), false, false);
				}
				else if(child.name == "X") {
					child.gameObject.SetActive(false);
				}
			}
		}
	}

	protected override void Update() {
		base.Update();

		// Hide keeps its 0.30 second debounce, so this check repeats each frame until the menu
		// closes.
		if(targetCharacter == null)
			Hide();
	}

	public void OnAbilityTapped(GameObject obj) {
		// Only the two sids set in AddBattleAbilityNode are handled; any other value does nothing.
		switch(obj.GetSid()) {
			case "ability":
				Tooltip.ShowBattleAbilityTooltip(BattleManager.GetBattleAbility(targetCharacter, obj.GetId()), obj.transform.position);
				break;
			case "item":
				Tooltip.ShowItemTooltip(targetCharacter.CachedCharacter.GetEquippedItemByGuid(obj.GetGuid()), obj.transform.position);
				break;
		}
	}
}
