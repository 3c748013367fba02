using System;
using System.Collections.Generic;

using TorlaNex.Authentication.Client;
using TorlaNex.Network.Models;


using UnityEngine;

public partial class Account
{
    /// <summary>
    /// Shows two Priestess lines in a single right-aligned entry and then hands control to
    /// CachedCallback. All methods below follow the same pattern and pass the same trailing true
    /// flag.
    /// </summary>
    private static void Dialogue_QuestBot_9_Mission3() => ModalCharacterDialogue.Show(new CharacterDialogue[]
    {
        new CharacterDialogue(DialogueCharacters.Priestess, new string[]
        {
            Localization.GetString(LocalizationKeys.DIALOGUE_QUEST_BOT_9_MISSION_3_PT1_KEY),
            Localization.GetString(LocalizationKeys.DIALOGUE_QUEST_BOT_9_MISSION_3_PT2_KEY)
        }, Alignment.RIGHT),
    }, CachedCallback, true);
    
    // Repeats CachedCallback, which Account.cs declares for the whole partial class; stays out of the build.
#if CACHED_CALLBACK_REPEAT
    /// <summary>
    /// Shared by every dialogue in this file: each Show call reads the field at call time, so
    /// whatever was stored last is what runs when the window closes. Assign it before calling any
    /// of these methods. Starting a second dialogue while one is open replaces the value that later
    /// Show calls will pick up.
    /// </summary>
    private static Action CachedCallback;
#endif

    /// <summary>
    /// Wolf Event
    /// </summary>
    private static void Dialogue_WolfEvent_1_WorldMap() => ModalCharacterDialogue.Show(new CharacterDialogue[]
    {
        new CharacterDialogue(DialogueCharacters.QuestBot, new string[]
        {
            Localization.GetString(LocalizationKeys.DIALOGUE_QUEST_BOT_1_WOLF_BOSS_PT1_KEY),
            Localization.GetString(LocalizationKeys.DIALOGUE_QUEST_BOT_1_WOLF_BOSS_PT2_KEY),
            Localization.GetString(LocalizationKeys.DIALOGUE_QUEST_BOT_1_WOLF_BOSS_PT3_KEY)
        }, Alignment.RIGHT)
    }, CachedCallback, true);
    
    private static void Dialogue_WolfEvent_2_FirstWaveStart() => ModalCharacterDialogue.Show(new CharacterDialogue[]
    {
        new CharacterDialogue(DialogueCharacters.Lorcan, new string[]
        {
            Localization.GetString(LocalizationKeys.DIALOGUE_LORCAN_1_WOLF_BOSS_PT1_KEY),
            Localization.GetString(LocalizationKeys.DIALOGUE_LORCAN_1_WOLF_BOSS_PT2_KEY),
            Localization.GetString(LocalizationKeys.DIALOGUE_LORCAN_1_WOLF_BOSS_PT3_KEY),
        }, Alignment.RIGHT),
        new CharacterDialogue(DialogueCharacters.QuestBot, new string[]
        {
            Localization.GetString(LocalizationKeys.DIALOGUE_QUEST_BOT_2_WOLF_BOSS_PT1_KEY),
            Localization.GetString(LocalizationKeys.DIALOGUE_QUEST_BOT_2_WOLF_BOSS_PT2_KEY)
        }, Alignment.RIGHT)
    }, CachedCallback, true);

    /// <summary>
    /// Builds four Lorcan taunts and shows exactly one of them. The second argument to GetRandomInt
    /// is kept equal to the number of entries (4 here). Adding or removing an entry means changing
    /// that bound too, or some entries never come up or the index can fall outside the list.
    /// </summary>
    private static void Dialogue_WolfEvent_3_BattleStartRandom() => ModalCharacterDialogue.Show(new CharacterDialogue[]
    {
        new List<CharacterDialogue>
        {
            // All four candidates are built, and their text is looked up, on every call, even
            // though only one is shown.
            new CharacterDialogue(DialogueCharacters.Lorcan, new string[]
            {
                Localization.GetString(LocalizationKeys.DIALOGUE_LORCAN_2_WOLF_BOSS_PT1_KEY),
                Localization.GetString(LocalizationKeys.DIALOGUE_LORCAN_2_WOLF_BOSS_PT2_KEY)
            }, Alignment.RIGHT),
            new CharacterDialogue(DialogueCharacters.Lorcan, new string[]
            {
                Localization.GetString(LocalizationKeys.DIALOGUE_LORCAN_3_WOLF_BOSS_PT1_KEY),
                Localization.GetString(LocalizationKeys.DIALOGUE_LORCAN_3_WOLF_BOSS_PT2_KEY)
            }, Alignment.RIGHT),
            new CharacterDialogue(DialogueCharacters.Lorcan, new string[]
            {
                Localization.GetString(LocalizationKeys.DIALOGUE_LORCAN_4_WOLF_BOSS_PT1_KEY),
                Localization.GetString(LocalizationKeys.DIALOGUE_LORCAN_4_WOLF_BOSS_PT2_KEY)
            }, Alignment.RIGHT),
            new CharacterDialogue(DialogueCharacters.Lorcan, new string[]
            {
                Localization.GetString(LocalizationKeys.DIALOGUE_LORCAN_5_WOLF_BOSS_PT1_KEY),
                Localization.GetString(LocalizationKeys.DIALOGUE_LORCAN_5_WOLF_BOSS_PT2_KEY)
            }, Alignment.RIGHT)
        }[MathUtils.GetRandomInt(0, 4)]
    }, CachedCallback, true);
    
    /// <summary>
    /// Seven candidates: four Lorcan lines, then three QuestBot lines. The bound of 7 matches that
    /// count, so the speaker depends on the roll. For example, a roll of 5 picks the second
    /// QuestBot entry.
    /// </summary>
    private static void Dialogue_WolfEvent_4_PlayerDefeatRandom() => ModalCharacterDialogue.Show(new CharacterDialogue[]
    {
        new List<CharacterDialogue>
        {
            // Entry order matters only for the index, since every entry has the same weight.
            // Reordering changes nothing as long as the count and the bound still agree.
            new CharacterDialogue(DialogueCharacters.Lorcan, new string[]
            {
                Localization.GetString(LocalizationKeys.DIALOGUE_LORCAN_6_WOLF_BOSS_PT1_KEY),
                Localization.GetString(LocalizationKeys.DIALOGUE_LORCAN_6_WOLF_BOSS_PT2_KEY)
            }, Alignment.RIGHT),
            new CharacterDialogue(DialogueCharacters.Lorcan, new string[]
            {
                Localization.GetString(LocalizationKeys.DIALOGUE_LORCAN_7_WOLF_BOSS_PT1_KEY),
                Localization.GetString(LocalizationKeys.DIALOGUE_LORCAN_7_WOLF_BOSS_PT2_KEY)
            }, Alignment.RIGHT),
            new CharacterDialogue(DialogueCharacters.Lorcan, new string[]
            {
                Localization.GetString(LocalizationKeys.DIALOGUE_LORCAN_8_WOLF_BOSS_PT1_KEY),
                Localization.GetString(LocalizationKeys.DIALOGUE_LORCAN_8_WOLF_BOSS_PT2_KEY)
            }, Alignment.RIGHT),
            new CharacterDialogue(DialogueCharacters.Lorcan, new string[]
            {
                Localization.GetString(LocalizationKeys.DIALOGUE_LORCAN_9_WOLF_BOSS_PT1_KEY),
                Localization.GetString(LocalizationKeys.DIALOGUE_LORCAN_9_WOLF_BOSS_PT2_KEY)
            }, Alignment.RIGHT),
            new CharacterDialogue(DialogueCharacters.QuestBot, new string[]
            {
                Localization.GetString(LocalizationKeys.DIALOGUE_QUEST_BOT_3_WOLF_BOSS_PT1_KEY),
                Localization.GetString(LocalizationKeys.DIALOGUE_QUEST_BOT_3_WOLF_BOSS_PT2_KEY)
            }, Alignment.RIGHT),
            new CharacterDialogue(DialogueCharacters.QuestBot, new string[]
            {
                Localization.GetString(LocalizationKeys.DIALOGUE_QUEST_BOT_4_WOLF_BOSS_PT1_KEY),
                Localization.GetString(LocalizationKeys.DIALOGUE_QUEST_BOT_4_WOLF_BOSS_PT2_KEY)
            }, Alignment.RIGHT),
            new CharacterDialogue(DialogueCharacters.QuestBot, new string[]
            {
                Localization.GetString(LocalizationKeys.DIALOGUE_QUEST_BOT_5_WOLF_BOSS_PT1_KEY),
                Localization.GetString(LocalizationKeys.DIALOGUE_QUEST_BOT_5_WOLF_BOSS_PT2_KEY)
            }, Alignment.RIGHT)
        }[MathUtils.GetRandomInt(0, 7)]
    }, CachedCallback, true);

    /// <summary>
    /// Victory pool of four Lorcan and three QuestBot entries, seven in total, with a bound of 7 to
    /// match.
    /// </summary>
    private static void Dialogue_WolfEvent_5_PlayerVictoryRandom() => ModalCharacterDialogue.Show(new CharacterDialogue[]
    {
        new List<CharacterDialogue>
        {
            // Every entry carries exactly two lines here, so the chosen taunt is always a two-page
            // exchange.
            new CharacterDialogue(DialogueCharacters.Lorcan, new string[]
            {
                Localization.GetString(LocalizationKeys.DIALOGUE_LORCAN_10_WOLF_BOSS_PT1_KEY),
                Localization.GetString(LocalizationKeys.DIALOGUE_LORCAN_10_WOLF_BOSS_PT2_KEY)
            }, Alignment.RIGHT),
            new CharacterDialogue(DialogueCharacters.Lorcan, new string[]
            {
                Localization.GetString(LocalizationKeys.DIALOGUE_LORCAN_11_WOLF_BOSS_PT1_KEY),
                Localization.GetString(LocalizationKeys.DIALOGUE_LORCAN_11_WOLF_BOSS_PT2_KEY)
            }, Alignment.RIGHT),
            new CharacterDialogue(DialogueCharacters.Lorcan, new string[]
            {
                Localization.GetString(LocalizationKeys.DIALOGUE_LORCAN_12_WOLF_BOSS_PT1_KEY),
                Localization.GetString(LocalizationKeys.DIALOGUE_LORCAN_12_WOLF_BOSS_PT2_KEY)
            }, Alignment.RIGHT),
            new CharacterDialogue(DialogueCharacters.Lorcan, new string[]
            {
                Localization.GetString(LocalizationKeys.DIALOGUE_LORCAN_13_WOLF_BOSS_PT1_KEY),
                Localization.GetString(LocalizationKeys.DIALOGUE_LORCAN_13_WOLF_BOSS_PT2_KEY)
            }, Alignment.RIGHT),
            new CharacterDialogue(DialogueCharacters.QuestBot, new string[]
            {
                Localization.GetString(LocalizationKeys.DIALOGUE_QUEST_BOT_6_WOLF_BOSS_PT1_KEY),
                Localization.GetString(LocalizationKeys.DIALOGUE_QUEST_BOT_6_WOLF_BOSS_PT2_KEY)
            }, Alignment.RIGHT),
            new CharacterDialogue(DialogueCharacters.QuestBot, new string[]
            {
                Localization.GetString(LocalizationKeys.DIALOGUE_QUEST_BOT_7_WOLF_BOSS_PT1_KEY),
                Localization.GetString(LocalizationKeys.DIALOGUE_QUEST_BOT_7_WOLF_BOSS_PT2_KEY)
            }, Alignment.RIGHT),
            new CharacterDialogue(DialogueCharacters.QuestBot, new string[]
            {
                Localization.GetString(LocalizationKeys.DIALOGUE_QUEST_BOT_8_WOLF_BOSS_PT1_KEY),
                Localization.GetString(LocalizationKeys.DIALOGUE_QUEST_BOT_8_WOLF_BOSS_PT2_KEY)
            }, Alignment.RIGHT)
        }[MathUtils.GetRandomInt(0, 7)]
    }, CachedCallback, true);

    /// <summary>
    /// Orc Event
    /// </summary>
    private static void Dialogue_OrcEvent_1_WorldMap() => ModalCharacterDialogue.Show(new CharacterDialogue[]
    {
        new CharacterDialogue(DialogueCharacters.QuestBot, new string[]
        {
            Localization.GetString(LocalizationKeys.DIALOGUE_QUEST_BOT_1_ORC_BOSS_PT1_KEY),
            Localization.GetString(LocalizationKeys.DIALOGUE_QUEST_BOT_1_ORC_BOSS_PT2_KEY),
            Localization.GetString(LocalizationKeys.DIALOGUE_QUEST_BOT_1_ORC_BOSS_PT3_KEY)
        }, Alignment.RIGHT)
    }, CachedCallback, true);
    
    /// <summary>
    /// Fixed two-speaker exchange with no random choice. Realmcrush speaks first and QuestBot
    /// answers, and swapping the array order swaps who opens.
    /// </summary>
    private static void Dialogue_OrcEvent_2_FirstWaveStart() => ModalCharacterDialogue.Show(new CharacterDialogue[]
    {
        new CharacterDialogue(DialogueCharacters.Realmcrush, new string[]
        {
            Localization.GetString(LocalizationKeys.DIALOGUE_REALMCRUSH_1_ORC_BOSS_PT1_KEY),
            Localization.GetString(LocalizationKeys.DIALOGUE_REALMCRUSH_1_ORC_BOSS_PT2_KEY),
            Localization.GetString(LocalizationKeys.DIALOGUE_REALMCRUSH_1_ORC_BOSS_PT3_KEY)
        }, Alignment.RIGHT),
        new CharacterDialogue(DialogueCharacters.QuestBot, new string[]
        {
            Localization.GetString(LocalizationKeys.DIALOGUE_QUEST_BOT_2_ORC_BOSS_PT1_KEY),
            Localization.GetString(LocalizationKeys.DIALOGUE_QUEST_BOT_2_ORC_BOSS_PT2_KEY),
            Localization.GetString(LocalizationKeys.DIALOGUE_QUEST_BOT_2_ORC_BOSS_PT3_KEY)
        }, Alignment.RIGHT)
    }, CachedCallback, true);

    /// <summary>
    /// Four Realmcrush taunts with a bound of 4. The count and the bound must change together.
    /// </summary>
    private static void Dialogue_OrcEvent_3_BattleStartRandom() => ModalCharacterDialogue.Show(new CharacterDialogue[]
    {
        new List<CharacterDialogue>
        {
            // Each taunt is a separate CharacterDialogue, so the selected element becomes the only
            // entry in the array passed to Show.
            new CharacterDialogue(DialogueCharacters.Realmcrush, new string[]
            {
                Localization.GetString(LocalizationKeys.DIALOGUE_REALMCRUSH_2_ORC_BOSS_PT1_KEY),
                Localization.GetString(LocalizationKeys.DIALOGUE_REALMCRUSH_2_ORC_BOSS_PT2_KEY)
            }, Alignment.RIGHT),
            new CharacterDialogue(DialogueCharacters.Realmcrush, new string[]
            {
                Localization.GetString(LocalizationKeys.DIALOGUE_REALMCRUSH_3_ORC_BOSS_PT1_KEY),
                Localization.GetString(LocalizationKeys.DIALOGUE_REALMCRUSH_3_ORC_BOSS_PT2_KEY)
            }, Alignment.RIGHT),
            new CharacterDialogue(DialogueCharacters.Realmcrush, new string[]
            {
                Localization.GetString(LocalizationKeys.DIALOGUE_REALMCRUSH_4_ORC_BOSS_PT1_KEY),
                Localization.GetString(LocalizationKeys.DIALOGUE_REALMCRUSH_4_ORC_BOSS_PT2_KEY)
            }, Alignment.RIGHT),
            new CharacterDialogue(DialogueCharacters.Realmcrush, new string[]
            {
                Localization.GetString(LocalizationKeys.DIALOGUE_REALMCRUSH_5_ORC_BOSS_PT1_KEY),
                Localization.GetString(LocalizationKeys.DIALOGUE_REALMCRUSH_5_ORC_BOSS_PT2_KEY)
            }, Alignment.RIGHT)
        }[MathUtils.GetRandomInt(0, 4)]
    }, CachedCallback, true);
    
    /// <summary>
    /// Eight candidates: four Realmcrush entries and four QuestBot entries, matching the bound of
    /// 8.
    /// </summary>
    private static void Dialogue_OrcEvent_4_PlayerDefeatRandom() => ModalCharacterDialogue.Show(new CharacterDialogue[]
    {
        new List<CharacterDialogue>
        {
            // Only the selected entry is shown. The others are built and discarded on each call.
            new CharacterDialogue(DialogueCharacters.Realmcrush, new string[]
            {
                Localization.GetString(LocalizationKeys.DIALOGUE_REALMCRUSH_6_ORC_BOSS_PT1_KEY),
                Localization.GetString(LocalizationKeys.DIALOGUE_REALMCRUSH_6_ORC_BOSS_PT2_KEY)
            }, Alignment.RIGHT),
            new CharacterDialogue(DialogueCharacters.Realmcrush, new string[]
            {
                Localization.GetString(LocalizationKeys.DIALOGUE_REALMCRUSH_7_ORC_BOSS_PT1_KEY),
                Localization.GetString(LocalizationKeys.DIALOGUE_REALMCRUSH_7_ORC_BOSS_PT2_KEY)
            }, Alignment.RIGHT),
            new CharacterDialogue(DialogueCharacters.Realmcrush, new string[]
            {
                Localization.GetString(LocalizationKeys.DIALOGUE_REALMCRUSH_8_ORC_BOSS_PT1_KEY),
                Localization.GetString(LocalizationKeys.DIALOGUE_REALMCRUSH_8_ORC_BOSS_PT2_KEY)
            }, Alignment.RIGHT),
            new CharacterDialogue(DialogueCharacters.Realmcrush, new string[]
            {
                Localization.GetString(LocalizationKeys.DIALOGUE_REALMCRUSH_9_ORC_BOSS_PT1_KEY),
                Localization.GetString(LocalizationKeys.DIALOGUE_REALMCRUSH_9_ORC_BOSS_PT2_KEY)
            }, Alignment.RIGHT),
            new CharacterDialogue(DialogueCharacters.QuestBot, new string[]
            {
                Localization.GetString(LocalizationKeys.DIALOGUE_QUEST_BOT_3_ORC_BOSS_PT1_KEY),
                Localization.GetString(LocalizationKeys.DIALOGUE_QUEST_BOT_3_ORC_BOSS_PT2_KEY)
            }, Alignment.RIGHT),
            new CharacterDialogue(DialogueCharacters.QuestBot, new string[]
            {
                Localization.GetString(LocalizationKeys.DIALOGUE_QUEST_BOT_4_ORC_BOSS_PT1_KEY),
                Localization.GetString(LocalizationKeys.DIALOGUE_QUEST_BOT_4_ORC_BOSS_PT2_KEY)
            }, Alignment.RIGHT),
            new CharacterDialogue(DialogueCharacters.QuestBot, new string[]
            {
                Localization.GetString(LocalizationKeys.DIALOGUE_QUEST_BOT_5_ORC_BOSS_PT1_KEY),
                Localization.GetString(LocalizationKeys.DIALOGUE_QUEST_BOT_5_ORC_BOSS_PT2_KEY)
            }, Alignment.RIGHT),
            new CharacterDialogue(DialogueCharacters.QuestBot, new string[]
            {
                Localization.GetString(LocalizationKeys.DIALOGUE_QUEST_BOT_6_ORC_BOSS_PT1_KEY),
                Localization.GetString(LocalizationKeys.DIALOGUE_QUEST_BOT_6_ORC_BOSS_PT2_KEY)
            }, Alignment.RIGHT)
        }[MathUtils.GetRandomInt(0, 8)]
    }, CachedCallback, true);

    /// <summary>
    /// Eight candidates with a bound of 8. The first entry gets its text from numeric arguments
    /// rather than LocalizationKeys constants, so renaming keys does not affect it.
    /// </summary>
    private static void Dialogue_OrcEvent_5_PlayerVictoryRandom() => ModalCharacterDialogue.Show(new CharacterDialogue[]
    {
        new List<CharacterDialogue>
        {
            // This entry has two lines. The fourth Realmcrush entry has three, so pages per
            // dialogue vary with the roll.
            new CharacterDialogue(DialogueCharacters.Realmcrush, new string[]
            {
                Localization.GetString(4361),
                Localization.GetString(4376)
            }, Alignment.RIGHT),
            new CharacterDialogue(DialogueCharacters.Realmcrush, new string[]
            {
                Localization.GetString(LocalizationKeys.DIALOGUE_REALMCRUSH_10_ORC_BOSS_PT1_KEY),
                Localization.GetString(LocalizationKeys.DIALOGUE_REALMCRUSH_10_ORC_BOSS_PT2_KEY)
            }, Alignment.RIGHT),
            new CharacterDialogue(DialogueCharacters.Realmcrush, new string[]
            {
                Localization.GetString(LocalizationKeys.DIALOGUE_REALMCRUSH_11_ORC_BOSS_PT1_KEY),
                Localization.GetString(LocalizationKeys.DIALOGUE_REALMCRUSH_11_ORC_BOSS_PT2_KEY)
            }, Alignment.RIGHT),
            new CharacterDialogue(DialogueCharacters.Realmcrush, new string[]
            {
                Localization.GetString(LocalizationKeys.DIALOGUE_REALMCRUSH_12_ORC_BOSS_PT1_KEY),
                Localization.GetString(LocalizationKeys.DIALOGUE_REALMCRUSH_12_ORC_BOSS_PT2_KEY),
                Localization.GetString(LocalizationKeys.DIALOGUE_REALMCRUSH_12_ORC_BOSS_PT3_KEY)
            }, Alignment.RIGHT),
            new CharacterDialogue(DialogueCharacters.QuestBot, new string[]
            {
                Localization.GetString(LocalizationKeys.DIALOGUE_QUEST_BOT_7_ORC_BOSS_PT1_KEY),
                Localization.GetString(LocalizationKeys.DIALOGUE_QUEST_BOT_7_ORC_BOSS_PT2_KEY)
            }, Alignment.RIGHT),
            new CharacterDialogue(DialogueCharacters.QuestBot, new string[]
            {
                Localization.GetString(LocalizationKeys.DIALOGUE_QUEST_BOT_8_ORC_BOSS_PT1_KEY),
                Localization.GetString(LocalizationKeys.DIALOGUE_QUEST_BOT_8_ORC_BOSS_PT2_KEY)
            }, Alignment.RIGHT),
            new CharacterDialogue(DialogueCharacters.QuestBot, new string[]
            {
                Localization.GetString(LocalizationKeys.DIALOGUE_QUEST_BOT_9_ORC_BOSS_PT1_KEY),
                Localization.GetString(LocalizationKeys.DIALOGUE_QUEST_BOT_9_ORC_BOSS_PT2_KEY)
            }, Alignment.RIGHT),
            new CharacterDialogue(DialogueCharacters.QuestBot, new string[]
            {
                Localization.GetString(LocalizationKeys.DIALOGUE_QUEST_BOT_10_ORC_BOSS_PT1_KEY),
                Localization.GetString(LocalizationKeys.DIALOGUE_QUEST_BOT_10_ORC_BOSS_PT2_KEY)
            }, Alignment.RIGHT)
        }[MathUtils.GetRandomInt(0, 8)]
    }, CachedCallback, true);

    /// <summary>
    /// Robot Event
    /// </summary>
    private static void Dialogue_RobotEvent_1_WorldMap() => ModalCharacterDialogue.Show(new CharacterDialogue[]
    {
        new CharacterDialogue(DialogueCharacters.QuestBot, new string[]
        {
            Localization.GetString(LocalizationKeys.DIALOGUE_QUEST_BOT_1_ROBOT_BOSS_PT1_KEY),
            Localization.GetString(LocalizationKeys.DIALOGUE_QUEST_BOT_1_ROBOT_BOSS_PT2_KEY),
            Localization.GetString(LocalizationKeys.DIALOGUE_QUEST_BOT_1_ROBOT_BOSS_PT3_KEY)
        }, Alignment.RIGHT)
    }, CachedCallback, true);
    
    /// <summary>
    /// Fixed exchange: SOLO opens with three lines and QuestBot answers with three. There is no
    /// random choice, so the same text appears every time.
    /// </summary>
    private static void Dialogue_RobotEvent_2_FirstWaveStart() => ModalCharacterDialogue.Show(new CharacterDialogue[]
    {
        new CharacterDialogue(DialogueCharacters.SOLO, new string[]
        {
            Localization.GetString(LocalizationKeys.DIALOGUE_SOLO_1_ROBOT_BOSS_PT1_KEY),
            Localization.GetString(LocalizationKeys.DIALOGUE_SOLO_1_ROBOT_BOSS_PT2_KEY),
            Localization.GetString(LocalizationKeys.DIALOGUE_SOLO_1_ROBOT_BOSS_PT3_KEY)
        }, Alignment.RIGHT),
        new CharacterDialogue(DialogueCharacters.QuestBot, new string[]
        {
            Localization.GetString(LocalizationKeys.DIALOGUE_QUEST_BOT_2_ROBOT_BOSS_PT1_KEY),
            Localization.GetString(LocalizationKeys.DIALOGUE_QUEST_BOT_2_ROBOT_BOSS_PT2_KEY),
            Localization.GetString(LocalizationKeys.DIALOGUE_QUEST_BOT_2_ROBOT_BOSS_PT3_KEY)
        }, Alignment.RIGHT)
    }, CachedCallback, true);

    /// <summary>
    /// Four SOLO taunts with a bound of 4.
    /// </summary>
    private static void Dialogue_RobotEvent_3_BattleStartRandom() => ModalCharacterDialogue.Show(new CharacterDialogue[]
    {
        new List<CharacterDialogue>
        {
            // All battle-start candidates here belong to SOLO, so the speaker portrait is the same
            // whichever entry is picked.
            new CharacterDialogue(DialogueCharacters.SOLO, new string[]
            {
                Localization.GetString(LocalizationKeys.DIALOGUE_SOLO_2_ROBOT_BOSS_PT1_KEY),
                Localization.GetString(LocalizationKeys.DIALOGUE_SOLO_2_ROBOT_BOSS_PT2_KEY)
            }, Alignment.RIGHT),
            new CharacterDialogue(DialogueCharacters.SOLO, new string[]
            {
                Localization.GetString(LocalizationKeys.DIALOGUE_SOLO_3_ROBOT_BOSS_PT1_KEY),
                Localization.GetString(LocalizationKeys.DIALOGUE_SOLO_3_ROBOT_BOSS_PT2_KEY)
            }, Alignment.RIGHT),
            new CharacterDialogue(DialogueCharacters.SOLO, new string[]
            {
                Localization.GetString(LocalizationKeys.DIALOGUE_SOLO_4_ROBOT_BOSS_PT1_KEY),
                Localization.GetString(LocalizationKeys.DIALOGUE_SOLO_4_ROBOT_BOSS_PT2_KEY)
            }, Alignment.RIGHT),
            new CharacterDialogue(DialogueCharacters.SOLO, new string[]
            {
                Localization.GetString(LocalizationKeys.DIALOGUE_SOLO_5_ROBOT_BOSS_PT1_KEY),
                Localization.GetString(LocalizationKeys.DIALOGUE_SOLO_5_ROBOT_BOSS_PT2_KEY)
            }, Alignment.RIGHT)
        }[MathUtils.GetRandomInt(0, 4)]
    }, CachedCallback, true);
    
    /// <summary>
    /// Six candidates: three SOLO entries and three QuestBot entries, with a bound of 6.
    /// </summary>
    private static void Dialogue_RobotEvent_4_PlayerDefeatRandom() => ModalCharacterDialogue.Show(new CharacterDialogue[]
    {
        new List<CharacterDialogue>
        {
            // Adding a seventh entry requires raising the bound to 7. Otherwise the new entry
            // cannot be picked, or the index rule no longer matches the count.
            new CharacterDialogue(DialogueCharacters.SOLO, new string[]
            {
                Localization.GetString(LocalizationKeys.DIALOGUE_SOLO_6_ROBOT_BOSS_PT1_KEY),
                Localization.GetString(LocalizationKeys.DIALOGUE_SOLO_6_ROBOT_BOSS_PT2_KEY)
            }, Alignment.RIGHT),
            new CharacterDialogue(DialogueCharacters.SOLO, new string[]
            {
                Localization.GetString(LocalizationKeys.DIALOGUE_SOLO_7_ROBOT_BOSS_PT1_KEY),
                Localization.GetString(LocalizationKeys.DIALOGUE_SOLO_7_ROBOT_BOSS_PT2_KEY)
            }, Alignment.RIGHT),
            new CharacterDialogue(DialogueCharacters.SOLO, new string[]
            {
                Localization.GetString(LocalizationKeys.DIALOGUE_SOLO_8_ROBOT_BOSS_PT1_KEY),
                Localization.GetString(LocalizationKeys.DIALOGUE_SOLO_8_ROBOT_BOSS_PT2_KEY)
            }, Alignment.RIGHT),
            new CharacterDialogue(DialogueCharacters.QuestBot, new string[]
            {
                Localization.GetString(LocalizationKeys.DIALOGUE_QUEST_BOT_3_ROBOT_BOSS_PT1_KEY),
                Localization.GetString(LocalizationKeys.DIALOGUE_QUEST_BOT_3_ROBOT_BOSS_PT2_KEY)
            }, Alignment.RIGHT),
            new CharacterDialogue(DialogueCharacters.QuestBot, new string[]
            {
                Localization.GetString(LocalizationKeys.DIALOGUE_QUEST_BOT_4_ROBOT_BOSS_PT1_KEY),
                Localization.GetString(LocalizationKeys.DIALOGUE_QUEST_BOT_4_ROBOT_BOSS_PT2_KEY)
            }, Alignment.RIGHT),
            new CharacterDialogue(DialogueCharacters.QuestBot, new string[]
            {
                Localization.GetString(LocalizationKeys.DIALOGUE_QUEST_BOT_5_ROBOT_BOSS_PT1_KEY),
                Localization.GetString(LocalizationKeys.DIALOGUE_QUEST_BOT_5_ROBOT_BOSS_PT2_KEY)
            }, Alignment.RIGHT)
        }[MathUtils.GetRandomInt(0, 6)]
    }, CachedCallback, true);

    /// <summary>
    /// Seven candidates: three SOLO entries and four QuestBot entries, with a bound of 7.
    /// </summary>
    private static void Dialogue_RobotEvent_5_PlayerVictoryRandom() => ModalCharacterDialogue.Show(new CharacterDialogue[]
    {
        new List<CharacterDialogue>
        {
            // Every entry has two lines, so page count does not vary with the roll.
            new CharacterDialogue(DialogueCharacters.SOLO, new string[]
            {
                Localization.GetString(LocalizationKeys.DIALOGUE_SOLO_9_ROBOT_BOSS_PT1_KEY),
                Localization.GetString(LocalizationKeys.DIALOGUE_SOLO_9_ROBOT_BOSS_PT2_KEY)
            }, Alignment.RIGHT),
            new CharacterDialogue(DialogueCharacters.SOLO, new string[]
            {
                Localization.GetString(LocalizationKeys.DIALOGUE_SOLO_10_ROBOT_BOSS_PT1_KEY),
                Localization.GetString(LocalizationKeys.DIALOGUE_SOLO_10_ROBOT_BOSS_PT2_KEY)
            }, Alignment.RIGHT),
            new CharacterDialogue(DialogueCharacters.SOLO, new string[]
            {
                Localization.GetString(LocalizationKeys.DIALOGUE_SOLO_11_ROBOT_BOSS_PT1_KEY),
                Localization.GetString(LocalizationKeys.DIALOGUE_SOLO_11_ROBOT_BOSS_PT2_KEY)
            }, Alignment.RIGHT),
            new CharacterDialogue(DialogueCharacters.QuestBot, new string[]
            {
                Localization.GetString(LocalizationKeys.DIALOGUE_QUEST_BOT_6_ROBOT_BOSS_PT1_KEY),
                Localization.GetString(LocalizationKeys.DIALOGUE_QUEST_BOT_6_ROBOT_BOSS_PT2_KEY)
            }, Alignment.RIGHT),
            new CharacterDialogue(DialogueCharacters.QuestBot, new string[]
            {
                Localization.GetString(LocalizationKeys.DIALOGUE_QUEST_BOT_7_ROBOT_BOSS_PT1_KEY),
                Localization.GetString(LocalizationKeys.DIALOGUE_QUEST_BOT_7_ROBOT_BOSS_PT2_KEY)
            }, Alignment.RIGHT),
            new CharacterDialogue(DialogueCharacters.QuestBot, new string[]
            {
                Localization.GetString(LocalizationKeys.DIALOGUE_QUEST_BOT_8_ROBOT_BOSS_PT1_KEY),
                Localization.GetString(LocalizationKeys.DIALOGUE_QUEST_BOT_8_ROBOT_BOSS_PT2_KEY)
            }, Alignment.RIGHT),
            new CharacterDialogue(DialogueCharacters.QuestBot, new string[]
            {
                Localization.GetString(LocalizationKeys.DIALOGUE_QUEST_BOT_9_ROBOT_BOSS_PT1_KEY),
                Localization.GetString(LocalizationKeys.DIALOGUE_QUEST_BOT_9_ROBOT_BOSS_PT2_KEY)
            }, Alignment.RIGHT)
        }[MathUtils.GetRandomInt(0, 7)]
    }, CachedCallback, true);

    /// <summary>
    /// Dragon Event
    /// </summary>
    private static void Dialogue_DragonEvent_1_WorldMap() => ModalCharacterDialogue.Show(new CharacterDialogue[]
    {
        new CharacterDialogue(DialogueCharacters.QuestBot, new string[]
        {
            Localization.GetString(LocalizationKeys.DIALOGUE_QUEST_BOT_1_DRAGON_BOSS_PT1_KEY),
            Localization.GetString(LocalizationKeys.DIALOGUE_QUEST_BOT_1_DRAGON_BOSS_PT2_KEY)
        }, Alignment.RIGHT)
    }, CachedCallback, true);
    
    /// <summary>
    /// This is the only exchange here that uses LEFT alignment: Corrodus lines sit on the left and
    /// Infernus and QuestBot on the right. The four entries play in array order: Corrodus,
    /// Infernus, Corrodus, QuestBot. Each dragon entry holds a single line, so each is one page.
    /// </summary>
    private static void Dialogue_DragonEvent_2_FirstWaveStart() => ModalCharacterDialogue.Show(new CharacterDialogue[]
    {
        new CharacterDialogue(DialogueCharacters.Corrodus, new string[]
        {
            Localization.GetString(LocalizationKeys.DIALOGUE_CORRODUS_1_DRAGON_BOSS_PT1_KEY)
        }, Alignment.LEFT),
        new CharacterDialogue(DialogueCharacters.Infernus, new string[]
        {
            Localization.GetString(LocalizationKeys.DIALOGUE_INFERNUS_1_DRAGON_BOSS_PT1_KEY)
        }, Alignment.RIGHT),
        new CharacterDialogue(DialogueCharacters.Corrodus, new string[]
        {
            Localization.GetString(LocalizationKeys.DIALOGUE_CORRODUS_2_DRAGON_BOSS_PT1_KEY)
        }, Alignment.LEFT),
        new CharacterDialogue(DialogueCharacters.QuestBot, new string[]
        {
            Localization.GetString(LocalizationKeys.DIALOGUE_QUEST_BOT_2_DRAGON_BOSS_PT1_KEY),
            Localization.GetString(LocalizationKeys.DIALOGUE_QUEST_BOT_2_DRAGON_BOSS_PT2_KEY)
        }, Alignment.RIGHT)
    }, CachedCallback, true);

    /// <summary>
    /// Four candidates with a bound of 4, two for each dragon. Here Corrodus is right-aligned,
    /// unlike in the first-wave exchange.
    /// </summary>
    private static void Dialogue_DragonEvent_3_BattleStartRandom() => ModalCharacterDialogue.Show(new CharacterDialogue[]
    {
        new List<CharacterDialogue>
        {
            // Infernus entries come first, so a roll of 0 or 1 shows Infernus and 2 or 3 shows
            // Corrodus.
            new CharacterDialogue(DialogueCharacters.Infernus, new string[]
            {
                Localization.GetString(LocalizationKeys.DIALOGUE_INFERNUS_2_DRAGON_BOSS_PT1_KEY),
                Localization.GetString(LocalizationKeys.DIALOGUE_INFERNUS_2_DRAGON_BOSS_PT2_KEY)
            }, Alignment.RIGHT),
            new CharacterDialogue(DialogueCharacters.Infernus, new string[]
            {
                Localization.GetString(LocalizationKeys.DIALOGUE_INFERNUS_3_DRAGON_BOSS_PT1_KEY),
                Localization.GetString(LocalizationKeys.DIALOGUE_INFERNUS_3_DRAGON_BOSS_PT2_KEY)
            }, Alignment.RIGHT),
            new CharacterDialogue(DialogueCharacters.Corrodus, new string[]
            {
                Localization.GetString(LocalizationKeys.DIALOGUE_CORRODUS_3_DRAGON_BOSS_PT1_KEY),
                Localization.GetString(LocalizationKeys.DIALOGUE_CORRODUS_3_DRAGON_BOSS_PT2_KEY)
            }, Alignment.RIGHT),
            new CharacterDialogue(DialogueCharacters.Corrodus, new string[]
            {
                Localization.GetString(LocalizationKeys.DIALOGUE_CORRODUS_4_DRAGON_BOSS_PT1_KEY),
                Localization.GetString(LocalizationKeys.DIALOGUE_CORRODUS_4_DRAGON_BOSS_PT2_KEY)
            }, Alignment.RIGHT)
        }[MathUtils.GetRandomInt(0, 4)]
    }, CachedCallback, true);
    
    /// <summary>
    /// Six candidates: two Infernus, two Corrodus and two QuestBot entries, with a bound of 6.
    /// </summary>
    private static void Dialogue_DragonEvent_4_PlayerDefeatRandom() => ModalCharacterDialogue.Show(new CharacterDialogue[]
    {
        new List<CharacterDialogue>
        {
            // With equal weighting, each speaker has two chances in six under the shown counts.
            new CharacterDialogue(DialogueCharacters.Infernus, new string[]
            {
                Localization.GetString(LocalizationKeys.DIALOGUE_INFERNUS_4_DRAGON_BOSS_PT1_KEY),
                Localization.GetString(LocalizationKeys.DIALOGUE_INFERNUS_4_DRAGON_BOSS_PT2_KEY)
            }, Alignment.RIGHT),
            new CharacterDialogue(DialogueCharacters.Infernus, new string[]
            {
                Localization.GetString(LocalizationKeys.DIALOGUE_INFERNUS_5_DRAGON_BOSS_PT1_KEY),
                Localization.GetString(LocalizationKeys.DIALOGUE_INFERNUS_5_DRAGON_BOSS_PT2_KEY)
            }, Alignment.RIGHT),
            new CharacterDialogue(DialogueCharacters.Corrodus, new string[]
            {
                Localization.GetString(LocalizationKeys.DIALOGUE_CORRODUS_5_DRAGON_BOSS_PT1_KEY),
                Localization.GetString(LocalizationKeys.DIALOGUE_CORRODUS_5_DRAGON_BOSS_PT2_KEY)
            }, Alignment.RIGHT),
            new CharacterDialogue(DialogueCharacters.Corrodus, new string[]
            {
                Localization.GetString(LocalizationKeys.DIALOGUE_CORRODUS_6_DRAGON_BOSS_PT1_KEY),
                Localization.GetString(LocalizationKeys.DIALOGUE_CORRODUS_6_DRAGON_BOSS_PT2_KEY)
            }, Alignment.RIGHT),
            new CharacterDialogue(DialogueCharacters.QuestBot, new string[]
            {
                Localization.GetString(LocalizationKeys.DIALOGUE_QUEST_BOT_3_DRAGON_BOSS_PT1_KEY),
                Localization.GetString(LocalizationKeys.DIALOGUE_QUEST_BOT_3_DRAGON_BOSS_PT2_KEY)
            }, Alignment.RIGHT),
            new CharacterDialogue(DialogueCharacters.QuestBot, new string[]
            {
                Localization.GetString(LocalizationKeys.DIALOGUE_QUEST_BOT_4_DRAGON_BOSS_PT1_KEY),
                Localization.GetString(LocalizationKeys.DIALOGUE_QUEST_BOT_4_DRAGON_BOSS_PT2_KEY)
            }, Alignment.RIGHT)
        }[MathUtils.GetRandomInt(0, 6)]
    }, CachedCallback, true);

    /// <summary>
    /// Six candidates with a bound of 6, split two per speaker in the same order as the defeat
    /// pool.
    /// </summary>
    private static void Dialogue_DragonEvent_5_PlayerVictoryRandom() => ModalCharacterDialogue.Show(new CharacterDialogue[]
    {
        new List<CharacterDialogue>
        {
            // Corrodus is right-aligned in this pool as well, which differs from the first-wave
            // exchange.
            new CharacterDialogue(DialogueCharacters.Infernus, new string[]
            {
                Localization.GetString(LocalizationKeys.DIALOGUE_INFERNUS_6_DRAGON_BOSS_PT1_KEY),
                Localization.GetString(LocalizationKeys.DIALOGUE_INFERNUS_6_DRAGON_BOSS_PT2_KEY)
            }, Alignment.RIGHT),
            new CharacterDialogue(DialogueCharacters.Infernus, new string[]
            {
                Localization.GetString(LocalizationKeys.DIALOGUE_INFERNUS_7_DRAGON_BOSS_PT1_KEY),
                Localization.GetString(LocalizationKeys.DIALOGUE_INFERNUS_7_DRAGON_BOSS_PT2_KEY)
            }, Alignment.RIGHT),
            new CharacterDialogue(DialogueCharacters.Corrodus, new string[]
            {
                Localization.GetString(LocalizationKeys.DIALOGUE_CORRODUS_7_DRAGON_BOSS_PT1_KEY),
                Localization.GetString(LocalizationKeys.DIALOGUE_CORRODUS_7_DRAGON_BOSS_PT2_KEY)
            }, Alignment.RIGHT),
            new CharacterDialogue(DialogueCharacters.Corrodus, new string[]
            {
                Localization.GetString(LocalizationKeys.DIALOGUE_CORRODUS_8_DRAGON_BOSS_PT1_KEY),
                Localization.GetString(LocalizationKeys.DIALOGUE_CORRODUS_8_DRAGON_BOSS_PT2_KEY)
            }, Alignment.RIGHT),
            new CharacterDialogue(DialogueCharacters.QuestBot, new string[]
            {
                Localization.GetString(LocalizationKeys.DIALOGUE_QUEST_BOT_5_DRAGON_BOSS_PT1_KEY),
                Localization.GetString(LocalizationKeys.DIALOGUE_QUEST_BOT_5_DRAGON_BOSS_PT2_KEY)
            }, Alignment.RIGHT),
            new CharacterDialogue(DialogueCharacters.QuestBot, new string[]
            {
                Localization.GetString(LocalizationKeys.DIALOGUE_QUEST_BOT_6_DRAGON_BOSS_PT1_KEY),
                Localization.GetString(LocalizationKeys.DIALOGUE_QUEST_BOT_6_DRAGON_BOSS_PT2_KEY)
            }, Alignment.RIGHT)
        }[MathUtils.GetRandomInt(0, 6)]
    }, CachedCallback, true);

    /// <summary>
    /// Void Event
    /// </summary>
    private static void Dialogue_VoidEvent_1_WorldMap() => ModalCharacterDialogue.Show(new CharacterDialogue[]
    {
        new CharacterDialogue(DialogueCharacters.QuestBot, new string[]
        {
            Localization.GetString(LocalizationKeys.DIALOGUE_QUEST_BOT_1_VOID_BOSS_PT1_KEY),
            Localization.GetString(LocalizationKeys.DIALOGUE_QUEST_BOT_1_VOID_BOSS_PT2_KEY),
            Localization.GetString(LocalizationKeys.DIALOGUE_QUEST_BOT_1_VOID_BOSS_PT3_KEY)
        }, Alignment.RIGHT)
    }, CachedCallback, true);
    
    /// <summary>
    /// Fixed exchange: Traakk opens with three lines and QuestBot answers with three.
    /// </summary>
    private static void Dialogue_VoidEvent_2_FirstWaveStart() => ModalCharacterDialogue.Show(new CharacterDialogue[]
    {
        new CharacterDialogue(DialogueCharacters.Traakk, new string[]
        {
            Localization.GetString(LocalizationKeys.DIALOGUE_TRAAKK_1_VOID_BOSS_PT1_KEY),
            Localization.GetString(LocalizationKeys.DIALOGUE_TRAAKK_1_VOID_BOSS_PT2_KEY),
            Localization.GetString(LocalizationKeys.DIALOGUE_TRAAKK_1_VOID_BOSS_PT3_KEY)
        }, Alignment.RIGHT),
        new CharacterDialogue(DialogueCharacters.QuestBot, new string[]
        {
            Localization.GetString(LocalizationKeys.DIALOGUE_QUEST_BOT_2_VOID_BOSS_PT1_KEY),
            Localization.GetString(LocalizationKeys.DIALOGUE_QUEST_BOT_2_VOID_BOSS_PT2_KEY),
            Localization.GetString(LocalizationKeys.DIALOGUE_QUEST_BOT_2_VOID_BOSS_PT3_KEY)
        }, Alignment.RIGHT)
    }, CachedCallback, true);

    /// <summary>
    /// Three Traakk taunts with a bound of 3. This is the smallest pool in the file.
    /// </summary>
    private static void Dialogue_VoidEvent_3_BattleStartRandom() => ModalCharacterDialogue.Show(new CharacterDialogue[]
    {
        new List<CharacterDialogue>
        {
            // Every battle-start entry is Traakk, so only the text changes with the roll.
            new CharacterDialogue(DialogueCharacters.Traakk, new string[]
            {
                Localization.GetString(LocalizationKeys.DIALOGUE_TRAAKK_2_VOID_BOSS_PT1_KEY),
                Localization.GetString(LocalizationKeys.DIALOGUE_TRAAKK_2_VOID_BOSS_PT2_KEY)
            }, Alignment.RIGHT),
            new CharacterDialogue(DialogueCharacters.Traakk, new string[]
            {
                Localization.GetString(LocalizationKeys.DIALOGUE_TRAAKK_3_VOID_BOSS_PT1_KEY),
                Localization.GetString(LocalizationKeys.DIALOGUE_TRAAKK_3_VOID_BOSS_PT2_KEY)
            }, Alignment.RIGHT),
            new CharacterDialogue(DialogueCharacters.Traakk, new string[]
            {
                Localization.GetString(LocalizationKeys.DIALOGUE_TRAAKK_4_VOID_BOSS_PT1_KEY),
                Localization.GetString(LocalizationKeys.DIALOGUE_TRAAKK_4_VOID_BOSS_PT2_KEY)
            }, Alignment.RIGHT)
        }[MathUtils.GetRandomInt(0, 3)]
    }, CachedCallback, true);
    
    /// <summary>
    /// Six candidates: three Traakk entries and three QuestBot entries, with a bound of 6.
    /// </summary>
    private static void Dialogue_VoidEvent_4_PlayerDefeatRandom() => ModalCharacterDialogue.Show(new CharacterDialogue[]
    {
        new List<CharacterDialogue>
        {
            // Traakk entries occupy indices 0 to 2 and QuestBot entries 3 to 5.
            new CharacterDialogue(DialogueCharacters.Traakk, new string[]
            {
                Localization.GetString(LocalizationKeys.DIALOGUE_TRAAKK_5_VOID_BOSS_PT1_KEY),
                Localization.GetString(LocalizationKeys.DIALOGUE_TRAAKK_5_VOID_BOSS_PT2_KEY)
            }, Alignment.RIGHT),
            new CharacterDialogue(DialogueCharacters.Traakk, new string[]
            {
                Localization.GetString(LocalizationKeys.DIALOGUE_TRAAKK_6_VOID_BOSS_PT1_KEY),
                Localization.GetString(LocalizationKeys.DIALOGUE_TRAAKK_6_VOID_BOSS_PT2_KEY)
            }, Alignment.RIGHT),
            new CharacterDialogue(DialogueCharacters.Traakk, new string[]
            {
                Localization.GetString(LocalizationKeys.DIALOGUE_TRAAKK_7_VOID_BOSS_PT1_KEY),
                Localization.GetString(LocalizationKeys.DIALOGUE_TRAAKK_7_VOID_BOSS_PT2_KEY)
            }, Alignment.RIGHT),
            new CharacterDialogue(DialogueCharacters.QuestBot, new string[]
            {
                Localization.GetString(LocalizationKeys.DIALOGUE_QUEST_BOT_3_VOID_BOSS_PT1_KEY),
                Localization.GetString(LocalizationKeys.DIALOGUE_QUEST_BOT_3_VOID_BOSS_PT2_KEY)
            }, Alignment.RIGHT),
            new CharacterDialogue(DialogueCharacters.QuestBot, new string[]
            {
                Localization.GetString(LocalizationKeys.DIALOGUE_QUEST_BOT_4_VOID_BOSS_PT1_KEY),
                Localization.GetString(LocalizationKeys.DIALOGUE_QUEST_BOT_4_VOID_BOSS_PT2_KEY)
            }, Alignment.RIGHT),
            new CharacterDialogue(DialogueCharacters.QuestBot, new string[]
            {
                Localization.GetString(LocalizationKeys.DIALOGUE_QUEST_BOT_5_VOID_BOSS_PT1_KEY),
                Localization.GetString(LocalizationKeys.DIALOGUE_QUEST_BOT_5_VOID_BOSS_PT2_KEY)
            }, Alignment.RIGHT)
        }[MathUtils.GetRandomInt(0, 6)]
    }, CachedCallback, true);

    /// <summary>
    /// Five candidates with a bound of 5. The last QuestBot entry has three lines, while the others
    /// have two.
    /// </summary>
    private static void Dialogue_VoidEvent_5_PlayerVictoryRandom() => ModalCharacterDialogue.Show(new CharacterDialogue[]
    {
        new List<CharacterDialogue>
        {
            // Because entry lengths differ, the number of pages depends on which entry is picked.
            new CharacterDialogue(DialogueCharacters.Traakk, new string[]
            {
                Localization.GetString(LocalizationKeys.DIALOGUE_TRAAKK_8_VOID_BOSS_PT1_KEY),
                Localization.GetString(LocalizationKeys.DIALOGUE_TRAAKK_8_VOID_BOSS_PT2_KEY)
            }, Alignment.RIGHT),
            new CharacterDialogue(DialogueCharacters.Traakk, new string[]
            {
                Localization.GetString(LocalizationKeys.DIALOGUE_TRAAKK_9_VOID_BOSS_PT1_KEY),
                Localization.GetString(LocalizationKeys.DIALOGUE_TRAAKK_9_VOID_BOSS_PT2_KEY)
            }, Alignment.RIGHT),
            new CharacterDialogue(DialogueCharacters.Traakk, new string[]
            {
                Localization.GetString(LocalizationKeys.DIALOGUE_TRAAKK_10_VOID_BOSS_PT1_KEY),
                Localization.GetString(LocalizationKeys.DIALOGUE_TRAAKK_10_VOID_BOSS_PT2_KEY)
            }, Alignment.RIGHT),
            new CharacterDialogue(DialogueCharacters.QuestBot, new string[]
            {
                Localization.GetString(LocalizationKeys.DIALOGUE_QUEST_BOT_6_VOID_BOSS_PT1_KEY),
                Localization.GetString(LocalizationKeys.DIALOGUE_QUEST_BOT_6_VOID_BOSS_PT2_KEY)
            }, Alignment.RIGHT),
            new CharacterDialogue(DialogueCharacters.QuestBot, new string[]
            {
                Localization.GetString(LocalizationKeys.DIALOGUE_QUEST_BOT_7_VOID_BOSS_PT1_KEY),
                Localization.GetString(LocalizationKeys.DIALOGUE_QUEST_BOT_7_VOID_BOSS_PT2_KEY),
                Localization.GetString(LocalizationKeys.DIALOGUE_QUEST_BOT_7_VOID_BOSS_PT3_KEY)
            }, Alignment.RIGHT)
        }[MathUtils.GetRandomInt(0, 5)]
    }, CachedCallback, true);

    /// <summary>
    /// Beast Event
    /// </summary>
    private static void Dialogue_BeastEvent_1_WorldMap() => ModalCharacterDialogue.Show(new CharacterDialogue[]
    {
        new CharacterDialogue(DialogueCharacters.QuestBot, new string[]
        {
            Localization.GetString(LocalizationKeys.DIALOGUE_QUEST_BOT_1_BEAST_BOSS_PT1_KEY),
            Localization.GetString(LocalizationKeys.DIALOGUE_QUEST_BOT_1_BEAST_BOSS_PT2_KEY),
            Localization.GetString(LocalizationKeys.DIALOGUE_QUEST_BOT_1_BEAST_BOSS_PT3_KEY)
        }, Alignment.RIGHT)
    }, CachedCallback, true);
    
    /// <summary>
    /// Fixed exchange: Shaman_Koh opens with four lines, the longest single entry here, and
    /// QuestBot answers with three.
    /// </summary>
    private static void Dialogue_BeastEvent_2_FirstWaveStart() => ModalCharacterDialogue.Show(new CharacterDialogue[]
    {
        new CharacterDialogue(DialogueCharacters.Shaman_Koh, new string[]
        {
            Localization.GetString(LocalizationKeys.DIALOGUE_SHAMAN_KOH_1_BEAST_BOSS_PT1_KEY),
            Localization.GetString(LocalizationKeys.DIALOGUE_SHAMAN_KOH_1_BEAST_BOSS_PT2_KEY),
            Localization.GetString(LocalizationKeys.DIALOGUE_SHAMAN_KOH_1_BEAST_BOSS_PT3_KEY),
            Localization.GetString(LocalizationKeys.DIALOGUE_SHAMAN_KOH_1_BEAST_BOSS_PT4_KEY)
        }, Alignment.RIGHT),
        new CharacterDialogue(DialogueCharacters.QuestBot, new string[]
        {
            Localization.GetString(LocalizationKeys.DIALOGUE_QUEST_BOT_2_BEAST_BOSS_PT1_KEY),
            Localization.GetString(LocalizationKeys.DIALOGUE_QUEST_BOT_2_BEAST_BOSS_PT2_KEY),
            Localization.GetString(LocalizationKeys.DIALOGUE_QUEST_BOT_2_BEAST_BOSS_PT3_KEY)
        }, Alignment.RIGHT)
    }, CachedCallback, true);

    /// <summary>
    /// Three Shaman_Koh taunts with a bound of 3.
    /// </summary>
    private static void Dialogue_BeastEvent_3_BattleStartRandom() => ModalCharacterDialogue.Show(new CharacterDialogue[]
    {
        new List<CharacterDialogue>
        {
            // All candidates share one speaker and two-line length.
            new CharacterDialogue(DialogueCharacters.Shaman_Koh, new string[]
            {
                Localization.GetString(LocalizationKeys.DIALOGUE_SHAMAN_KOH_2_BEAST_BOSS_PT1_KEY),
                Localization.GetString(LocalizationKeys.DIALOGUE_SHAMAN_KOH_2_BEAST_BOSS_PT2_KEY)
            }, Alignment.RIGHT),
            new CharacterDialogue(DialogueCharacters.Shaman_Koh, new string[]
            {
                Localization.GetString(LocalizationKeys.DIALOGUE_SHAMAN_KOH_3_BEAST_BOSS_PT1_KEY),
                Localization.GetString(LocalizationKeys.DIALOGUE_SHAMAN_KOH_3_BEAST_BOSS_PT2_KEY)
            }, Alignment.RIGHT),
            new CharacterDialogue(DialogueCharacters.Shaman_Koh, new string[]
            {
                Localization.GetString(LocalizationKeys.DIALOGUE_SHAMAN_KOH_4_BEAST_BOSS_PT1_KEY),
                Localization.GetString(LocalizationKeys.DIALOGUE_SHAMAN_KOH_4_BEAST_BOSS_PT2_KEY)
            }, Alignment.RIGHT)
        }[MathUtils.GetRandomInt(0, 3)]
    }, CachedCallback, true);
    
    /// <summary>
    /// Six candidates: three Shaman_Koh entries and three QuestBot entries, with a bound of 6.
    /// </summary>
    private static void Dialogue_BeastEvent_4_PlayerDefeatRandom() => ModalCharacterDialogue.Show(new CharacterDialogue[]
    {
        new List<CharacterDialogue>
        {
            // Shaman_Koh entries occupy indices 0 to 2 and QuestBot entries 3 to 5.
            new CharacterDialogue(DialogueCharacters.Shaman_Koh, new string[]
            {
                Localization.GetString(LocalizationKeys.DIALOGUE_SHAMAN_KOH_5_BEAST_BOSS_PT1_KEY),
                Localization.GetString(LocalizationKeys.DIALOGUE_SHAMAN_KOH_5_BEAST_BOSS_PT2_KEY)
            }, Alignment.RIGHT),
            new CharacterDialogue(DialogueCharacters.Shaman_Koh, new string[]
            {
                Localization.GetString(LocalizationKeys.DIALOGUE_SHAMAN_KOH_6_BEAST_BOSS_PT1_KEY),
                Localization.GetString(LocalizationKeys.DIALOGUE_SHAMAN_KOH_6_BEAST_BOSS_PT2_KEY)
            }, Alignment.RIGHT),
            new CharacterDialogue(DialogueCharacters.Shaman_Koh, new string[]
            {
                Localization.GetString(LocalizationKeys.DIALOGUE_SHAMAN_KOH_7_BEAST_BOSS_PT1_KEY),
                Localization.GetString(LocalizationKeys.DIALOGUE_SHAMAN_KOH_7_BEAST_BOSS_PT2_KEY)
            }, Alignment.RIGHT),
            new CharacterDialogue(DialogueCharacters.QuestBot, new string[]
            {
                Localization.GetString(LocalizationKeys.DIALOGUE_QUEST_BOT_3_BEAST_BOSS_PT1_KEY),
                Localization.GetString(LocalizationKeys.DIALOGUE_QUEST_BOT_3_BEAST_BOSS_PT2_KEY)
            }, Alignment.RIGHT),
            new CharacterDialogue(DialogueCharacters.QuestBot, new string[]
            {
                Localization.GetString(LocalizationKeys.DIALOGUE_QUEST_BOT_4_BEAST_BOSS_PT1_KEY),
                Localization.GetString(LocalizationKeys.DIALOGUE_QUEST_BOT_4_BEAST_BOSS_PT2_KEY)
            }, Alignment.RIGHT),
            new CharacterDialogue(DialogueCharacters.QuestBot, new string[]
            {
                Localization.GetString(LocalizationKeys.DIALOGUE_QUEST_BOT_5_BEAST_BOSS_PT1_KEY),
                Localization.GetString(LocalizationKeys.DIALOGUE_QUEST_BOT_5_BEAST_BOSS_PT2_KEY)
            }, Alignment.RIGHT)
        }[MathUtils.GetRandomInt(0, 6)]
    }, CachedCallback, true);

    /// <summary>
    /// Six candidates with a bound of 6. The third Shaman_Koh entry has three lines, while the
    /// others have two.
    /// </summary>
    private static void Dialogue_BeastEvent_5_PlayerVictoryRandom() => ModalCharacterDialogue.Show(new CharacterDialogue[]
    {
        new List<CharacterDialogue>
        {
            // The count of entries and the bound passed to GetRandomInt must stay equal when
            // entries are edited.
            new CharacterDialogue(DialogueCharacters.Shaman_Koh, new string[]
            {
                Localization.GetString(LocalizationKeys.DIALOGUE_SHAMAN_KOH_8_BEAST_BOSS_PT1_KEY),
                Localization.GetString(LocalizationKeys.DIALOGUE_SHAMAN_KOH_8_BEAST_BOSS_PT2_KEY)
            }, Alignment.RIGHT),
            new CharacterDialogue(DialogueCharacters.Shaman_Koh, new string[]
            {
                Localization.GetString(LocalizationKeys.DIALOGUE_SHAMAN_KOH_9_BEAST_BOSS_PT1_KEY),
                Localization.GetString(LocalizationKeys.DIALOGUE_SHAMAN_KOH_9_BEAST_BOSS_PT2_KEY)
            }, Alignment.RIGHT),
            new CharacterDialogue(DialogueCharacters.Shaman_Koh, new string[]
            {
                Localization.GetString(LocalizationKeys.DIALOGUE_SHAMAN_KOH_10_BEAST_BOSS_PT1_KEY),
                Localization.GetString(LocalizationKeys.DIALOGUE_SHAMAN_KOH_10_BEAST_BOSS_PT2_KEY),
                Localization.GetString(LocalizationKeys.DIALOGUE_SHAMAN_KOH_10_BEAST_BOSS_PT3_KEY)
            }, Alignment.RIGHT),
            new CharacterDialogue(DialogueCharacters.QuestBot, new string[]
            {
                Localization.GetString(LocalizationKeys.DIALOGUE_QUEST_BOT_6_BEAST_BOSS_PT1_KEY),
                Localization.GetString(LocalizationKeys.DIALOGUE_QUEST_BOT_6_BEAST_BOSS_PT2_KEY)
            }, Alignment.RIGHT),
            new CharacterDialogue(DialogueCharacters.QuestBot, new string[]
            {
                Localization.GetString(LocalizationKeys.DIALOGUE_QUEST_BOT_7_BEAST_BOSS_PT1_KEY),
                Localization.GetString(LocalizationKeys.DIALOGUE_QUEST_BOT_7_BEAST_BOSS_PT2_KEY)
            }, Alignment.RIGHT),
            new CharacterDialogue(DialogueCharacters.QuestBot, new string[]
            {
                Localization.GetString(LocalizationKeys.DIALOGUE_QUEST_BOT_8_BEAST_BOSS_PT1_KEY),
                Localization.GetString(LocalizationKeys.DIALOGUE_QUEST_BOT_8_BEAST_BOSS_PT2_KEY)
            }, Alignment.RIGHT)
        }[MathUtils.GetRandomInt(0, 6)]
    }, CachedCallback, true);

    /// <summary>
    /// Halloween Event
    /// </summary>
    private static void Dialogue_HalloweenEvent_1_WorldMap() => ModalCharacterDialogue.Show(new CharacterDialogue[]
    {
        new CharacterDialogue(DialogueCharacters.QuestBot, new string[]
        {
            Localization.GetString(LocalizationKeys.DIALOGUE_QUEST_BOT_1_HALLOWEEN_BOSS_PT1_KEY),
            Localization.GetString(LocalizationKeys.DIALOGUE_QUEST_BOT_1_HALLOWEEN_BOSS_PT2_KEY),
            Localization.GetString(LocalizationKeys.DIALOGUE_QUEST_BOT_1_HALLOWEEN_BOSS_PT3_KEY)
        }, Alignment.RIGHT)
    }, CachedCallback, true);
}
