/*
 * Edits one character in the sandbox: shows name, level, health, power, character and skin icons,
 * and three equipment slots. Level changes and evolve or devolve steps write straight into the
 * cached BattleCharacterModel and then redraw through UpdateCharacter. Selection and removal
 * requests go to SandboxMenu.ActiveInstance, with the horde flag choosing which list or mode the
 * menu uses. Slot nodes carry their slot number as the object's id, which SelectItem reads back
 * from the clicked node.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.MightAndMayhem.Client.Models.BattleSystem;

public class SandboxCharacter : MonoBehaviour
{
	public LocalizedText Name;
	public LocalizedText Health;
	public LocalizedText Power;
	public InputField Level;

	public RawImage CharacterIcon;
	public RawImage SkinIcon;

	public GameObject ItemTemplate;

	private BattleCharacterModel cachedCharacter;

	/// <summary>
	/// Set by Set; routes RemoveCharacter and sets the menu's horde flag in SelectCharacter and
	/// SelectItem.
	/// </summary>
	private bool IsHordeCharacter;
	private bool IsActive;

	public void Set(BattleCharacterModel character, bool isHordeCharacter = false, bool isActive = true)
	{
		this.ItemTemplate.SetActive(false);
        
		this.cachedCharacter = character;

		this.IsHordeCharacter = isHordeCharacter;
		this.IsActive = isActive;

		// Destroys every direct child of the template's parent; Destroy is deferred, so those
		// objects are gone only after the frame ends.
		this.ItemTemplate.transform.parent.gameObject.DestroyImmediateChildren();

		for (int i = 0; i < 3; i++)
		{
			this.AddEquipmentNode(i);
		}

		this.UpdateCharacter();
	}

	public void UpdateCharacter()
	{
		this.Name.SetText(this.cachedCharacter.GetName());
		this.Level.text = this.cachedCharacter.Level.ToString ();

		DisplayUtils.SetCharacterIcon(this.cachedCharacter.CharacterID, this.cachedCharacter.Evolution, this.CharacterIcon);

		// Health and power come from CharacterData built from id, level and evolution, rounded
		// down for display.
		CharacterData cData = new CharacterData(this.cachedCharacter.CharacterID, this.cachedCharacter.Level, this.cachedCharacter.Evolution);
		this.Health.SetText(Mathf.FloorToInt(cData.GetHealth()).ToString());
		this.Power.SetText(Mathf.FloorToInt(cData.GetPower()).ToString());

		Character baseChar = this.cachedCharacter.GetBaseCharacter();

		// Uses the skin of the active skin package when listed, otherwise the first skin value;
		// with no skins the skin icon is left unchanged.
		if (baseChar.Skins != null && baseChar.Skins.Count > 0)
		{
			if (baseChar.Skins.ContainsKey(this.cachedCharacter.ActiveSkinPackage))
			{
				DisplayUtils.SetCharacterSkinIcon(baseChar.Skins[this.cachedCharacter.ActiveSkinPackage], this.SkinIcon);
			}
			else
			{
				DisplayUtils.SetCharacterSkinIcon(baseChar.Skins.Values.First<CharacterSkin>(), this.SkinIcon);
			}
		}

		// Inactive characters are drawn at half opacity.
		DisplayUtils.SetUIObjectOpacity(this.gameObject, this.IsActive ? 1 : 0.5f);
	}

	private void AddEquipmentNode(int slot)
	{
		GameObject obj = GameObject.Instantiate(this.ItemTemplate);
		obj.SetActive(true);

		Transform node = obj.transform;
		Transform template = this.ItemTemplate.transform;

		node.SetParent(template.parent);
		node.localPosition = template.localPosition;
		node.localScale = template.localScale;

		// Stores the slot index as the node's id so SelectItem can tell which slot was clicked.
		obj.SetId(slot);

		// The icon and level are filled only when the slot exists in the list, holds an item and
		// that item id is known in GameMetadata.Items; otherwise the slot stays a bare copy of the
		// template.
		if (this.cachedCharacter.EquippedITems != null && this.cachedCharacter.EquippedITems.Count > slot && this.cachedCharacter.EquippedITems[slot] != null && GameMetadata.Items.ContainsKey(this.cachedCharacter.EquippedITems[slot].ItemId))
		{
			DisplayUtils.SetItemIcon(this.cachedCharacter.EquippedITems[slot].ItemId, obj.GetComponent<RawImage>());
			obj.GetComponentInChildren<LocalizedText>().SetText(this.cachedCharacter.EquippedITems[slot].GetIconDisplayItemLevel());
		}
	}

	/// <summary>
	/// Steps up one evolution; if that key is missing it falls back to the last key. Example: with
	/// keys 1, 2 and 3, evolving from 3 tries 4 and ends on 3.
	/// </summary>
	public void Evolve()
	{
		this.cachedCharacter.Evolution += 1;

		Character baseChar = GameMetadata.Characters[this.cachedCharacter.CharacterID];

		if (!baseChar.Evolutions.ContainsKey(this.cachedCharacter.Evolution))
		{
			this.cachedCharacter.Evolution = baseChar.Evolutions.Keys.LastOrDefault();
		}

		this.UpdateCharacter();
	}

	/// <summary>
	/// Steps down one evolution; if that key is missing it falls back to the first key, so with
	/// keys 1 to 3 devolving from 1 stays on 1.
	/// </summary>
	public void Devolve()
	{
		this.cachedCharacter.Evolution -= 1;

		Character baseChar = GameMetadata.Characters[this.cachedCharacter.CharacterID];

		if (!baseChar.Evolutions.ContainsKey(this.cachedCharacter.Evolution))
		{
			this.cachedCharacter.Evolution = baseChar.Evolutions.Keys.FirstOrDefault();
		}

		this.UpdateCharacter();
	}

	public void SelectCharacter()
	{
		SandboxMenu.ActiveInstance.selectingHordeCharacter = this.IsHordeCharacter;
		SandboxMenu.ActiveInstance.ShowCharacterSelector(this.cachedCharacter);
	}

	public void RemoveCharacter()
	{
		if(IsHordeCharacter)
		{
            SandboxMenu.ActiveInstance.RemoveHordeCharacter(this.cachedCharacter);
		}
        else
		{
            SandboxMenu.ActiveInstance.RemoveCharacterFromTeam(this.cachedCharacter);
		}
	}

	public void SelectItem(GameObject source)
	{
		// The horde flag is only raised here, never cleared, so a non-horde call leaves whatever
		// value the menu already had.
		if (this.IsHordeCharacter)
		{
			SandboxMenu.ActiveInstance.selectingHordeCharacter = true;
		}

		SandboxMenu.ActiveInstance.ShowItemSelector(this.cachedCharacter, source.GetId());
	}

	/// <summary>
	/// Empty input is ignored; a parsed value of 0 or less is stored as 1.
	/// </summary>
	public void OnSubmitLevel()
	{
		if (this.Level.text == null || this.Level.text.Length.Equals (0)) 
		{
			return;
		}

		var parse = int.Parse (this.Level.text);
		
		if (parse <= 0) 
		{
			parse = 1;
		}

		this.cachedCharacter.Level = parse;

		this.UpdateCharacter ();
	}

	/// <summary>
	/// Redraws only when the updated model is this node's cached character.
	/// </summary>
	private void OnTeamCharacterUpdated(BattleCharacterModel character)
	{
		if (character != this.cachedCharacter)
		{
			return;
		}

		this.UpdateCharacter();
	}
}
