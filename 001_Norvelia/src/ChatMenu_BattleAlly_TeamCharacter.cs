/*
 * Shows one character's icon, death marker and health bar, keeping a duplicate of the character
 * and its owner's account ID so it can follow battle events. Remote-player updates, and turn end
 * for the local player's own characters, are matched by BattleCharacterGuid, replace the copy and
 * redraw the status.
 */
using TorlaNex.MightAndMayhem.Client.Models.BattleSystem;
using System;
using UnityEngine;
using UnityEngine.UI;

public class ChatMenu_BattleAlly_TeamCharacter : MonoBehaviour
{
  public RawImage Icon;
  public Image Skull;
  public Slider Health;
  /// <summary>
  /// Account ID of the team owner, used to decide which events apply to this node.
  /// </summary>
  private int cachedOwner;
  [NonSerialized]
  private BattleCharacterModel cachedData;

  public ChatMenu_BattleAlly_TeamCharacter()
  {
  }

  /// <summary>
  /// Null input is ignored. The icon is drawn from the passed data, and then the copy is stored and
  /// its status drawn.
  /// </summary>
  public void Set(BattleCharacterModel data, int owner)
  {
    if (data == null)
      return;
    DisplayUtils.SetCharacterIcon(data.CharacterID, data.Evolution, this.Icon, data.IsDead, false);
    this.cachedData = data.Duplicate(false);
    this.cachedOwner = owner;
    this.UpdateStatus();
  }

  private void UpdateStatus()
  {
    // Health below a quarter shows red, for example 0.2, while 0.25 and above shows green.
    this.Skull.enabled = this.cachedData.IsDead;
    this.Health.value = this.cachedData.CurrentHealthRatio;
    this.Health.targetGraphic.color = (double) this.cachedData.CurrentHealthRatio < 0.25 ? Color.red : Color.green;
  }

  private void Start()
  {
    BattleEvents.OnRemotePlayerDataUpdated += new Action<RemoteAccountStatusModel>(this.OnRemoteAccountDataUpdated);
    BattleEvents.OnTurnEndOut += new Action(this.OnTurnEndOut);
  }

  private void OnDestroy()
  {
    BattleEvents.OnRemotePlayerDataUpdated -= new Action<RemoteAccountStatusModel>(this.OnRemoteAccountDataUpdated);
    BattleEvents.OnTurnEndOut -= new Action(this.OnTurnEndOut);
  }

  /// <summary>
  /// Matches the owner first and then the character by BattleCharacterGuid; a matched character
  /// replaces the cached copy and is redrawn.
  /// </summary>
  private void OnRemoteAccountDataUpdated(RemoteAccountStatusModel data)
  {
    if (this.cachedData == null || data.AccountData.ID != this.cachedOwner)
      return;
    foreach (BattleCharacterModel character in data.AccountData.Team.Characters)
    {
      if (character.BattleCharacterGuid == this.cachedData.BattleCharacterGuid)
      {
        this.cachedData = character.Duplicate(false);
        this.UpdateStatus();
      }
    }
  }

  private void OnTurnEndOut()
  {
    // Only nodes of the local player's characters react.
    if (this.cachedData == null || this.cachedOwner != Account.AccountID)
      return;
    foreach (BattleCharacterModel character in BattleSystem.CurrentBattle.BattleData.GetAccountModel(Account.AccountID).Team.Characters)
    {
      if (character.BattleCharacterGuid == this.cachedData.BattleCharacterGuid)
      {
        this.cachedData = character.Duplicate(false);
        this.UpdateStatus();
      }
    }
  }
}
