/*
 * Shows one battle participant in the chat menu: name, role icon and text, connection state, and a
 * grid of their characters cloned from a hidden template. Set fills in the labels, stores a
 * duplicate of the account data and rebuilds the grid. While the object lives it listens to battle
 * events: remote-player updates refresh the entry whose ID matches the cached account, and turn
 * end refreshes only the local player's own entry from the current battle data. Each grid node is
 * a ChatMenu_BattleAlly_TeamCharacter that follows its own character.
 */
using TorlaNex.MightAndMayhem.Client.Models.BattleSystem;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class ChatMenu_BattleAlly : MonoBehaviour
{
  public LocalizedText Name;
  public LocalizedText Info;
  public Image Role;
  public Image Background;
  public GameObject TeamGrid;
  public GameObject TeamTemplate;
  /// <summary>
  /// Duplicate of the shown account, taken in Set. Its ID filters incoming events and its team
  /// drives the grid.
  /// </summary>
  [NonSerialized]
  public BattleAccountModel cachedData;

  public ChatMenu_BattleAlly()
  {
  }

  /// <summary>
  /// With highlight set, the background alpha is 0.12; otherwise it is 0.
  /// </summary>
  public void Set(RemoteAccountStatusModel data, bool highlight = false)
  {
    if (data == null)
      return;
    // The template is hidden so that only its clones show.
    this.TeamTemplate.SetActive(false);
    this.Name.SetText(data.AccountData.Name, data.AccountData.NameLanguageId, Array.Empty<object>());
    // Fighter, Tank and Healer each show a fixed text and icon. Any other role shows a text filled
    // with the enemies-defeated count, plus the fighter icon.
    switch (data.AccountData.Team.Role)
    {
      case TeamRoles.Fighter:
        this.Info.SetText(2302, 0, Array.Empty<object>());
        this.Role.sprite = SpriteMap.GetSprite("Type_Fighter_Standard");
        break;
      case TeamRoles.Tank:
        this.Info.SetText(2303, 0, Array.Empty<object>());
        this.Role.sprite = SpriteMap.GetSprite("Type_Tank_Standard");
        break;
      case TeamRoles.Healer:
        this.Info.SetText(2304, 0, Array.Empty<object>());
        this.Role.sprite = SpriteMap.GetSprite("Type_Healer_Standard");
        break;
      default:
        this.Info.SetText(2305, 0, new object[1]
        {
          data.EnemiesDefeated
        });
        this.Role.sprite = SpriteMap.GetSprite("Type_Fighter_Standard");
        break;
    }
    // A disconnected player has the name and role icon dimmed to half alpha, and the role text
    // replaced.
    if (!data.IsConnected)
    {
      this.Name.alpha = 0.5f;
      DisplayUtils.SetAlpha(this.Role, 0.5f);
      this.Info.SetText(2306, 0, Array.Empty<object>());
    }
    else
    {
      this.Name.alpha = 1f;
      DisplayUtils.SetAlpha(this.Role, 1f);
    }
    DisplayUtils.SetAlpha(this.Background, highlight ? 0.12f : 0.0f);
    // Stored before RebuildTeam, which reads its team.
    this.cachedData = data.AccountData.Duplicate();
    this.RebuildTeam();
  }

  /// <summary>
  /// Destroys the old nodes and creates new ones in an interleaved order: even indexes from the
  /// highest down, then odd indexes from the lowest up. For characters 0 to 4 the list grows as 0;
  /// 1,0; 1,0,2; 3,1,0,2; 3,1,0,2,4, and after Reverse the nodes are created as 4,2,0,1,3.
  /// </summary>
  private void RebuildTeam()
  {
    foreach (Transform immediateChild in this.TeamGrid.GetImmediateChildren(false))
      UnityEngine.Object.Destroy(immediateChild.gameObject);
    List<BattleCharacterModel> characterModelList = new List<BattleCharacterModel>();
    for (int index = 0; index < this.cachedData.Team.Characters.Count; ++index)
    {
      if (index % 2 == 0)
        characterModelList.Add(this.cachedData.Team.Characters[index]);
      else
        characterModelList.Insert(0, this.cachedData.Team.Characters[index]);
    }
    characterModelList.Reverse();
    foreach (BattleCharacterModel data in characterModelList)
      this.CreateTeamNode(data);
  }

  /// <summary>
  /// Clones the template under the template's parent at its local position and scale. It passes the
  /// character and the owner account ID to the clone's ChatMenu_BattleAlly_TeamCharacter, if the
  /// clone has one.
  /// </summary>
  private Transform CreateTeamNode(BattleCharacterModel data)
  {
    GameObject gameObject = UnityEngine.Object.Instantiate<GameObject>(this.TeamTemplate);
    gameObject.SetActive(true);
    Transform transform = gameObject.transform;
    Transform teamTemplate = this.TeamTemplate.transform;
    transform.SetParent(teamTemplate.parent);
    transform.localPosition = teamTemplate.localPosition;
    transform.localScale = teamTemplate.localScale;
    ChatMenu_BattleAlly_TeamCharacter teamCharacter = gameObject.GetComponent<ChatMenu_BattleAlly_TeamCharacter>();
    if (teamCharacter != null)
      teamCharacter.Set(data, this.cachedData.ID);
    return transform;
  }

  /// <summary>
  /// Handlers are added here and removed in OnDestroy. Removal works because a new delegate for the
  /// same method and instance compares equal.
  /// </summary>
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

  private void OnRemoteAccountDataUpdated(RemoteAccountStatusModel data)
  {
    // Updates for other accounts are ignored.
    if (this.cachedData == null || data.AccountData.ID != this.cachedData.ID)
      return;
    if (this.cachedData.Team.Characters.Where<BattleCharacterModel>(c => c != null).Select<BattleCharacterModel, int>(c => c.CharacterID).ToList<int>() != data.AccountData.Team.Characters.Where<BattleCharacterModel>(c => c != null).Select<BattleCharacterModel, int>(c => c.CharacterID).ToList<int>())
    {
      // The cached copy is replaced before RebuildTeam reads it.
      this.cachedData = data.AccountData.Duplicate();
      this.RebuildTeam();
    }
    // Only an Attacker-role team has its text refreshed with the new enemies-defeated count.
    if (data.AccountData.Team.Role != TeamRoles.Attacker)
      return;
    this.Info.SetText(2305, 0, new object[1]
    {
      data.EnemiesDefeated
    });
  }

  private void OnTurnEndOut()
  {
    // Only the entry for the local player reacts, and it reads from the current battle's data
    // because this event carries no payload.
    if (this.cachedData == null || this.cachedData.ID != Account.AccountID)
      return;
    BattleAccountModel accountModel = BattleSystem.CurrentBattle.BattleData.GetAccountModel(Account.AccountID);
    if (this.cachedData.Team.Characters.Where<BattleCharacterModel>(c => c != null).Select<BattleCharacterModel, int>(c => c.CharacterID).ToList<int>() != accountModel.Team.Characters.Where<BattleCharacterModel>(c => c != null).Select<BattleCharacterModel, int>(c => c.CharacterID).ToList<int>())
    {
      this.cachedData = accountModel.Duplicate();
      this.RebuildTeam();
    }
    if (accountModel.Team.Role != TeamRoles.Attacker)
      return;
    // The count shown is the number of the opponent's characters flagged DefeatedThisBattle.
    this.Info.SetText(2305, 0, new object[1]
    {
      BattleDataExtensions.GetOpponentAccount(BattleSystem.CurrentBattle.BattleData).Team.Characters.Count<BattleCharacterModel>(i => i.DefeatedThisBattle)
    });
  }
}
