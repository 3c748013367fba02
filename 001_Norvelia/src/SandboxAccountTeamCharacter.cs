/*
 * Shows one team character's icon, chosen by character id and evolution, and its level on a small
 * roster node.
 */
using UnityEngine;
using TorlaNex.MightAndMayhem.Client.Models.BattleSystem;
using UnityEngine.UI;

public class SandboxAccountTeamCharacter : MonoBehaviour
{
	public RawImage Icon;
	public LocalizedText Level;

	public void Set(BattleCharacterModel character)
	{
		DisplayUtils.SetCharacterIcon(character.CharacterID, character.Evolution, this.Icon);
		this.Level.SetText(character.Level.ToString());
	}
}
