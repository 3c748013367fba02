/*
 * Fills a sandbox roster row from a BattleAccountModel: name, AI type, team size, horde count, bot
 * marker, flag and boost icons, and one copied node per team character. Remove and edit actions
 * pass the cached account on to the active SandboxMenu. Character nodes are cloned from a hidden
 * template into the template's parent and shrink their contents as the team grows.
 */
using UnityEngine;
using TorlaNex.MightAndMayhem.Client.Models.BattleSystem;

public class SandboxAccount : MonoBehaviour
{
	public LocalizedText Name;
	public LocalizedText AIType;
	public LocalizedText MaxActive;
	public LocalizedText HordeCount;

	public UnityEngine.UI.Image IsBot;
	public UnityEngine.UI.RawImage FlagIcon;
	public UnityEngine.UI.RawImage BattleBoostIcon;

	public GameObject TeamCharacterTemplate;

	private BattleAccountModel cachedAccount;

    /// <summary>
    /// Caches the account before building nodes because CreateCharacterNode reads the team size
    /// from it.
    /// </summary>
    public void Set(BattleAccountModel account)
	{
		this.cachedAccount = account;

		// The template is kept hidden; only the copies made in CreateCharacterNode are activated.
		this.TeamCharacterTemplate.SetActive(false);

		this.Name.SetText(account.Name, account.NameLanguageId);
		this.AIType.SetText("AI Type: {0}", 0, account.AIType.ToString());
		this.MaxActive.SetText("Max Team Size: {0}", 0, account.Team.MaximumActiveCharacters);
		this.HordeCount.SetText("Horde Count: {0}", 0, account.Team.HordeCounter);

		this.IsBot.enabled = account.IsBot;

		DisplayUtils.SetBattleFlagIcon(account.BattleFlagID, this.FlagIcon);
		DisplayUtils.SetBattleBoostIcon(account.BattleBoostID, this.BattleBoostIcon);

		// Null characters are skipped, so they get no node but still count toward the team size
		// used for scaling.
		foreach (BattleCharacterModel character in this.cachedAccount.Team.Characters)
		{
			if (character == null)
			{
				continue;
			}

			this.CreateCharacterNode(character);
		}
	}

	public void RemovePlayer()
	{
		SandboxMenu.ActiveInstance.RemovePlayer(this.cachedAccount);
	}

	public void EditPlayer()
	{
		SandboxMenu.ActiveInstance.ShowAccountSettings(this.cachedAccount);
	}

	/// <summary>
	/// The copy takes the template's parent, local position and scale, then gets its icon and level
	/// from SandboxAccountTeamCharacter.
	/// </summary>
	private Transform CreateCharacterNode(BattleCharacterModel c)
	{
		GameObject obj = GameObject.Instantiate(this.TeamCharacterTemplate);
		obj.SetActive(true);

		Transform node = obj.transform;
		Transform template = this.TeamCharacterTemplate.transform;

		node.SetParent(template.parent);
		node.localPosition = template.localPosition;
		node.localScale = template.localScale;

		node.GetComponent<SandboxAccountTeamCharacter>().Set(c);

		foreach (Transform child in node.GetComponentsInChildren<Transform>())
		{
			if (child == node)
			{
				continue;
			}

			// Scaling by team count: 3 or fewer leaves children unchanged, 4 or 5 multiplies x and
			// y by 0.55, and 6 or more by 0.35. The node's own transform is skipped, so only its
			// descendants shrink.
			if (this.cachedAccount.Team.Characters.Count <= 3)
			{
				continue;
			}

			if (this.cachedAccount.Team.Characters.Count <= 5)
			{
				child.localScale = new Vector3(child.localScale.x * 0.55f, child.localScale.y * 0.55f, child.localScale.z);

				continue;
			}

			child.localScale = new Vector3(child.localScale.x * 0.35f, child.localScale.y * 0.35f, child.localScale.z);
		}

		return node;
	}
}
