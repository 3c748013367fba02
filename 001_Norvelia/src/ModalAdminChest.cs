/*
 * Lets an admin build a chest for the account passed to Show and send it with
 * GameOperations.RequestSendAdminChest. The chest holds amounts for four currencies, four crate
 * counts, one item and one battle boost. Show stores the target id in a static field before
 * calling Display, because Awake reads it for the info text. Awake hides the templates, shows the
 * main panel and starts OpenSequence. The add, confirm and cancel handlers act only when this is
 * ActiveInstance and the opening slide has finished. Two selector panels fill themselves from
 * GameMetadata on their first visit and keep the tapped node in targetItemNode or targetBoostNode;
 * on confirm that node's id goes into the chest, or 0 when nothing was picked.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.UI;

using TorlaNex.MightAndMayhem.Client.Models;
using TorlaNex.MightAndMayhem.Client.Data;

public class ModalAdminChest : UI_Menu {
	public GameObject Background;
	public GameObject Content;
	/// <summary>
	/// The two selector panels replace Content while open. ShowMain, ShowItemSelector and
	/// ShowBattleBoostSelector switch between the three views, and exactly one of them is active
	/// after each call.
	/// </summary>
	public GameObject SelectItemPanel;
	public GameObject SelectBattleBoostPanel;

	/// <summary>
	/// Inactive prototypes that are cloned once for each node. The clones go under the same parent
	/// as the template, so that parent's child count tells the selectors whether nodes were already
	/// built.
	/// </summary>
	public GameObject ItemTemplate;
	public GameObject BattleBoostTemplate;

	/// <summary>
	/// Each field must hold an int of 0 or more for the chest to be sent. The add buttons also
	/// parse the field and write the sum back into it.
	/// </summary>
	public InputField GemsInput;
	public InputField GoldInput;
	public InputField OrbsInput;
	public InputField TokensInput;
	public InputField StandardItemCrateInput;
	public InputField PremiumItemCrateInput;
	public InputField StandardCharacterCrateInput;
	public InputField PremiumCharacterCrateInput;
	public LocalizedText Info;

	/// <summary>
	/// Preview icons for the current choice. They are set when a selector is confirmed, with id 0
	/// when nothing has been picked.
	/// </summary>
	public RawImage SelectedItemIcon;
	public RawImage SelectedBattleBoostIcon;

	/// <summary>
	/// The node last tapped in each selector, or null. It stays set after the selector closes, and
	/// OnConfirmTapped reads its id.
	/// </summary>
	GameObject targetBoostNode;
	GameObject targetItemNode;

	/// <summary>
	/// Set in Awake. Show does nothing while it is non-null, and the add, confirm and cancel
	/// handlers ignore instances that are not this one.
	/// </summary>
	static ModalAdminChest ActiveInstance;
	/// <summary>
	/// False while a slide animation runs; the guarded handlers return early until OpenSequence
	/// finishes.
	/// </summary>
	bool isReady;

	/// <summary>
	/// Static because Show runs before the new instance exists, and that instance's Awake reads the
	/// id.
	/// </summary>
	static int TargetAccountId;

	/// <summary>
	/// The id is stored even when ActiveInstance is set and nothing new is displayed, and
	/// OnConfirmTapped reads this static value when it sends.
	/// </summary>
	public static void Show(int targetAccountId) {
		TargetAccountId = targetAccountId;
		if (ActiveInstance != null) {
			return;
		}

		Display("ModalAdminChest");
	}

	public static void Hide() {
		if (ActiveInstance == null) {
			return;
		}

		ActiveInstance.Close();
	}

	protected override void Awake() {
		base.Awake();

		ActiveInstance = this;

		ItemTemplate.SetActive(false);
		BattleBoostTemplate.SetActive(false);

		Info.SetText(LocalizationKeys.EnterChestDetails, 0, TargetAccountId);
		ShowMain();

		// Starts with a transparent background and the content two screen heights above its rest
		// position; OpenSequence animates from these values.
		DisplayUtils.SetUIObjectOpacity(Background, 0f);
		Content.transform.localPosition = Vector3.up * (Screen.height * 2);

		StartCoroutine(OpenSequence());
	}

	/// <summary>
	/// Fades the background to 0.8 alpha, waits 0.2 s, then slides the content to its local origin
	/// over 0.3 s. Input is accepted about 0.5 s after opening.
	/// </summary>
	IEnumerator OpenSequence() {
		isReady = false;

		LeanTween.alpha(Background.gameObject, 0.8f, 0.25f);
		yield return new WaitForSeconds(0.2f);

		LeanTween.moveLocal(Content, Vector3.zero, 0.3f).setEase(LeanTweenType.easeOutQuad);
		yield return new WaitForSeconds(0.3f);

		isReady = true;
	}

	/// <summary>
	/// Reverses OpenSequence: the content slides two screen heights down, the background fades out,
	/// and Close is called after about 0.5 s in total.
	/// </summary>
	IEnumerator CloseSequence() {
		isReady = false;

		LeanTween.moveLocal(Content, Vector3.up * (Screen.height * -2), 0.3f).setEase(LeanTweenType.easeInQuad);
		yield return new WaitForSeconds(0.2f);

		LeanTween.alpha(Background.gameObject, 0f, 0.25f);
		yield return new WaitForSeconds(0.3f);

		Close();
	}

	/// <summary>
	/// Checks the eight fields in a fixed order, from gems to premium character crates, and stops
	/// at the first field that does not parse or is negative. That field gets an alert, its text
	/// becomes a single space, and the method returns false. Zero passes. Example: gems "5" and
	/// gold "-1" raise the gold alert, set the gold field to " ", and leave the later fields
	/// unchecked.
	/// </summary>
	bool ConfirmInputs() {
	    int n;

		bool parsed = false;
		parsed = int.TryParse(GemsInput.text, out n);
		if (parsed == false) {
		    ModalPushAlert.ShowAlert(Localization.GetString(LocalizationKeys.InvalidInputGems), 
                string.Empty);
			GemsInput.text = " ";
			return false;
		}

		if (n < 0) {
		    ModalPushAlert.ShowAlert(Localization.GetString(LocalizationKeys.InvalidSelectValueGems),
                string.Empty);
			GemsInput.text = " ";
			return false;
		}

		parsed = int.TryParse(GoldInput.text, out n);
		if (parsed == false) {
		    ModalPushAlert.ShowAlert(Localization.GetString(LocalizationKeys.InvalidInputGold), 
                string.Empty);
			GoldInput.text = " ";
			return false;
		}

		if (n < 0) {
		    ModalPushAlert.ShowAlert(Localization.GetString(LocalizationKeys.InvalidSelectValueGold),
                string.Empty);
			GoldInput.text = " ";
			return false;
		}

		parsed = int.TryParse(OrbsInput.text, out n);
		if (parsed == false) {
		    ModalPushAlert.ShowAlert(Localization.GetString(LocalizationKeys.InvalidInputOrbs), 
                string.Empty);
			OrbsInput.text = " ";
			return false;
		}

		if (n < 0) {
		    ModalPushAlert.ShowAlert(Localization.GetString(LocalizationKeys.InvalidSelectValueOrbs),
                string.Empty);
			OrbsInput.text = " ";
			return false;
		}

		parsed = int.TryParse(TokensInput.text, out n);
		if (parsed == false) {
		    ModalPushAlert.ShowAlert(Localization.GetString(LocalizationKeys.InvalidInputTokens), 
                string.Empty);
		    TokensInput.text = " ";
            return false;
		}

		if (n < 0) {
		    ModalPushAlert.ShowAlert(Localization.GetString(LocalizationKeys.InvalidSelectValueTokens),
                string.Empty);
		    TokensInput.text = " ";
            return false;
		}

		// The four crate fields use fixed English alert texts instead of localization keys.
		parsed = int.TryParse(StandardItemCrateInput.text, out n);
		if (parsed == false) {
            ModalPushAlert.ShowAlert("You must enter a valid Standard Item Crate number.", 
                string.Empty);
            StandardItemCrateInput.text = " ";
            return false;
		}

		if (n < 0) {
            ModalPushAlert.ShowAlert("You must select a Standard Item Crate value greater than or equal to 0.", 
                string.Empty);
            StandardItemCrateInput.text = " ";
            return false;
		}

		parsed = int.TryParse(PremiumItemCrateInput.text, out n);
		if (parsed == false) {
            ModalPushAlert.ShowAlert("You must enter a valid Premium Item Crate number.", 
                string.Empty);
            PremiumItemCrateInput.text = " ";
            return false;
		}

		if (n < 0) {
            ModalPushAlert.ShowAlert("You must select a Premium Item Crate value greater than or equal to 0.", 
                string.Empty);
            PremiumItemCrateInput.text = " ";
            return false;
		}

		parsed = int.TryParse(StandardCharacterCrateInput.text, out n);
		if (parsed == false) {
            ModalPushAlert.ShowAlert("You must enter a valid Standard Character Crate number.", 
                string.Empty);
            StandardCharacterCrateInput.text = " ";
            return false;
		}

		if (n < 0) {
            ModalPushAlert.ShowAlert("You must select a Standard Character Crate value greater than or equal to 0.",
                string.Empty);
            StandardCharacterCrateInput.text = " ";
            return false;
		}

		parsed = int.TryParse(PremiumCharacterCrateInput.text, out n);
		if (parsed == false) {
            ModalPushAlert.ShowAlert("You must enter a valid Premium Character Crate number.", 
                string.Empty);
            PremiumCharacterCrateInput.text = " ";
            return false;
		}

		if (n < 0) {
            ModalPushAlert.ShowAlert("You must select a Premium Character Crate value greater than or equal to 0.", 
                string.Empty);
            PremiumCharacterCrateInput.text = " ";
            return false;
		}

		return true;
	}

	public void ShowMain() {
		Content.SetActive(true);
		SelectBattleBoostPanel.SetActive(false);
		SelectItemPanel.SetActive(false);
	}

	/// <summary>
	/// Nodes are built only on the first visit, while the template is the parent's only child;
	/// later visits keep the nodes and the selection, and mark it again.
	/// </summary>
	public void ShowBattleBoostSelector() {
		Content.SetActive(false);
		SelectBattleBoostPanel.SetActive(true);
		SelectItemPanel.SetActive(false);

		// Marks the earlier choice again, because OnConfirmBattleBoostTapped turns its border off
		// when the selector is left.
		SetButtonSelected(targetBoostNode, true);
		if (BattleBoostTemplate.transform.parent.childCount <= 1) {
			// A node with id 0 is built ahead of the ids from GameMetadata.BattleBoosts.
			CreateBattleBoostNode(0);
			foreach (int id in GameMetadata.BattleBoosts.Keys) {
				CreateBattleBoostNode(id);
			}
		}
	}

	public void ShowItemSelector() {
		Content.SetActive(false);
		SelectBattleBoostPanel.SetActive(false);
		SelectItemPanel.SetActive(true);

		// Marks the earlier item choice again, since OnConfirmItemTapped cleared its border.
		SetButtonSelected(targetItemNode, true);
		if (ItemTemplate.transform.parent.childCount <= 1) {
			CreateItemNode(0);

			// Copies the metadata values into a new list and sorts it by Quality, highest first.
			// Null entries are skipped, and a node with id 0 comes before all the items.
			var items = GameMetadata.Items.Values.ToList();
		    items.Sort((x, y) => y.Quality.CompareTo(x.Quality)); 
			foreach (Item item in items) {
				if (item == null) {
					continue;
				}

				CreateItemNode(item.ID);
			}
		}
	}

	/// <summary>
	/// Clones the template under the template's parent with the same local position and scale. It
	/// tags the clone with the id through SetId and sets the boost icon on the first RawImage found
	/// in the clone.
	/// </summary>
	Transform CreateBattleBoostNode(int id) {
		GameObject node = Instantiate(BattleBoostTemplate);
		node.SetActive(true);

		Transform nodeTransform = node.transform;
		Transform templateTransform = BattleBoostTemplate.transform;

		nodeTransform.SetParent(templateTransform.parent);
		nodeTransform.localPosition = templateTransform.localPosition;
		nodeTransform.localScale = templateTransform.localScale;

		node.SetId(id);

		RawImage icon = nodeTransform.GetComponentInChildren<RawImage>();
		DisplayUtils.SetBattleBoostIcon(id, icon);

		return nodeTransform;
	}

	/// <summary>
	/// Works like CreateBattleBoostNode, but uses the item template and item icons.
	/// </summary>
	Transform CreateItemNode(int id) {
		GameObject node = Instantiate(ItemTemplate);
		node.SetActive(true);

		Transform nodeTransform = node.transform;
		Transform templateTransform = ItemTemplate.transform;

		nodeTransform.SetParent(templateTransform.parent);
		nodeTransform.localPosition = templateTransform.localPosition;
		nodeTransform.localScale = templateTransform.localScale;

		node.SetId(id);

		RawImage icon = nodeTransform.GetComponentInChildren<RawImage>();
		DisplayUtils.SetItemIcon(id, icon);

		return nodeTransform;
	}

	/// <summary>
	/// Selection is drawn by turning on every child Image named Border. A null object is ignored,
	/// so callers can pass a target that is not set yet.
	/// </summary>
	void SetButtonSelected(GameObject obj, bool isSelected) {
		if (obj == null) {
			return;
		}

		Image[] images = obj.GetComponentsInChildren<Image>();
		foreach (Image img in images) {
			if (img.name == "Border") {
				img.enabled = isSelected;
			}
		}
	}

	/// <summary>
	/// Parses the current text, adds value and writes the sum back; for example, "10" with value 5
	/// becomes "15". The other seven add handlers do the same for their own fields.
	/// </summary>
	public void OnAddGemsTapped(int value) {
		if (ActiveInstance != this) {
			return;
		}

		if (!isReady) {
			return;
		}

		GemsInput.text = (int.Parse(GemsInput.text) + value).ToString();
	}

	public void OnAddGoldTapped(int value) {
		if (ActiveInstance != this) {
			return;
		}

		if (!isReady) {
			return;
		}

		GoldInput.text = (int.Parse(GoldInput.text) + value).ToString();
	}

	public void OnAddOrbsTapped(int value) {
		if (ActiveInstance != this) {
			return;
		}

		if (!isReady) {
			return;
		}

		OrbsInput.text = (int.Parse(OrbsInput.text) + value).ToString();
	}

	public void OnAddTokensTapped(int value) {
		if (ActiveInstance != this) {
			return;
		}

		if (!isReady) {
			return;
		}

		TokensInput.text = (int.Parse(TokensInput.text) + value).ToString();
	}

	public void OnAddStandardItemCrateTapped(int value) {
		if (ActiveInstance != this) {
			return;
		}

		if (!isReady) {
			return;
		}

		StandardItemCrateInput.text = (int.Parse(StandardItemCrateInput.text) + value).ToString();
	}

	public void OnAddPremiumItemCrateTapped(int value) {
		if (ActiveInstance != this) {
			return;
		}

		if (!isReady) {
			return;
		}

		PremiumItemCrateInput.text = (int.Parse(PremiumItemCrateInput.text) + value).ToString();
	}

	public void OnAddStandardCharacterCrateTapped(int value) {
		if (ActiveInstance != this) {
			return;
		}

		if (!isReady) {
			return;
		}

		StandardCharacterCrateInput.text = (int.Parse(StandardCharacterCrateInput.text) + value).ToString();
	}

	public void OnAddPremiumCharacterCrateTapped(int value) {
		if (ActiveInstance != this) {
			return;
		}

		if (!isReady) {
			return;
		}

		PremiumCharacterCrateInput.text = (int.Parse(PremiumCharacterCrateInput.text) + value).ToString();
	}

	/// <summary>
	/// Needs the same guards as the add handlers, then a full pass of ConfirmInputs, before
	/// anything is sent.
	/// </summary>
	public void OnConfirmTapped() {
		if (ActiveInstance != this) {
			return;
		}

		if (!isReady) {
			return;
		}

		if (!ConfirmInputs()) {
			return;
		}

		// The success alert receives TargetAccountId as a formatting argument for its localized
		// text.
		ModalPushAlert.ShowAlert(Localization.GetString(LocalizationKeys.SuccessAdminChestSend, TargetAccountId), string.Empty);

		AdminChestData chestData = new AdminChestData();
		chestData.TargetAccountId = TargetAccountId;
		chestData.ChestData = new TreasureChest();
		// The fields are parsed again here; this only runs after ConfirmInputs has accepted every
		// one of them.
		chestData.ChestData.Gems = int.Parse(GemsInput.text);
		chestData.ChestData.Gold = int.Parse(GoldInput.text);
		chestData.ChestData.Orbs = int.Parse(OrbsInput.text);
		chestData.ChestData.Tokens = int.Parse(TokensInput.text);
		chestData.ChestData.ItemCrates = int.Parse(StandardItemCrateInput.text);
		chestData.ChestData.PremiumItemCrates = int.Parse(PremiumItemCrateInput.text);
		chestData.ChestData.CharacterCrates = int.Parse(StandardCharacterCrateInput.text);
		chestData.ChestData.PremiumCharacterCrates = int.Parse(PremiumCharacterCrateInput.text);
		// An unset selection gives 0 for the item and the boost.
		chestData.ChestData.Item = (targetItemNode == null) ? 0 : targetItemNode.GetId();
		chestData.ChestData.BattleBoost = (targetBoostNode == null) ? 0 : targetBoostNode.GetId();

		GameOperations.RequestSendAdminChest(chestData);

		// CloseSequence clears isReady first, so further taps during the slide are ignored.
		StartCoroutine(CloseSequence());
	}

	public void OnCancelTapped() {
		if (ActiveInstance != this) {
			return;
		}

		if (!isReady) {
			return;
		}

		StartCoroutine(CloseSequence());
	}

	/// <summary>
	/// Tapping the node that is already selected shows its tooltip, and tapping a different node
	/// turns off the old border. Either way the tapped node becomes the target and gets its border.
	/// </summary>
	public void OnBattleBoostNodeTapped(GameObject source) {
		if (targetBoostNode != null) {
			if (targetBoostNode == source) {
				Tooltip.ShowBattleBoostTooltip(source.GetId(), source.transform.position);
			} else {
				SetButtonSelected(targetBoostNode, false);
			}
		}

		targetBoostNode = source;
		SetButtonSelected(targetBoostNode, true);
	}

	/// <summary>
	/// Same selection rules as OnBattleBoostNodeTapped, for item nodes and the item tooltip.
	/// </summary>
	public void OnItemNodeTapped(GameObject source) {
		if (targetItemNode != null) {
			if (targetItemNode == source) {
				Tooltip.ShowItemTooltip(source.GetId(), source.transform.position);
			} else {
				SetButtonSelected(targetItemNode, false);
			}
		}

		targetItemNode = source;
		SetButtonSelected(targetItemNode, true);
	}

	/// <summary>
	/// This reads targetBoostNode, which stays from the last visit until another node is tapped.
	/// </summary>
	public void OnConfirmBattleBoostTapped() {
		SetButtonSelected(targetBoostNode, false);

		DisplayUtils.SetBattleBoostIcon((targetBoostNode == null) ? 0 : targetBoostNode.GetId(), SelectedBattleBoostIcon);

		ShowMain();
	}

	/// <summary>
	/// Turns the border off, shows the chosen item's icon (id 0 if none) in SelectedItemIcon and
	/// returns to the main panel. targetItemNode stays set for OnConfirmTapped.
	/// </summary>
	public void OnConfirmItemTapped() {
		SetButtonSelected(targetItemNode, false);

		DisplayUtils.SetItemIcon((targetItemNode == null) ? 0 : targetItemNode.GetId(), SelectedItemIcon);

		ShowMain();
	}
}
