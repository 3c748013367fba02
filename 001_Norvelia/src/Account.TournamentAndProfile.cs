/*
 * Holds part of the static Account facade: scripted event and tutorial dialogues, the elite
 * tournament draft, display name, email and password changes, local XP and level rewards, the
 * key-value profile, system announcements and mailbox, currency spending, and teardown of the
 * singleton. Static members read and write the shared AccountData through account and reach the
 * live instance through ins. Many operations change local state first and then send a
 * GameOperations request to the server. Server callbacks arrive as GameOperations events, and
 * private instance handlers turn them into Account's own static events. ResetAccountSingleton
 * saves the account to disk, detaches those handlers, runs a chain of Reset_ methods and clears
 * the singleton.
 */
#region Using

using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using TorlaNex.AppUtilities;
using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.MightAndMayhem.Client.Models;
using TorlaNex.Social.Models;
using UnityEngine;

#endregion

public partial class Account
{
    #region Singleton

    #region Dialogues Impl
    #region Halloween Event
    /// <summary>
    /// Shows one QuestBot dialogue of three localized lines and hands CachedCallback to the modal
    /// as its completion callback.
    /// </summary>
    private static void Dialogue_HalloweenEvent_2_FirstWaveStart()
    {
        ModalCharacterDialogue.Show(new CharacterDialogue[]
        {
            new CharacterDialogue(DialogueCharacters.QuestBot, new string[] { Localization.GetString(4556), Localization.GetString(4557), Localization.GetString(4558) }, Alignment.RIGHT)
        },
        CachedCallback);
    }
    /// <summary>
    /// Builds three candidate QuestBot dialogues and shows exactly one, chosen at random, so
    /// repeated battles can vary the line shown.
    /// </summary>
    private static void Dialogue_HalloweenEvent_3_BattleStartRandom()
    {
        // The list is rebuilt on every call, so the localized strings are read in the language
        // that is current at call time.
        List<CharacterDialogue> halloweenBattleStartDialogues = new List<CharacterDialogue>
        {
            new CharacterDialogue(DialogueCharacters.QuestBot, new string[] { Localization.GetString(4559), Localization.GetString(4560) },Alignment.RIGHT),
            new CharacterDialogue(DialogueCharacters.QuestBot, new string[] { Localization.GetString(4561), Localization.GetString(4562) },Alignment.RIGHT),
            new CharacterDialogue(DialogueCharacters.QuestBot, new string[] { Localization.GetString(4563), Localization.GetString(4564) },Alignment.RIGHT)
        };
        // MathUtils.GetRandomInt receives 0 and the list's Count, and its result is used directly
        // as the list index.
        ModalCharacterDialogue.Show(new CharacterDialogue[]
        {
            halloweenBattleStartDialogues[MathUtils.GetRandomInt(0, halloweenBattleStartDialogues.Count)]
        },
        CachedCallback);
    }
    /// <summary>
    /// Follows the same pattern as the battle-start dialogue: three candidates, one shown at
    /// random, then CachedCallback.
    /// </summary>
    private static void Dialogue_HalloweenEvent_4_PlayerDefeatRandom()
    {
        List<CharacterDialogue> halloweenPlayerDefeatDialogues = new List<CharacterDialogue>
        {
            new CharacterDialogue(DialogueCharacters.QuestBot, new string[] { Localization.GetString(4565), Localization.GetString(4566) }, Alignment.RIGHT),
            new CharacterDialogue(DialogueCharacters.QuestBot, new string[] { Localization.GetString(4567), Localization.GetString(4568), Localization.GetString(4569)  }, Alignment.RIGHT),
            new CharacterDialogue(DialogueCharacters.QuestBot, new string[] { Localization.GetString(4570), Localization.GetString(4571) }, Alignment.RIGHT)
        };

        ModalCharacterDialogue.Show(new CharacterDialogue[]
        {
            halloweenPlayerDefeatDialogues[MathUtils.GetRandomInt(0, halloweenPlayerDefeatDialogues.Count)]
        },
        CachedCallback);
    }
    /// <summary>
    /// Victory version of the random pick. Two of the three candidates have three lines rather than
    /// two.
    /// </summary>
    private static void Dialogue_HalloweenEvent_5_PlayerVictoryRandom()
    {
        List<CharacterDialogue> halloweenPlayerVictoryDialogues = new List<CharacterDialogue>
        {
            new CharacterDialogue(DialogueCharacters.QuestBot, new string[] { Localization.GetString(4572), Localization.GetString(4573) }, Alignment.RIGHT),
            new CharacterDialogue(DialogueCharacters.QuestBot, new string[] { Localization.GetString(4574), Localization.GetString(4575), Localization.GetString(4576)  }, Alignment.RIGHT),
            new CharacterDialogue(DialogueCharacters.QuestBot, new string[] { Localization.GetString(4577), Localization.GetString(4578), Localization.GetString(4579) }, Alignment.RIGHT)
        };

        ModalCharacterDialogue.Show(new CharacterDialogue[]
        {
            halloweenPlayerVictoryDialogues[MathUtils.GetRandomInt(0, halloweenPlayerVictoryDialogues.Count)]
        },
        CachedCallback);
    }
    #endregion

    #region Pirate Event
    /// <summary>
    /// Opening Pirate Event dialogue: a single QuestBot entry with four localized lines.
    /// </summary>
    private static void Dialogue_PirateEvent_1_WorldMap()
    {
        ModalCharacterDialogue.Show(new CharacterDialogue[]
        {
            new CharacterDialogue(DialogueCharacters.QuestBot, new string[] { Localization.GetString(5262), Localization.GetString(5263), Localization.GetString(5264), Localization.GetString(5265) }, Alignment.RIGHT)
        },
        CachedCallback);
    }
    /// <summary>
    /// Shows two entries in order, Black_Beard first and then QuestBot, and the modal displays them
    /// as one sequence before CachedCallback.
    /// </summary>
    private static void Dialogue_PirateEvent_2_FirstWaveStart()
    {
        ModalCharacterDialogue.Show(new CharacterDialogue[]
        {
            new CharacterDialogue(DialogueCharacters.Black_Beard, new string[] { Localization.GetString(5266), Localization.GetString(5267), Localization.GetString(5268), Localization.GetString(5269) }, Alignment.RIGHT),
            new CharacterDialogue(DialogueCharacters.QuestBot, new string[] { Localization.GetString(5270), Localization.GetString(5271), Localization.GetString(5272), Localization.GetString(5273), Localization.GetString(5274) }, Alignment.RIGHT)
        },
        CachedCallback);
    }
    /// <summary>
    /// Picks one of three Black_Beard lines at random to show when a battle starts.
    /// </summary>
    private static void Dialogue_PirateEvent_3_BattleStartRandom()
    {
        List<CharacterDialogue> piratesBattleStartDialogues = new List<CharacterDialogue>
        {
            new CharacterDialogue(DialogueCharacters.Black_Beard, new string[] { Localization.GetString(5275), Localization.GetString(5276) },Alignment.RIGHT),
            new CharacterDialogue(DialogueCharacters.Black_Beard, new string[] { Localization.GetString(5277), Localization.GetString(5278) },Alignment.RIGHT),
            new CharacterDialogue(DialogueCharacters.Black_Beard, new string[] { Localization.GetString(5279), Localization.GetString(5280), Localization.GetString(5281) },Alignment.RIGHT)
        };
        ModalCharacterDialogue.Show(new CharacterDialogue[]
        {
            piratesBattleStartDialogues[MathUtils.GetRandomInt(0, piratesBattleStartDialogues.Count)]
        },
        CachedCallback);
    }
    private static void Dialogue_PirateEvent_4_PlayerDefeatRandom()
    {
        // Six candidates, three for Black_Beard and three for QuestBot, so each character has the
        // same chance of being the speaker.
        List<CharacterDialogue> piratesPlayerDefeatDialogues = new List<CharacterDialogue>
        {
            new CharacterDialogue(DialogueCharacters.Black_Beard, new string[] { Localization.GetString(5282), Localization.GetString(5285), Localization.GetString(5286) },Alignment.RIGHT),
            new CharacterDialogue(DialogueCharacters.Black_Beard, new string[] { Localization.GetString(5287), Localization.GetString(5288) }, Alignment.RIGHT),
            new CharacterDialogue(DialogueCharacters.Black_Beard, new string[] { Localization.GetString(5289), Localization.GetString(5290) }, Alignment.RIGHT),
            new CharacterDialogue(DialogueCharacters.QuestBot, new string[] { Localization.GetString(5291), Localization.GetString(5292), Localization.GetString(5293) }, Alignment.RIGHT),
            new CharacterDialogue(DialogueCharacters.QuestBot, new string[] { Localization.GetString(5294), Localization.GetString(5295) }, Alignment.RIGHT),
            new CharacterDialogue(DialogueCharacters.QuestBot, new string[] { Localization.GetString(5296), Localization.GetString(5297) }, Alignment.RIGHT)
        };

        ModalCharacterDialogue.Show(new CharacterDialogue[]
        {
            piratesPlayerDefeatDialogues[MathUtils.GetRandomInt(0, piratesPlayerDefeatDialogues.Count)]
        },
        CachedCallback);
    }
    private static void Dialogue_PirateEvent_5_PlayerVictoryRandom()
    {
        // Victory candidates use the same split as the defeat list: three Black_Beard entries
        // followed by three QuestBot entries.
        List<CharacterDialogue> piratesPlayerVictoryDialogues = new List<CharacterDialogue>
        {
            new CharacterDialogue(DialogueCharacters.Black_Beard, new string[] { Localization.GetString(5298), Localization.GetString(5299), Localization.GetString(5300) },Alignment.RIGHT),
            new CharacterDialogue(DialogueCharacters.Black_Beard, new string[] { Localization.GetString(5301), Localization.GetString(5302) },Alignment.RIGHT),
            new CharacterDialogue(DialogueCharacters.Black_Beard, new string[] { Localization.GetString(5303), Localization.GetString(5304), Localization.GetString(5305) },Alignment.RIGHT),
            new CharacterDialogue(DialogueCharacters.QuestBot, new string[] { Localization.GetString(5306), Localization.GetString(5307), Localization.GetString(5308) }, Alignment.RIGHT),
            new CharacterDialogue(DialogueCharacters.QuestBot, new string[] { Localization.GetString(5309), Localization.GetString(5310) }, Alignment.RIGHT),
            new CharacterDialogue(DialogueCharacters.QuestBot, new string[] { Localization.GetString(5311), Localization.GetString(5312) ,Localization.GetString(5316) }, Alignment.RIGHT)
        };

        ModalCharacterDialogue.Show(new CharacterDialogue[]
        {
            piratesPlayerVictoryDialogues[MathUtils.GetRandomInt(0, piratesPlayerVictoryDialogues.Count)]
        },
        CachedCallback);
    }
    #endregion

    #region Watchtower Dialogues
    /// <summary>
    /// Shows the dialogue only when the current battle's player account is not a bot. For a bot,
    /// nothing is shown and CachedCallback is not passed on by this method.
    /// </summary>
    private static void Dialogue_WatchtowerTutorials_Mission1()
    {
        // Reads BattleSystem.CurrentBattle, so a battle must be active when this runs.
        if (!BattleDataExtensions.GetPlayerAccount(BattleSystem.CurrentBattle.BattleData).IsBot)
        {
            ModalCharacterDialogue.Show(new CharacterDialogue[]
            {
                new CharacterDialogue( DialogueCharacters.Bandit_Girl, new string[] { Localization.GetString(174), Localization.GetString(178) }, Alignment.LEFT)
            },
            CachedCallback, false);
        }
    }
    /// <summary>
    /// Same bot guard as Mission1, with a single Priestess line.
    /// </summary>
    private static void Dialogue_WatchtowerTutorials_Mission2()
    {
        if (!BattleDataExtensions.GetPlayerAccount(BattleSystem.CurrentBattle.BattleData).IsBot)
        {
            ModalCharacterDialogue.Show(new CharacterDialogue[]
            {
                new CharacterDialogue( DialogueCharacters.Priestess, new string[] { Localization.GetString(5430) }, Alignment.LEFT)
            },
            CachedCallback, false);
        }
    }
    /// <summary>
    /// Same bot guard as Mission1, with two Sorcerer lines.
    /// </summary>
    private static void Dialogue_WatchtowerTutorials_Mission4()
    {
        if (!BattleDataExtensions.GetPlayerAccount(BattleSystem.CurrentBattle.BattleData).IsBot)
        {
            ModalCharacterDialogue.Show(new CharacterDialogue[]
            {
                new CharacterDialogue( DialogueCharacters.Sorcerer, new string[] { Localization.GetString(189), Localization.GetString(175) }, Alignment.LEFT)
            },
            CachedCallback, false);
        }
    }
    /// <summary>
    /// Same bot guard as Mission1, with two Knight_Errant lines.
    /// </summary>
    private static void Dialogue_WatchtowerTutorials_Mission5()
    {
        if (!BattleDataExtensions.GetPlayerAccount(BattleSystem.CurrentBattle.BattleData).IsBot)
        {
            ModalCharacterDialogue.Show(new CharacterDialogue[]
            {
                new CharacterDialogue( DialogueCharacters.Knight_Errant, new string[] { Localization.GetString(176), Localization.GetString(179) }, Alignment.LEFT)
            },
            CachedCallback, false);
        }
    }
    #endregion
    /// <summary>
    /// Empty. The dialogues need no setup beyond their static methods.
    /// </summary>
    private void Init_Dialogues()
    {
    }
    /// <summary>
    /// Empty, but ResetAccountSingleton still calls it in its Reset_ chain.
    /// </summary>
    private void Reset_Dialogues()
    {
    }
    #endregion

    #region Elite Tournament

    /// <summary>
    /// Getter never returns null. It creates EliteTournamentData and the dictionary if they are
    /// missing, and it replaces any null per-character item list with an empty list, so callers can
    /// index and Add without checks.
    /// </summary>
    public static Dictionary<int, List<int>> EquippedDraftCharacters
    {
        get
        {
            if (account.EliteTournamentData == null)
            {
                account.EliteTournamentData = new EliteTournamentData();
            }
            if (account.EliteTournamentData.EquippedDraftCharacters == null)
            {
                account.EliteTournamentData.EquippedDraftCharacters = new Dictionary<int, List<int>>();
            }
            // Keys whose value is null are gathered first and patched in a second loop, so the
            // dictionary is not written while its Keys are being enumerated.
            List<int> removableKeys = new List<int>();
            // Example: for {5: null, 7: [12]}, key 5 is collected and then given an empty list,
            // while key 7 keeps its list.
            foreach (int key in account.EliteTournamentData.EquippedDraftCharacters.Keys)
            {
                if (account.EliteTournamentData.EquippedDraftCharacters[key] == null)
                {
                    removableKeys.Add(key);
                }
            }
            foreach (int key in removableKeys)
            {
                account.EliteTournamentData.EquippedDraftCharacters[key] = new List<int>();
            }
            return account.EliteTournamentData.EquippedDraftCharacters;
        }
        // Setter stores the given dictionary as-is, null included. The next get replaces a null
        // dictionary with an empty one.
        set
        {
            if (account.EliteTournamentData == null)
            {
                account.EliteTournamentData = new EliteTournamentData();
            }
            account.EliteTournamentData.EquippedDraftCharacters = value;
        }
    }
    /// <summary>
    /// Characters currently offered for draft selection. The getter creates the container and the
    /// list on demand, and SubmitDraftCharacterSelection empties it.
    /// </summary>
    public static List<int> CharacterDraftOptions
    {
        get
        {
            if (account.EliteTournamentData == null)
            {
                account.EliteTournamentData = new EliteTournamentData();
            }
            if (account.EliteTournamentData.CharacterOptions == null)
            {
                account.EliteTournamentData.CharacterOptions = new List<int>();
            }
            return account.EliteTournamentData.CharacterOptions;
        }
        set
        {
            if (account.EliteTournamentData == null)
            {
                account.EliteTournamentData = new EliteTournamentData();
            }
            account.EliteTournamentData.CharacterOptions = value;
        }
    }
    /// <summary>
    /// Pool of draftable item ids. SubmitDraftItemSelection removes an id from this pool when it
    /// equips that id.
    /// </summary>
    public static List<int> DraftedItems
    {
        get
        {
            if (account.EliteTournamentData == null)
            {
                account.EliteTournamentData = new EliteTournamentData();
            }
            if (account.EliteTournamentData.DraftedItems == null)
            {
                account.EliteTournamentData.DraftedItems = new List<int>();
            }
            return account.EliteTournamentData.DraftedItems;
        }
        set
        {
            if (account.EliteTournamentData == null)
            {
                account.EliteTournamentData = new EliteTournamentData();
            }
            account.EliteTournamentData.DraftedItems = value;
        }
    }
    /// <summary>
    /// Pool of drafted battle boost ids. It uses the same lazy creation as the other draft lists.
    /// </summary>
    public static List<int> DraftedBattleBoosts
    {
        get
        {
            if (account.EliteTournamentData == null)
            {
                account.EliteTournamentData = new EliteTournamentData();
            }
            if (account.EliteTournamentData.DraftedBattleBoosts == null)
            {
                account.EliteTournamentData.DraftedBattleBoosts = new List<int>();
            }
            return account.EliteTournamentData.DraftedBattleBoosts;
        }
        set
        {
            if (account.EliteTournamentData == null)
            {
                account.EliteTournamentData = new EliteTournamentData();
            }
            account.EliteTournamentData.DraftedBattleBoosts = value;
        }
    }
    /// <summary>
    /// Goes through the EquippedDraftCharacters getter, so even this check may create
    /// EliteTournamentData and fill null lists.
    /// </summary>
    public static bool HasDraftCharacter(int id)
    {
        return EquippedDraftCharacters.ContainsKey(id);
    }
    /// <summary>
    /// Getter returns false without creating any data when no tournament data exists. Only the
    /// setter allocates EliteTournamentData.
    /// </summary>
    public static bool DraftStarted
    {
        get
        {
            if (account.EliteTournamentData == null)
            {
                return false;
            }
            return account.EliteTournamentData.DraftStarted;
        }
        set
        {
            if (account.EliteTournamentData == null)
            {
                account.EliteTournamentData = new EliteTournamentData();
            }
            account.EliteTournamentData.DraftStarted = value;
        }
    }
    /// <summary>
    /// Works like DraftStarted. ContinueDrafting needs DraftStarted true and this false before it
    /// resumes.
    /// </summary>
    public static bool DraftCompleted
    {
        get
        {
            if (account.EliteTournamentData == null)
            {
                return false;
            }
            return account.EliteTournamentData.DraftCompleted;
        }
        set
        {
            if (account.EliteTournamentData == null)
            {
                account.EliteTournamentData = new EliteTournamentData();
            }
            account.EliteTournamentData.DraftCompleted = value;
        }
    }
    /// <summary>
    /// Returns EliteTournament.DefaultCharacterLevel every time, whatever the account's own levels
    /// are.
    /// </summary>
    public static int AdjustedDraftCharacterLevel
    {
        get
        {
            return EliteTournament.DefaultCharacterLevel;
        }
    }
    /// <summary>
    /// Count of victories in the current draft run. Reads 0 when no tournament data exists.
    /// </summary>
    public static int CurrentDraftVictories
    {
        get
        {
            if (account.EliteTournamentData == null)
            {
                return 0;
            }
            return account.EliteTournamentData.CurrentVictories;
        }
        set
        {
            if (account.EliteTournamentData == null)
            {
                account.EliteTournamentData = new EliteTournamentData();
            }
            account.EliteTournamentData.CurrentVictories = value;
        }
    }
    /// <summary>
    /// Resumes the draft only when it has started and is not yet completed. It then opens the
    /// character or item menu through BeginDraftSelections and returns true. Otherwise it returns
    /// false and opens nothing.
    /// </summary>
    public static bool ContinueDrafting()
    {
        if (DraftStarted && !DraftCompleted)
        {
            // Calls through ins, so the singleton must exist at this point.
            ins.BeginDraftSelections();
            return true;
        }
        return false;
    }
    /// <summary>
    /// The first entry per account is free and only sets HasReceivedFreeTournament. Later entries
    /// charge the adjusted entry fee in gems. The server request is sent only when the entry is
    /// paid for or free.
    /// </summary>
    public static bool EnterEliteTournament()
    {
        if (!account.HasReceivedFreeTournament)
        {
            account.HasReceivedFreeTournament = true;
        }
        else
        {
            // The entry fee goes through any sale adjustment for ELITE_TOURNAMENT_ENTRY_FEE before
            // it is compared with Gems.
            int cost = GameMetadata.GetCostAdjustmentForSaleType(SaleTypes.ELITE_TOURNAMENT_ENTRY_FEE, EliteTournament.EntryFee, 0);
            // With too few gems, the gem offer modal is shown for the full cost. Nothing is
            // deducted, and the method returns false without contacting the server.
            if (Gems < cost)
            {
                ModalGemOffer.Show(cost);
                return false;
            }
            // Gems are deducted locally before the request is sent.
            Gems -= cost;
        }
        GameOperations.RequestEnterEliteTournament();
        return true;
    }
    /// <summary>
    /// Records a drafted character with no items yet and clears the current options so the same set
    /// cannot be picked again. Dictionary.Add throws ArgumentException if the id is already
    /// equipped.
    /// </summary>
    public static void SubmitDraftCharacterSelection(int id)
    {
        CharacterDraftOptions.Clear();
        EquippedDraftCharacters.Add(id, new List<int>());
        GameOperations.RequestSubmitDraftCharacterSelection(id);
    }
    /// <summary>
    /// Equips a drafted item on a drafted character, up to three items each. An unknown character
    /// or a full character is logged as an error, and the method returns with no local change and
    /// no request.
    /// </summary>
    public static void SubmitDraftItemSelection(int characterId, int itemId)
    {
        if (!EquippedDraftCharacters.ContainsKey(characterId))
        {
            Debug.LogError("Invalid Draft Character Id");
            return;
        }
        // Example: a character holding ids [4, 9, 11] has Count 3, so a fourth item is refused.
        if (EquippedDraftCharacters[characterId].Count >= 3)
        {
            Debug.LogError("Character already has max number of items equipped.");
            return;
        }
        // List.Remove takes out only the first matching id and does nothing if the id is absent,
        // so the equip goes ahead either way.
        DraftedItems.Remove(itemId);
        EquippedDraftCharacters[characterId].Add(itemId);
        GameOperations.RequestSubmitDraftItemSelection(characterId, itemId);
    }
    /// <summary>
    /// The request is sent first, then the local flag is set, then the battle menu opens. After
    /// this, ContinueDrafting returns false.
    /// </summary>
    public static void SubmitDraftCompleted()
    {
        GameOperations.RequestSubmitDraftCompleted();
        DraftCompleted = true;
        DraftBattleMenu.Show();
    }
    /// <summary>
    /// Forwards straight to the server. The request takes its arguments in the opposite order,
    /// boost first and then characters.
    /// </summary>
    public static void QueueForDraftMatch(List<int> selectedCharacters, int seletedBattleBoost)
    {
        GameOperations.RequestQueueForEliteTournamentBattle(seletedBattleBoost, selectedCharacters);
    }
    /// <summary>
    /// Opens the character draft menu until DraftCharacterLimit characters are equipped, and opens
    /// the item draft menu after that. Example: with a limit of 3 and two characters equipped, the
    /// character menu opens again.
    /// </summary>
    private void BeginDraftSelections()
    {
        if (EquippedDraftCharacters.Count < EliteTournament.DraftCharacterLimit)
        {
            CharacterDraftMenu.Show();
            return;
        }
        ItemDraftMenu.Show();
    }
    /// <summary>
    /// Must be paired with Reset_EliteTournament. Each extra Init adds another subscription, which
    /// would open the menus once per subscription.
    /// </summary>
    private void Init_EliteTournament()
    {
        GameOperations.OnEliteTournamentEnteredEvent += BeginDraftSelections;
    }

    private void Reset_EliteTournament()
    {
        GameOperations.OnEliteTournamentEnteredEvent -= BeginDraftSelections;
    }

    #endregion

    #region Events

    /// <summary>
    /// Static events raised by this class's own methods and server-callback handlers. Each raise
    /// site checks for null, so an event with no subscribers is skipped.
    /// </summary>
    public static event Action DisplayNameChanged;

    public static event Action AccountEmailChanged;

    public static event Action AccountEmailVerified;

    public static event Action AccountConnectedToFacebook;

    public static event Action AccountDataChanged;

    public static event Action SystemAnnouncementUpdated;

    public static event Action SystemMailboxUpdated;

    public static event Action PlayerXPModified;

    public static event Action PlayerLevelModified;

    #endregion

    /// <summary>
    /// Does nothing when no instance exists. Otherwise it saves and tears down the singleton
    /// through ResetAccountSingleton.
    /// </summary>
    public static void Reset()
    {
        if (ins != null)
        {
            ins.ResetAccountSingleton();
        }
    }
    /// <summary>
    /// Reads through ins with no null check, so it needs a live singleton. Holds the last
    /// announcement stored by OnAnnouncementReceived.
    /// </summary>
    public static SystemAnnouncement CurrentSystemAnnouncement
    {
        get { return ins.currentSystemAnnouncement; }
    }
    /// <summary>
    /// Returns null when there is no instance, and also when the instance has not received a
    /// mailbox or message yet.
    /// </summary>
    public static List<SystemMessage> SystemMailbox
    {
        get
        {
            if (ins == null)
            {
                return null;
            }
            return ins.systemMailbox;
        }
    }
    /// <summary>
    /// Falls back to AuthManager.displayName when the account's own name is null or empty, so a
    /// newly created account still shows a name.
    /// </summary>
    public static string DisplayName
    {
        get
        {
            if (string.IsNullOrEmpty(account.DisplayName))
            {
                return AuthManager.displayName;
            }
            return account.DisplayName;
        }
        set { account.DisplayName = value; }
    }
    public static int DisplayNameLanguageId
    {
        get { return account.DisplayNameLanguageId; }
        set { account.DisplayNameLanguageId = value; }
    }

    /// <summary>
    /// Always reads AuthManager.displayName and never the account's DisplayName.
    /// </summary>
    public static string DisplayNameWithtag
    {
        get { return AuthManager.displayName; }
    }
    public static Guid AccountGuid
    {
        get
        {
            return AuthManager.accountGuid;
        }
    }
    public static int AccountID { get { return account.AccountID; } }
    /// <summary>
    /// Requires a non-null name, because Length is read at once. The name must have 4 to 14
    /// characters, ASCII letters only, and come back unchanged from the censor. On success it
    /// updates local state, raises DisplayNameChanged, then sends the server request.
    /// </summary>
    public static bool ChangeDisplayname(string newName)
    {
        // Example: "Bob" has length 3 and is rejected. "Bartholomew" has length 11 and passes this
        // check.
        if (newName.Length < 4 || newName.Length > 14)
        {
            Debug.LogWarning("Account.ChangeDisplayname : Invalid Display Name [" + newName + "] - Must contain between 4 and 14 characters (inclusively).");
            return false;
        }
        // The pattern allows only A–Z and a–z, so spaces, digits, accented letters and underscores
        // all fail.
        if (!Regex.IsMatch(newName, "^[a-zA-Z]+$"))
        {
            Debug.LogWarning("Account.ChangeDisplayname : Invalid Display Name [" + newName + "] - Names can only contain letters.");
            return false;
        }
        string censoredName = DisplayUtils.CensorDisplayName(newName);
        // Any difference at all between the censored name and the input rejects the name. The
        // censored form is only written to the log.
        if (censoredName != newName)
        {
            Debug.LogWarning("Account.ChangeDisplayname : Invalid Display Name [" + newName + "] - Contains blacklisted phrase. Censored name [" + censoredName + "]");
            return false;
        }
        DisplayName = newName;
        // Saves the language active when the name was chosen together with the name itself.
        DisplayNameLanguageId = Localization.CurrentLanguage;
        account.RequiresNameUpdate = false;
        if (DisplayNameChanged != null)
        {
            DisplayNameChanged();
        }
        GameOperations.RequestSetDisplayName(newName);
        return true;
    }
    /// <summary>
    /// Only an empty string is rejected; no format check is made here. AccountEmailChanged is
    /// raised before the request and raised again by OnChangeEmailSuccess.
    /// </summary>
    public static void ChangeEmail(string newEmail)
    {
        if (newEmail.Length == 0)
        {
            Debug.LogWarning("Account.ChangeEmail : Invalid Email Address [" + newEmail + "]");
            return;
        }
        if (AccountEmailChanged != null)
        {
            AccountEmailChanged();
        }
        GameOperations.RequestChangeEmail(newEmail);
    }
    /// <summary>
    /// Accepts 8 to 16 ASCII letters or digits. A rejected password returns false with no log and
    /// no request.
    /// </summary>
    public static bool ChangePassword(string newPassword)
    {
        if (newPassword.Length < 8)
        {
            return false;
        }
        if (newPassword.Length > 16)
        {
            return false;
        }
        if (!Regex.IsMatch(newPassword, "^[a-zA-Z0-9]+$"))
        {
            return false;
        }
        GameOperations.RequestChangePassword(newPassword);
        return true;
    }
    public static void ResetPassword(string email)
    {
        GameOperations.RequestResetPassword(email);
    }
    /// <summary>
    /// Adds XP locally and grants at most one level per call, because the loop returns true right
    /// after the first level-up. XP left over stays on the account. It returns false at the level
    /// cap, for a non-positive amount, or when no level was reached; in that last case the XP is
    /// still added and PlayerXPModified has still fired.
    /// </summary>
    public static bool BoostPlayer_Local(int amount)
    {
        // At or above the cap, no XP is added at all.
        if (account.PlayerLevel >= DataUtils.MaximumCharacterLevel)
        {
            return false;
        }
        if (amount <= 0)
        {
            return false; // No gain.
        }
        account.PlayerXP += amount;
        if (PlayerXPModified != null)
        {
            PlayerXPModified();
        }
        // The requirement is looked up for the current level. After a level-up it is refreshed for
        // the new level, but the loop ends before it is used again.
        int requirement = CharacterData.GetBoostRequirementForLevel(account.PlayerLevel);
        while (account.PlayerXP >= requirement)
        {
            // The requirement is subtracted instead of zeroing XP, so overflow carries forward.
            // Example: 130 XP against a requirement of 100 leaves 30 XP at the next level.
            account.PlayerXP -= requirement;
            account.PlayerLevel++;
            requirement = CharacterData.GetBoostRequirementForLevel(account.PlayerLevel);
            // Levels 2–19 use a fixed reward table. Level 20 and above use the level's last digit.
            if (account.PlayerLevel < 20)
            {
                switch (account.PlayerLevel)
                {
                    case 2:
                        Account.AddBattleBoost(20, 1);
                        break;
                    case 3:
                        account.Gems += 25;
                        break;
                    case 4:
                        Account.AddBattleBoost(18, 1);
                        break;
                    case 5:
                        account.StandardCharacterCrates += 1;
                        break;
                    case 6:
                        account.Orbs += 500;
                        break;
                    case 7:
                        account.Gems += 25;
                        break;
                    case 8:
                        account.PremiumItemCrates += 1;
                        break;
                    case 9:
                        account.Gold += 500;
                        break;
                    case 10:
                        account.PremiumCharacterCrates += 1;
                        break;
                    case 11:
                        account.Orbs += 500;
                        break;
                    case 12:
                        account.Gems += 25;
                        break;
                    case 13:
                        Account.AddBattleBoost(25, 1);
                        break;
                    case 14:
                        account.Gems += 25;
                        break;
                    case 15:
                        account.PremiumItemCrates += 1;
                        break;
                    case 16:
                        account.Gold += 1000;
                        break;
                    case 17:
                        Account.AddBattleBoost(11, 1);
                        break;
                    case 18:
                        account.Gems += 25;
                        break;
                    case 19:
                        Account.AddBattleBoost(19, 1);
                        break;
                }
            }
            else
            {
                // Reward by last digit. A digit of 0 gives a premium character crate, or an elite
                // crate at exactly 50 or 100. A digit of 5 gives a premium item crate. Odd digits
                // 1, 3, 7 and 9 give a standard character crate, and even digits 2, 4, 6 and 8
                // give 25 gems.
                int result = account.PlayerLevel % 10;
                // Example: level 40 gives a premium character crate, 35 a premium item crate, 23 a
                // standard crate, and 24 25 gems.
                if (result == 0)
                {
                    if (account.PlayerLevel == 50 || account.PlayerLevel == 100)
                    {
                        account.EliteCharacterCrates++;
                    }
                    else
                    {
                        account.PremiumCharacterCrates += 1;
                    }
                }
                else if (result % 5 == 0)
                {
                    account.PremiumItemCrates += 1;
                }
                else if (result % 2 == 1)
                {
                    account.StandardCharacterCrates += 1;
                }
                else
                {
                    account.Gems += 25;
                }
            }
            // Fires only when a level was gained, after the reward for that level has been
            // applied.
            if (PlayerLevelModified != null)
            {
                PlayerLevelModified();
            }
            return true;
        }
        return false;
    }
    /// <summary>
    /// Updates the local profile entry, inserting or overwriting, then sends it to the server. With
    /// no instance or no profile dictionary it returns without any local change or server call.
    /// </summary>
    public static void AddOrUpdateProfileItem(string key, string value)
    {
        if (ins == null)
        {
            return;
        }
        if (ins.accountProfile == null)
        {
            return;
        }
        if (ins.accountProfile.ContainsKey(key))
        {
            ins.accountProfile[key] = value;
        }
        else
        {
            ins.accountProfile.Add(key, value);
        }
        GameOperations.AddOrUpdateProfileItem(key, value);
    }
    /// <summary>
    /// The server delete is sent even when the key is missing locally. It is skipped only when
    /// there is no instance or no profile dictionary.
    /// </summary>
    public static void DeleteProfileItem(string key)
    {
        if (ins == null)
        {
            return;
        }
        if (ins.accountProfile == null)
        {
            return;
        }
        if (ins.accountProfile.ContainsKey(key))
        {
            ins.accountProfile.Remove(key);
        }
        GameOperations.DeleteProfileItem(key);
    }
    /// <summary>
    /// Returns string.Empty for a missing instance, a missing profile or a missing key, so callers
    /// cannot tell a missing key from an empty stored value.
    /// </summary>
    public static string GetProfileItem(string key)
    {
        if (ins == null)
        {
            return string.Empty;
        }
        if (ins.accountProfile == null)
        {
            return string.Empty;
        }
        if (ins.accountProfile.ContainsKey(key))
        {
            return ins.accountProfile[key];
        }
        return string.Empty;
    }
    public static bool HasProfileItem(string key)
    {
        if (ins == null)
        {
            return false;
        }
        if (ins.accountProfile == null)
        {
            return false;
        }
        return ins.accountProfile.ContainsKey(key);
    }
    /// <summary>
    /// Logs every profile pair, one per line. It reads ins.accountProfile directly, so it needs a
    /// live instance and a non-null profile.
    /// </summary>
    public static void ProfileDump()
    {
        string dump = "\nProfile:\n";
        foreach (KeyValuePair<string, string> pair in ins.accountProfile)
        {
            dump += "   [" + pair.Key + "] : " + pair.Value + "\n";
        }
        Debug.Log(dump);
    }
    /// <summary>
    /// Always opens the main menu, whatever menu was last shown.
    /// </summary>
    public static void LoadLastMenu()
    {
        MainMenu.Show();
    }
    /// <summary>
    /// Replaces the stored announcement with the new one and notifies subscribers. A null
    /// announcement is stored and raised the same way.
    /// </summary>
    private void OnAnnouncementReceived(SystemAnnouncement announcement)
    {
        currentSystemAnnouncement = announcement;
        if (SystemAnnouncementUpdated != null)
        {
            SystemAnnouncementUpdated();
        }
    }
    /// <summary>
    /// Creates the mailbox on first use and ignores a message already held. List.Contains uses the
    /// message's Equals to decide that. SystemMailboxUpdated fires only when a message is actually
    /// added.
    /// </summary>
    private void OnSystemMessageReceived(SystemMessage message)
    {
        if (systemMailbox == null)
        {
            systemMailbox = new List<SystemMessage>();
        }
        if (systemMailbox.Contains(message))
        {
            return;
        }
        systemMailbox.Add(message);
        if (SystemMailboxUpdated != null)
        {
            SystemMailboxUpdated();
        }
    }
    /// <summary>
    /// Replaces the whole mailbox with a copy of the given list, so later changes to the caller's
    /// list do not reach the mailbox.
    /// </summary>
    private void OnSystemMailboxReceived(List<SystemMessage> messages)
    {
        systemMailbox = messages.ToList();
        if (SystemMailboxUpdated != null)
        {
            SystemMailboxUpdated();
        }
    }
    /// <summary>
    /// No-op handler. ResetAccountSingleton still detaches it.
    /// </summary>
    private void OnSystemMessageOpened(string messageId)
    {
    }
    /// <summary>
    /// Checks the matching balance. Tickets is checked against Tokens. Any currency type not listed
    /// returns false.
    /// </summary>
    public bool CanPurchase(CurrencyTypes currencyType, int amount)
    {
        switch (currencyType)
        {
            case CurrencyTypes.Orbs:
                return Orbs >= amount;
            case CurrencyTypes.Gold:
                return Gold >= amount;
            case CurrencyTypes.Gems:
                return Gems >= amount;
            case CurrencyTypes.Dust:
                return Dust >= amount;
            case CurrencyTypes.Tickets:
                return Tokens >= amount;
        }
        return false;
    }
    /// <summary>
    /// Deducts only after CanPurchase succeeds. Each branch returns whether the new balance is
    /// still non-negative, and a failed check leaves every balance untouched.
    /// </summary>
    public bool Purchase(CurrencyTypes currencyType, int amount)
    {
        if (CanPurchase(currencyType, amount))
        {
            switch (currencyType)
            {
                case CurrencyTypes.Orbs:
                    return (Orbs -= amount) >= 0;
                case CurrencyTypes.Gold:
                    return (Gold -= amount) >= 0;
                case CurrencyTypes.Gems:
                    return (Gems -= amount) >= 0;
                case CurrencyTypes.Dust:
                    return (Dust -= amount) >= 0;
                case CurrencyTypes.Tickets:
                    return (Tokens -= amount) >= 0;
            }
        }
        return false;
    }

    #region Event Handlers

    #region GameOpEvents

    /// <summary>
    /// Turns the server's email-verified callback into the static AccountEmailVerified event.
    /// </summary>
    private void OnEmailVerified()
    {
        if (AccountEmailVerified != null)
        {
            AccountEmailVerified();
        }
    }

    /// <summary>
    /// Raises AccountEmailChanged a second time, now on server success. ChangeEmail has already
    /// raised it when the request was sent.
    /// </summary>
    private void OnChangeEmailSuccess()
    {
        if (AccountEmailChanged != null)
        {
            AccountEmailChanged();
        }
    }
    /// <summary>
    /// No-op handler, detached in ResetAccountSingleton like the other callbacks.
    /// </summary>
    private void OnForcedDisconnect()
    {
    }
    private void OnConnectToFacebookSuccess()
    {
        if (AccountConnectedToFacebook != null)
        {
            AccountConnectedToFacebook();
        }
    }
    /// <summary>
    /// No-op. The local name and DisplayNameChanged were already updated in ChangeDisplayname.
    /// </summary>
    private void OnSetDisplayNameCompleted(string newName)
    {
    }

    #endregion

    #endregion

    /// <summary>
    /// Profile entries live in account.ProfileData. This property is only a short instance-side
    /// name for that data, so reads and writes affect the shared AccountData.
    /// </summary>
    private Dictionary<string, string> accountProfile
    {
        get { return account.ProfileData; }
        set { account.ProfileData = value; }
    }
    /// <summary>
    /// Saves the account to AccountData.bin under persistentDataPath first. A serialization or
    /// write failure is logged and the teardown continues. It then detaches the GameOperations
    /// handlers, runs the Reset_ chain, clears delayed push messages, and finally clears
    /// _singleton.
    /// </summary>
    private void ResetAccountSingleton()
    {
        if (account != null)
        {
            try
            {
                var AccountDataBytes = OpSerializer<AccountData>.Serialize(account);
                File.WriteAllBytes((Application.persistentDataPath + "/AccountData.bin"), AccountDataBytes);
            }
            catch (Exception ex)
            {
                SystemLogger.LogException(ex);
            }
        }
        Debug.LogWarning("Resetting Account Data.");
        // Each handler detached here stops this instance from receiving further GameOperations
        // callbacks once _singleton is cleared.
        GameOperations.OnAnnouncementReceived -= OnAnnouncementReceived;
        GameOperations.OnSystemMessageReceived -= OnSystemMessageReceived;
        GameOperations.OnSystemMailboxReceived -= OnSystemMailboxReceived;
        GameOperations.OnSystemMessageOpened -= OnSystemMessageOpened;
        GameOperations.OnEmailVerified -= OnEmailVerified;
        GameOperations.OnChangeEmailSuccess -= OnChangeEmailSuccess;
        GameOperations.OnForcedDisconnect -= OnForcedDisconnect;
        GameOperations.OnConnectToFacebookSuccess -= OnConnectToFacebookSuccess;
        GameOperations.OnSetDisplayNameCompleted -= OnSetDisplayNameCompleted;

        // Each Reset_ call undoes one area's setup. Reset_EliteTournament, for example, removes
        // the draft-menu subscription added by Init_EliteTournament.
        Reset_Achievements();
        Reset_Alerts();
        Reset_Analytics();
        Reset_Barracks();
        Reset_Campaign();
        Reset_Crafting();
        Reset_CurrencyTransactions();
        Reset_Dialogues();
        Reset_PvP();
        Reset_Shop();
        Reset_Social();
        Reset_Tutorial();
        Reset_WorldEvents();
        Reset_DailyQuests();
        Reset_Alliances();
        Reset_EliteTournament();

        ModalPushAlert.delayedMessages.Clear();

        // Only the instance is cleared. The static account data is left in place, and afterwards
        // ins is null, so the profile and mailbox accessors fall back to their empty results.
        _singleton = null;
    }
    /// <summary>
    /// May be null before an instance is set up or after Reset. Several static members read it
    /// without checking.
    /// </summary>
    public static Account ins
    {
        get
        {
            return _singleton;
        }
    }
    /// <summary>
    /// Static storage for AccountData, shared by every static accessor above. The setter swaps the
    /// reference with no other side effect.
    /// </summary>
    public static AccountData account
    {
        get { return _acctData; }
        set
        {
            _acctData = value;
        }
    }
    #endregion
    /// <summary>
    /// Readable by anyone, but settable only from inside Account.
    /// </summary>
    public static long ServerTimeOffset { get; private set; }
}
