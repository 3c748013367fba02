/*
 * Defines fixed numeric ids for scripted dialogues, plus two small enums for friend-request kinds
 * and map modes, and gives Account a static constructor that puts its shared static state into a
 * known idle start. The constructor clears the received-data flags, boost tracking and
 * pending-confirmation fields, with Guid.Empty, -1, 0 or null as the "nothing pending" markers. It
 * builds DialogueIndex, the table that turns a Dialogues value into the static routine to run, and
 * fills the array of loading-screen tips. All three enums are nested in Account, so code outside
 * the class names them as Account.Dialogues, Account.FriendRequestTypes and Account.MapModes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Mail;
using MnMCharacter = TorlaNex.MightAndMayhem.Client.Data.Character;
using ProtoBuf;
using UnityEngine;
using Facebook.Unity;
using TorlaNex.Network.Models;
using UnityEngine.UI;


public partial class Account
{
    /// <summary>
    /// Each speaker or event owns a block of 1000 values (LordBot 1001+, Big_Chief 2001+, and so
    /// on), and the low digits count steps within that block. The values are fixed numbers, not
    /// positions, so new members can go anywhere without renumbering the others. An existing number
    /// should not be changed, because a stored or transmitted value would then name a different
    /// dialogue.
    /// </summary>
    public enum Dialogues
    {
        /// <summary>
        /// LordBot is the only speaker block with five steps; it has no MapEnter, so 1006 is not a
        /// member. Each value here is the block number times 1000 plus the step, for example
        /// LordBot_4_Defeated = 1 * 1000 + 4 = 1004.
        /// </summary>
        LordBot_1_Midmap = 1001,
        LordBot_2_BattleStart = 1002,
        LordBot_3_MidBattle = 1003,
        /// <summary>
        /// MidBattle is step 3 in every speaker block from LordBot to KingDragon, so for speaker
        /// blocks 1 to 6 it is always block * 1000 + 3, such as 3003 for Urmuk.
        /// </summary>
        LordBot_4_Defeated = 1004,
        LordBot_5_PostChest = 1005,

        /// <summary>
        /// Big_Chief starts the six-step speaker shape that Urmuk, Faceless_Knight, Banditron and
        /// KingDragon repeat: Midmap, BattleStart, MidBattle, Defeated, PostChest, then MapEnter.
        /// </summary>
        Big_Chief_1_Midmap = 2001,
        Big_Chief_2_BattleStart = 2002,
        Big_Chief_3_MidBattle = 2003,
        Big_Chief_4_Defeated = 2004,
        Big_Chief_5_PostChest = 2005,
        /// <summary>
        /// A C# cast from int to an enum does not check that a member exists. (Dialogues)2006 is
        /// Big_Chief_6_MapEnter, but (Dialogues)1006 converts without error to an unnamed value
        /// that has no DialogueIndex entry. Enum.IsDefined can test for this before a lookup.
        /// </summary>
        Big_Chief_6_MapEnter = 2006,

        /// <summary>
        /// Urmuk takes block 3, values 3001 to 3006, with the same six steps as Big_Chief.
        /// </summary>
        Urmuk_1_Midmap = 3001,
        Urmuk_2_BattleStart = 3002,
        Urmuk_3_MidBattle = 3003,
        Urmuk_4_Defeated = 3004,
        Urmuk_5_PostChest = 3005,
        Urmuk_6_MapEnter = 3006,

        /// <summary>
        /// The two-word speaker names keep their underscore, and each DialogueIndex routine uses
        /// the member name with a Dialogue_ prefix, such as Dialogue_Faceless_Knight_1_Midmap for
        /// 4001.
        /// </summary>
        Faceless_Knight_1_Midmap = 4001,
        Faceless_Knight_2_BattleStart = 4002,
        Faceless_Knight_3_MidBattle = 4003,
        Faceless_Knight_4_Defeated = 4004,
        Faceless_Knight_5_PostChest = 4005,
        Faceless_Knight_6_MapEnter = 4006,

        /// <summary>
        /// Banditron takes block 5, values 5001 to 5006.
        /// </summary>
        Banditron_1_Midmap = 5001,
        Banditron_2_BattleStart = 5002,
        Banditron_3_MidBattle = 5003,
        Banditron_4_Defeated = 5004,
        Banditron_5_PostChest = 5005,
        Banditron_6_MapEnter = 5006,

        /// <summary>
        /// KingDragon is the last six-step speaker block, 6001 to 6006. It is a separate block from
        /// DragonEvent in the 11000s, so the two must not be mixed up when adding lines for either.
        /// </summary>
        KingDragon_1_Midmap = 6001,
        KingDragon_2_BattleStart = 6002,
        KingDragon_3_MidBattle = 6003,
        KingDragon_4_Defeated = 6004,
        KingDragon_5_PostChest = 6005,
        KingDragon_6_MapEnter = 6006,


        /// <summary>
        /// QuestBot keeps counting past 7009 into 7010 with no gap. The number after the underscore
        /// in the name does not track the value; QuestBot_9_Mission3 is 7010.
        /// </summary>
        QuestBot_1_Castle1 = 7001,
        /// <summary>
        /// QuestBot steps 1 to 7 pair one-to-one with castles 1 to 7, so here the value is 7000
        /// plus the castle number, e.g. Castle2 is 7002.
        /// </summary>
        QuestBot_2_Castle2 = 7002,
        QuestBot_3_Castle3 = 7003,
        QuestBot_4_Castle4 = 7004,
        QuestBot_5_Castle5 = 7005,
        QuestBot_6_Castle6 = 7006,
        QuestBot_7_Castle7 = 7007,
        /// <summary>
        /// After Castle7 the QuestBot steps name missions instead of castles; values keep rising by
        /// one from 7008.
        /// </summary>
        QuestBot_8_Mission1_1_1 = 7008,
        /// <summary>
        /// This is the only Dialogues member with no DialogueIndex entry.
        /// DialogueIndex[Dialogues.QuestBot_9_Mission1_1_2] throws KeyNotFoundException, while
        /// TryGetValue returns false and leaves the action null.
        /// </summary>
        QuestBot_9_Mission1_1_2 = 7009,
        /// <summary>
        /// This member shares the QuestBot_9 prefix with 7009 but has a different full name, so
        /// both compile. Its DialogueIndex routine is Dialogue_QuestBot_9_Mission3.
        /// </summary>
        QuestBot_9_Mission3 = 7010,

        /// <summary>
        /// Event blocks share one five-step shape: world map, first wave, then random lines for
        /// battle start, defeat and victory.
        /// </summary>
        WolfEvent_1_WorldMap                = 8001,
        /// <summary>
        /// The event blocks share one shape, so step k of any of them is block * 1000 + k.
        /// WolfEvent_2_FirstWaveStart = 8 * 1000 + 2 = 8002.
        /// </summary>
        WolfEvent_2_FirstWaveStart          = 8002,
        /// <summary>
        /// In the event blocks only steps 3, 4 and 5 carry Random in their names. WorldMap and
        /// FirstWaveStart do not.
        /// </summary>
        WolfEvent_3_BattleStartRandom       = 8003,
        WolfEvent_4_PlayerDefeatRandom      = 8004,
        WolfEvent_5_PlayerVictoryRandom     = 8005,
        
        /// <summary>
        /// OrcEvent takes block 9. For example, OrcEvent_4_PlayerDefeatRandom = 9 * 1000 + 4 =
        /// 9004.
        /// </summary>
        OrcEvent_1_WorldMap                 = 9001,
        OrcEvent_2_FirstWaveStart           = 9002,
        OrcEvent_3_BattleStartRandom        = 9003,
        OrcEvent_4_PlayerDefeatRandom       = 9004,
        OrcEvent_5_PlayerVictoryRandom      = 9005,

        /// <summary>
        /// RobotEvent at 10001 is the first five-digit block. An enum's underlying type is int
        /// unless it says otherwise, so every value up to the largest, 31005, fits.
        /// </summary>
        RobotEvent_1_WorldMap               = 10001,
        RobotEvent_2_FirstWaveStart         = 10002,
        RobotEvent_3_BattleStartRandom      = 10003,
        RobotEvent_4_PlayerDefeatRandom     = 10004,
        RobotEvent_5_PlayerVictoryRandom    = 10005,

        /// <summary>
        /// DragonEvent takes block 11 and is unrelated in value to the KingDragon speaker block 6.
        /// </summary>
        DragonEvent_1_WorldMap              = 11001,
        DragonEvent_2_FirstWaveStart        = 11002,
        DragonEvent_3_BattleStartRandom     = 11003,
        DragonEvent_4_PlayerDefeatRandom    = 11004,
        DragonEvent_5_PlayerVictoryRandom   = 11005,

        /// <summary>
        /// VoidEvent takes block 12, values 12001 to 12005.
        /// </summary>
        VoidEvent_1_WorldMap                = 12001,
        VoidEvent_2_FirstWaveStart          = 12002,
        VoidEvent_3_BattleStartRandom       = 12003,
        VoidEvent_4_PlayerDefeatRandom      = 12004,
        VoidEvent_5_PlayerVictoryRandom     = 12005,

        /// <summary>
        /// BeastEvent takes block 13, the last event block before the Encounter blocks begin at 14.
        /// </summary>
        BeastEvent_1_WorldMap               = 13001,
        BeastEvent_2_FirstWaveStart         = 13002,
        BeastEvent_3_BattleStartRandom      = 13003,
        BeastEvent_4_PlayerDefeatRandom     = 13004,
        BeastEvent_5_PlayerVictoryRandom    = 13005,

        /// <summary>
        /// Within an Encounter block the low digit is only an ordinal, not a fixed step kind.
        /// Encounter_1 has a FirstHorde step, so its StartRandom is 14003. Encounter_2 has no
        /// FirstHorde, so its StartRandom is 15002. Code should compare whole members, not their
        /// last digit.
        /// </summary>
        Encounter_1_FirstStart              = 14001,
        /// <summary>
        /// FirstHorde appears only in Encounter_1 and Encounter_3. Those two blocks have five steps
        /// ending in Victory at step 5, and every later step number shifts by one compared with the
        /// four-step blocks.
        /// </summary>
        Encounter_1_FirstHorde              = 14002,
        Encounter_1_StartRandom             = 14003,
        Encounter_1_DefeatRandom            = 14004,
        Encounter_1_Victory                 = 14005,

        /// <summary>
        /// Encounter_2 has four steps, so its Victory is 15004 rather than 15005.
        /// </summary>
        Encounter_2_FirstStart              = 15001,
        Encounter_2_StartRandom             = 15002,
        Encounter_2_DefeatRandom            = 15003,
        Encounter_2_Victory                 = 15004,

        /// <summary>
        /// Encounter_3 repeats the five-step shape of Encounter_1, so its Victory is 16005.
        /// </summary>
        Encounter_3_FirstStart              = 16001,
        Encounter_3_FirstHorde              = 16002,
        Encounter_3_StartRandom             = 16003,
        Encounter_3_DefeatRandom            = 16004,
        Encounter_3_Victory                 = 16005,

        /// <summary>
        /// Encounters 4 to 9 all have the four-step shape FirstStart, StartRandom, DefeatRandom,
        /// Victory. For example, Encounter_4_Victory = 17 * 1000 + 4 = 17004.
        /// </summary>
        Encounter_4_FirstStart              = 17001,
        Encounter_4_StartRandom             = 17002,
        Encounter_4_DefeatRandom            = 17003,
        Encounter_4_Victory                 = 17004,

        /// <summary>
        /// For Encounters 1 to 12 the block number is the encounter number plus 13. Encounter_5 is
        /// 5 + 13 = 18, so its values start at 18001.
        /// </summary>
        Encounter_5_FirstStart              = 18001,
        Encounter_5_StartRandom             = 18002,
        Encounter_5_DefeatRandom            = 18003,
        Encounter_5_Victory                 = 18004,

        Encounter_6_FirstStart              = 19001,
        Encounter_6_StartRandom             = 19002,
        Encounter_6_DefeatRandom            = 19003,
        Encounter_6_Victory                 = 19004,

        Encounter_7_FirstStart              = 20001,
        Encounter_7_StartRandom             = 20002,
        Encounter_7_DefeatRandom            = 20003,
        Encounter_7_Victory                 = 20004,

        Encounter_8_FirstStart              = 21001,
        Encounter_8_StartRandom             = 21002,
        Encounter_8_DefeatRandom            = 21003,
        Encounter_8_Victory                 = 21004,

        Encounter_9_FirstStart              = 22001,
        Encounter_9_StartRandom             = 22002,
        Encounter_9_DefeatRandom            = 22003,
        Encounter_9_Victory                 = 22004,

        /// <summary>
        /// Encounter_10 goes back to a fifth step, but here step 5 is PostChestDrop after Victory
        /// at 23004. In Encounter_1 and Encounter_3, step 5 is Victory itself, so the digit 5 means
        /// different things in different blocks.
        /// </summary>
        Encounter_10_FirstStart             = 23001,
        Encounter_10_StartRandom            = 23002,
        Encounter_10_DefeatRandom           = 23003,
        Encounter_10_Victory                = 23004,
        /// <summary>
        /// PostChestDrop appears only in Encounter_10 (23005) and Encounter_11 (24005).
        /// </summary>
        Encounter_10_PostChestDrop          = 23005,

        /// <summary>
        /// Encounter_11 has the same five steps as Encounter_10, ending with PostChestDrop at
        /// 24005.
        /// </summary>
        Encounter_11_FirstStart             = 24001,
        Encounter_11_StartRandom            = 24002,
        Encounter_11_DefeatRandom           = 24003,
        Encounter_11_Victory                = 24004,
        Encounter_11_PostChestDrop          = 24005,

        /// <summary>
        /// Encounter_12 returns to four steps. It is the last encounter whose block is its number
        /// plus 13: 12 + 13 = 25.
        /// </summary>
        Encounter_12_FirstStart             = 25001,
        Encounter_12_StartRandom            = 25002,
        Encounter_12_DefeatRandom           = 25003,
        Encounter_12_Victory                = 25004,

        /// <summary>
        /// This Halloween block sits between Encounter_12 and Encounter_13 in value order. Ordering
        /// dialogues by numeric value therefore does not keep the Encounter blocks together.
        /// </summary>
        HalloweenEvent_1_WorldMap                = 26001,
        /// <summary>
        /// The Halloween block uses the same five-step event shape as WolfEvent, so
        /// HalloweenEvent_2_FirstWaveStart is 26 * 1000 + 2 = 26002.
        /// </summary>
        HalloweenEvent_2_FirstWaveStart          = 26002,
        HalloweenEvent_3_BattleStartRandom       = 26003,
        HalloweenEvent_4_PlayerDefeatRandom      = 26004,
        HalloweenEvent_5_PlayerVictoryRandom     = 26005,

        /// <summary>
        /// From Encounter_13 on, the block is the encounter number plus 14 because block 26 is
        /// taken. Encounter_13 is 13 + 14 = 27, so it starts at 27001 rather than 26001.
        /// </summary>
        Encounter_13_FirstStart              = 27001,
        Encounter_13_StartRandom             = 27002,
        Encounter_13_DefeatRandom            = 27003,
        Encounter_13_Victory                 = 27004,

        /// <summary>
        /// Encounter_14 takes block 14 + 14 = 28, values 28001 to 28004.
        /// </summary>
        Encounter_14_FirstStart              = 28001,
        Encounter_14_StartRandom             = 28002,
        Encounter_14_DefeatRandom            = 28003,
        Encounter_14_Victory                 = 28004,

        /// <summary>
        /// Encounter_15 takes block 15 + 14 = 29 and is the last Encounter block. Its Victory is
        /// 29004.
        /// </summary>
        Encounter_15_FirstStart              = 29001,
        Encounter_15_StartRandom             = 29002,
        Encounter_15_DefeatRandom            = 29003,
        Encounter_15_Victory                 = 29004,

        /// <summary>
        /// Watchtower values are 30001, 30002, 30004 and 30005; no member has the value 30003.
        /// </summary>
        WatchtowerTutorials_Mission1 = 30001,
        /// <summary>
        /// Watchtower steps are numbered by mission, so the low digit matches the mission number:
        /// Mission2 is 30002.
        /// </summary>
        WatchtowerTutorials_Mission2 = 30002,
        /// <summary>
        /// The names skip Mission3 just as the values skip 30003. Name and value stay in step here,
        /// unlike the QuestBot block.
        /// </summary>
        WatchtowerTutorials_Mission4 = 30004,
        WatchtowerTutorials_Mission5 = 30005,      

        /// <summary>
        /// PirateEvent is the highest block, 31, with the usual five event steps. A new block added
        /// after it would take 32001 onward without changing any existing value.
        /// </summary>
        PirateEvent_1_WorldMap = 31001,
        PirateEvent_2_FirstWaveStart = 31002,
        PirateEvent_3_BattleStartRandom = 31003,
        PirateEvent_4_PlayerDefeatRandom = 31004,
        /// <summary>
        /// C# allows the trailing comma after the last enum member, so a new member can be added
        /// below without editing this line.
        /// </summary>
        PirateEvent_5_PlayerVictoryRandom = 31005,
    }

    /// <summary>
    /// NONE is the default value (0), so a field of this type that is never assigned reads as NONE.
    /// </summary>
    public enum FriendRequestTypes
    {
        /// <summary>
        /// These members have no explicit values, so NONE is 0, CONTEXTUAL is 1 and MANUAL is 2.
        /// Unlike Dialogues, putting a new member anywhere but the end shifts the numbers of those
        /// after it.
        /// </summary>
        NONE,
        /// <summary>
        /// CONTEXTUAL has the implicit value 1.
        /// </summary>
        CONTEXTUAL,
        /// <summary>
        /// MANUAL has the implicit value 2, which is the highest value of this enum.
        /// </summary>
        MANUAL
    }

    /// <summary>
    /// The static constructor runs once, before the first use of any static member of Account. If
    /// any statement here throws, every later use of Account fails with
    /// TypeInitializationException. A duplicate key in DialogueIndex would cause this, because the
    /// collection initializer calls Add, which throws on a repeated key.
    /// </summary>
    static Account()
    {
        // Nothing has arrived yet at start-up; these flags are presumably set once the chat log,
        // inbox and gift chests are first received.
        HasReceivedChatLog = false;
        // The chat-inbox and gift-chest flags are cleared together with the chat-log flag, so all
        // three start in the same "not yet received" state.
        HasReceivedChatInbox = false;
        HasReceivedGiftChests = false;

        // Guid.Empty stands for "no pending confirmation". The same convention is used for the
        // other Guid fields below.
        finishTrainingConfirmationId = Guid.Empty;

        // Boost tracking starts idle: there is no active boost, the counter is zero and no target
        // id is set.
        isBoosting = false;
        // isBoosting, BoostTracker and BoostTrackerId are reset together, so code reading any one
        // of them at start-up sees a consistent idle state.
        BoostTracker = 0;
        BoostTrackerId = Guid.Empty;


        // A pending character destruction is tracked by a single id, with no slot or second id
        // beside it.
        destroyCharacterConfirmationId = Guid.Empty;
        // An equip confirmation needs three values: the character id, the item id and the item
        // slot. All three are reset together so none of them holds a leftover value.
        confirmEquip_CharacterId = Guid.Empty;
        // The item id is paired with the character id above and the slot set just below.
        confirmEquip_ItemId = Guid.Empty;
        // An item slot of -1 means no slot is selected. It cannot be confused with slot 0, which
        // is a real index.
        confirmEquip_ItemSlot = -1;
        // An unequip confirmation tracks only the character and the slot, with no item id, unlike
        // the equip confirmation.
        confirmUnequip_CharacterId = Guid.Empty;
        // The unequip slot uses the same -1 "no slot" marker as confirmEquip_ItemSlot.
        confirmUnequip_ItemSlot = -1;
        // This maps each dialogue to the parameterless static routine that plays it. Only the
        // values listed here have a routine. Looking up any other Dialogues value with the indexer
        // throws KeyNotFoundException, so lookups of values that may be absent should use
        // TryGetValue. Every key may appear only once; see the note on the static constructor. The
        // lines are grouped in the same order as the enum to make a missing or doubled entry easy
        // to spot.
        DialogueIndex = new Dictionary<Dialogues, Action>
        {
            { Dialogues.LordBot_1_Midmap        , Dialogue_LordBot_1_Midmap        },
            { Dialogues.LordBot_2_BattleStart   , Dialogue_LordBot_2_BattleStart   },
            { Dialogues.LordBot_3_MidBattle     , Dialogue_LordBot_3_MidBattle     },
            { Dialogues.LordBot_4_Defeated      , Dialogue_LordBot_4_Defeated      },
            { Dialogues.LordBot_5_PostChest     , Dialogue_LordBot_5_PostChest     },

            { Dialogues.Big_Chief_1_Midmap            , Dialogue_Big_Chief_1_Midmap       },
            { Dialogues.Big_Chief_2_BattleStart       , Dialogue_Big_Chief_2_BattleStart  },
            { Dialogues.Big_Chief_3_MidBattle         , Dialogue_Big_Chief_3_MidBattle    },
            { Dialogues.Big_Chief_4_Defeated          , Dialogue_Big_Chief_4_Defeated     },
            { Dialogues.Big_Chief_5_PostChest         , Dialogue_Big_Chief_5_PostChest    },
            { Dialogues.Big_Chief_6_MapEnter          , Dialogue_Big_Chief_6_MapEnter     },

            { Dialogues.Urmuk_1_Midmap          , Dialogue_Urmuk_1_Midmap       },
            { Dialogues.Urmuk_2_BattleStart     , Dialogue_Urmuk_2_BattleStart  },
            { Dialogues.Urmuk_3_MidBattle       , Dialogue_Urmuk_3_MidBattle    },
            { Dialogues.Urmuk_4_Defeated        , Dialogue_Urmuk_4_Defeated     },
            { Dialogues.Urmuk_5_PostChest       , Dialogue_Urmuk_5_PostChest    },
            { Dialogues.Urmuk_6_MapEnter        , Dialogue_Urmuk_6_MapEnter     },

            { Dialogues.Faceless_Knight_1_Midmap         , Dialogue_Faceless_Knight_1_Midmap       },
            { Dialogues.Faceless_Knight_2_BattleStart    , Dialogue_Faceless_Knight_2_BattleStart  },
            { Dialogues.Faceless_Knight_3_MidBattle      , Dialogue_Faceless_Knight_3_MidBattle    },
            { Dialogues.Faceless_Knight_4_Defeated       , Dialogue_Faceless_Knight_4_Defeated     },
            { Dialogues.Faceless_Knight_5_PostChest      , Dialogue_Faceless_Knight_5_PostChest    },
            { Dialogues.Faceless_Knight_6_MapEnter       , Dialogue_Faceless_Knight_6_MapEnter     },

            { Dialogues.Banditron_1_Midmap         , Dialogue_Banditron_1_Midmap       },
            { Dialogues.Banditron_2_BattleStart    , Dialogue_Banditron_2_BattleStart  },
            { Dialogues.Banditron_3_MidBattle      , Dialogue_Banditron_3_MidBattle    },
            { Dialogues.Banditron_4_Defeated       , Dialogue_Banditron_4_Defeated     },
            { Dialogues.Banditron_5_PostChest      , Dialogue_Banditron_5_PostChest    },
            { Dialogues.Banditron_6_MapEnter       , Dialogue_Banditron_6_MapEnter     },

            { Dialogues.KingDragon_1_Midmap         , Dialogue_KingDragon_1_Midmap       },
            { Dialogues.KingDragon_2_BattleStart    , Dialogue_KingDragon_2_BattleStart  },
            { Dialogues.KingDragon_3_MidBattle      , Dialogue_KingDragon_3_MidBattle    },
            { Dialogues.KingDragon_4_Defeated       , Dialogue_KingDragon_4_Defeated     },
            { Dialogues.KingDragon_5_PostChest      , Dialogue_KingDragon_5_PostChest    },
            { Dialogues.KingDragon_6_MapEnter       , Dialogue_KingDragon_6_MapEnter     },

            { Dialogues.QuestBot_1_Castle1          , Dialogue_QuestBot_1_Castle1       },
            { Dialogues.QuestBot_2_Castle2          , Dialogue_QuestBot_2_Castle2       },
            { Dialogues.QuestBot_3_Castle3          , Dialogue_QuestBot_3_Castle3       },
            { Dialogues.QuestBot_4_Castle4          , Dialogue_QuestBot_4_Castle4       },
            { Dialogues.QuestBot_5_Castle5          , Dialogue_QuestBot_5_Castle5       },
            { Dialogues.QuestBot_6_Castle6          , Dialogue_QuestBot_6_Castle6       },
            { Dialogues.QuestBot_7_Castle7          , Dialogue_QuestBot_7_Castle7       },
            { Dialogues.QuestBot_8_Mission1_1_1     , Dialogue_QuestBot_8_Mission1_1_1  },
            { Dialogues.QuestBot_9_Mission3         , Dialogue_QuestBot_9_Mission3      },

            { Dialogues.WolfEvent_1_WorldMap                , Dialogue_WolfEvent_1_WorldMap              },
            { Dialogues.WolfEvent_2_FirstWaveStart          , Dialogue_WolfEvent_2_FirstWaveStart        },
            { Dialogues.WolfEvent_3_BattleStartRandom       , Dialogue_WolfEvent_3_BattleStartRandom     },
            { Dialogues.WolfEvent_4_PlayerDefeatRandom      , Dialogue_WolfEvent_4_PlayerDefeatRandom    },
            { Dialogues.WolfEvent_5_PlayerVictoryRandom     , Dialogue_WolfEvent_5_PlayerVictoryRandom   },

            { Dialogues.OrcEvent_1_WorldMap                 , Dialogue_OrcEvent_1_WorldMap               },
            { Dialogues.OrcEvent_2_FirstWaveStart           , Dialogue_OrcEvent_2_FirstWaveStart         },
            { Dialogues.OrcEvent_3_BattleStartRandom        , Dialogue_OrcEvent_3_BattleStartRandom      },
            { Dialogues.OrcEvent_4_PlayerDefeatRandom       , Dialogue_OrcEvent_4_PlayerDefeatRandom     },
            { Dialogues.OrcEvent_5_PlayerVictoryRandom      , Dialogue_OrcEvent_5_PlayerVictoryRandom    },

            { Dialogues.RobotEvent_1_WorldMap               , Dialogue_RobotEvent_1_WorldMap             },
            { Dialogues.RobotEvent_2_FirstWaveStart         , Dialogue_RobotEvent_2_FirstWaveStart       },
            { Dialogues.RobotEvent_3_BattleStartRandom      , Dialogue_RobotEvent_3_BattleStartRandom    },
            { Dialogues.RobotEvent_4_PlayerDefeatRandom     , Dialogue_RobotEvent_4_PlayerDefeatRandom   },
            { Dialogues.RobotEvent_5_PlayerVictoryRandom    , Dialogue_RobotEvent_5_PlayerVictoryRandom  },

            { Dialogues.DragonEvent_1_WorldMap              , Dialogue_DragonEvent_1_WorldMap            },
            { Dialogues.DragonEvent_2_FirstWaveStart        , Dialogue_DragonEvent_2_FirstWaveStart      },
            { Dialogues.DragonEvent_3_BattleStartRandom     , Dialogue_DragonEvent_3_BattleStartRandom   },
            { Dialogues.DragonEvent_4_PlayerDefeatRandom    , Dialogue_DragonEvent_4_PlayerDefeatRandom  },
            { Dialogues.DragonEvent_5_PlayerVictoryRandom   , Dialogue_DragonEvent_5_PlayerVictoryRandom },

            { Dialogues.VoidEvent_1_WorldMap                , Dialogue_VoidEvent_1_WorldMap              },
            { Dialogues.VoidEvent_2_FirstWaveStart          , Dialogue_VoidEvent_2_FirstWaveStart        },
            { Dialogues.VoidEvent_3_BattleStartRandom       , Dialogue_VoidEvent_3_BattleStartRandom     },
            { Dialogues.VoidEvent_4_PlayerDefeatRandom      , Dialogue_VoidEvent_4_PlayerDefeatRandom    },
            { Dialogues.VoidEvent_5_PlayerVictoryRandom     , Dialogue_VoidEvent_5_PlayerVictoryRandom   },

            { Dialogues.BeastEvent_1_WorldMap               , Dialogue_BeastEvent_1_WorldMap             },
            { Dialogues.BeastEvent_2_FirstWaveStart         , Dialogue_BeastEvent_2_FirstWaveStart       },
            { Dialogues.BeastEvent_3_BattleStartRandom      , Dialogue_BeastEvent_3_BattleStartRandom    },
            { Dialogues.BeastEvent_4_PlayerDefeatRandom     , Dialogue_BeastEvent_4_PlayerDefeatRandom   },
            { Dialogues.BeastEvent_5_PlayerVictoryRandom    , Dialogue_BeastEvent_5_PlayerVictoryRandom  },

            { Dialogues.Encounter_1_FirstStart              , Dialogue_Encounter_1_FirstStart       },
            { Dialogues.Encounter_1_FirstHorde              , Dialogue_Encounter_1_FirstHorde       },
            { Dialogues.Encounter_1_StartRandom             , Dialogue_Encounter_1_StartRandom      },
            { Dialogues.Encounter_1_DefeatRandom            , Dialogue_Encounter_1_DefeatRandom     },
            { Dialogues.Encounter_1_Victory                 , Dialogue_Encounter_1_Victory          },

            { Dialogues.Encounter_2_FirstStart              , Dialogue_Encounter_2_FirstStart       },
            { Dialogues.Encounter_2_StartRandom             , Dialogue_Encounter_2_StartRandom      },
            { Dialogues.Encounter_2_DefeatRandom            , Dialogue_Encounter_2_DefeatRandom     },
            { Dialogues.Encounter_2_Victory                 , Dialogue_Encounter_2_Victory          },

            { Dialogues.Encounter_3_FirstStart              , Dialogue_Encounter_3_FirstStart       },
            { Dialogues.Encounter_3_FirstHorde              , Dialogue_Encounter_3_FirstHorde       },
            { Dialogues.Encounter_3_StartRandom             , Dialogue_Encounter_3_StartRandom      },
            { Dialogues.Encounter_3_DefeatRandom            , Dialogue_Encounter_3_DefeatRandom     },
            { Dialogues.Encounter_3_Victory                 , Dialogue_Encounter_3_Victory          },

            { Dialogues.Encounter_4_FirstStart              , Dialogue_Encounter_4_FirstStart       },
            { Dialogues.Encounter_4_StartRandom             , Dialogue_Encounter_4_StartRandom      },
            { Dialogues.Encounter_4_DefeatRandom            , Dialogue_Encounter_4_DefeatRandom     },
            { Dialogues.Encounter_4_Victory                 , Dialogue_Encounter_4_Victory          },

            { Dialogues.Encounter_5_FirstStart              , Dialogue_Encounter_5_FirstStart       },
            { Dialogues.Encounter_5_StartRandom             , Dialogue_Encounter_5_StartRandom      },
            { Dialogues.Encounter_5_DefeatRandom            , Dialogue_Encounter_5_DefeatRandom     },
            { Dialogues.Encounter_5_Victory                 , Dialogue_Encounter_5_Victory          },

            { Dialogues.Encounter_6_FirstStart              , Dialogue_Encounter_6_FirstStart       },
            { Dialogues.Encounter_6_StartRandom             , Dialogue_Encounter_6_StartRandom      },
            { Dialogues.Encounter_6_DefeatRandom            , Dialogue_Encounter_6_DefeatRandom     },
            { Dialogues.Encounter_6_Victory                 , Dialogue_Encounter_6_Victory          },

            { Dialogues.Encounter_7_FirstStart              , Dialogue_Encounter_7_FirstStart       },
            { Dialogues.Encounter_7_StartRandom             , Dialogue_Encounter_7_StartRandom      },
            { Dialogues.Encounter_7_DefeatRandom            , Dialogue_Encounter_7_DefeatRandom     },
            { Dialogues.Encounter_7_Victory                 , Dialogue_Encounter_7_Victory          },

            { Dialogues.Encounter_8_FirstStart              , Dialogue_Encounter_8_FirstStart       },
            { Dialogues.Encounter_8_StartRandom             , Dialogue_Encounter_8_StartRandom      },
            { Dialogues.Encounter_8_DefeatRandom            , Dialogue_Encounter_8_DefeatRandom     },
            { Dialogues.Encounter_8_Victory                 , Dialogue_Encounter_8_Victory          },

            { Dialogues.Encounter_9_FirstStart              , Dialogue_Encounter_9_FirstStart       },
            { Dialogues.Encounter_9_StartRandom             , Dialogue_Encounter_9_StartRandom      },
            { Dialogues.Encounter_9_DefeatRandom            , Dialogue_Encounter_9_DefeatRandom     },
            { Dialogues.Encounter_9_Victory                 , Dialogue_Encounter_9_Victory          },

            { Dialogues.Encounter_10_FirstStart              , Dialogue_Encounter_10_FirstStart       },
            { Dialogues.Encounter_10_StartRandom             , Dialogue_Encounter_10_StartRandom      },
            { Dialogues.Encounter_10_DefeatRandom            , Dialogue_Encounter_10_DefeatRandom     },
            { Dialogues.Encounter_10_Victory                 , Dialogue_Encounter_10_Victory          },
            { Dialogues.Encounter_10_PostChestDrop           , Dialogue_Encounter_10_PostChestDrop    },

            { Dialogues.Encounter_11_FirstStart              , Dialogue_Encounter_11_FirstStart       },
            { Dialogues.Encounter_11_StartRandom             , Dialogue_Encounter_11_StartRandom      },
            { Dialogues.Encounter_11_DefeatRandom            , Dialogue_Encounter_11_DefeatRandom     },
            { Dialogues.Encounter_11_Victory                 , Dialogue_Encounter_11_Victory          },
            { Dialogues.Encounter_11_PostChestDrop           , Dialogue_Encounter_11_PostChestDrop    },

            { Dialogues.Encounter_12_FirstStart              , Dialogue_Encounter_12_FirstStart       },
            { Dialogues.Encounter_12_StartRandom             , Dialogue_Encounter_12_StartRandom      },
            { Dialogues.Encounter_12_DefeatRandom            , Dialogue_Encounter_12_DefeatRandom     },
            { Dialogues.Encounter_12_Victory                 , Dialogue_Encounter_12_Victory          },

            { Dialogues.HalloweenEvent_1_WorldMap                , Dialogue_HalloweenEvent_1_WorldMap },
            { Dialogues.HalloweenEvent_2_FirstWaveStart          , Dialogue_HalloweenEvent_2_FirstWaveStart},
            { Dialogues.HalloweenEvent_3_BattleStartRandom       , Dialogue_HalloweenEvent_3_BattleStartRandom},
            { Dialogues.HalloweenEvent_4_PlayerDefeatRandom      , Dialogue_HalloweenEvent_4_PlayerDefeatRandom},
            { Dialogues.HalloweenEvent_5_PlayerVictoryRandom     , Dialogue_HalloweenEvent_5_PlayerVictoryRandom},

            { Dialogues.Encounter_13_FirstStart              , Dialogue_Encounter_13_FirstStart       },
            { Dialogues.Encounter_13_StartRandom             , Dialogue_Encounter_13_StartRandom      },
            { Dialogues.Encounter_13_DefeatRandom            , Dialogue_Encounter_13_DefeatRandom     },
            { Dialogues.Encounter_13_Victory                 , Dialogue_Encounter_13_Victory          },

            { Dialogues.Encounter_14_FirstStart              , Dialogue_Encounter_14_FirstStart       },
            { Dialogues.Encounter_14_StartRandom             , Dialogue_Encounter_14_StartRandom      },
            { Dialogues.Encounter_14_DefeatRandom            , Dialogue_Encounter_14_DefeatRandom     },
            { Dialogues.Encounter_14_Victory                 , Dialogue_Encounter_14_Victory          },

            { Dialogues.Encounter_15_FirstStart              , Dialogue_Encounter_15_FirstStart       },
            { Dialogues.Encounter_15_StartRandom             , Dialogue_Encounter_15_StartRandom      },
            { Dialogues.Encounter_15_DefeatRandom            , Dialogue_Encounter_15_DefeatRandom     },
            { Dialogues.Encounter_15_Victory                 , Dialogue_Encounter_15_Victory          },

            { Dialogues.WatchtowerTutorials_Mission1        , Dialogue_WatchtowerTutorials_Mission1     },
            { Dialogues.WatchtowerTutorials_Mission2        , Dialogue_WatchtowerTutorials_Mission2     },
            { Dialogues.WatchtowerTutorials_Mission4        , Dialogue_WatchtowerTutorials_Mission4     },
            { Dialogues.WatchtowerTutorials_Mission5        , Dialogue_WatchtowerTutorials_Mission5     },

            { Dialogues.PirateEvent_1_WorldMap                , Dialogue_PirateEvent_1_WorldMap              },
            { Dialogues.PirateEvent_2_FirstWaveStart          , Dialogue_PirateEvent_2_FirstWaveStart        },
            { Dialogues.PirateEvent_3_BattleStartRandom       , Dialogue_PirateEvent_3_BattleStartRandom     },
            { Dialogues.PirateEvent_4_PlayerDefeatRandom      , Dialogue_PirateEvent_4_PlayerDefeatRandom    },
            { Dialogues.PirateEvent_5_PlayerVictoryRandom     , Dialogue_PirateEvent_5_PlayerVictoryRandom   },
        };

        // A confirmation id of 0 and an amount of 0 mean no battle boost purchase is waiting for
        // confirmation.
        purchaseBattleBoostConfirmationId = 0;
        // This confirmation id is a number rather than a Guid, so its "none" marker is 0 instead
        // of Guid.Empty. The amount is cleared at the same time so no old quantity goes with it.
        purchaseBattleBoostConfirmationAmount = 0;
        // The success and failure callbacks start as null, so a caller must assign them before
        // invoking them.
        purchaseBattleBoostConfirmationSuccess = null;
        // If this field is a delegate type, invoking it while it is still null throws
        // NullReferenceException. The null-conditional form Invoke via ?. skips the call instead.
        purchaseBattleBoostConfirmationFailed = null;

        // No friend request is in progress when the program starts.
        ActiveFriendshipRequestType = FriendRequestTypes.NONE;
        // _fakeIdBase starts from 0 each run; it is not restored from saved state here.
        _fakeIdBase = 0;

        // These are the loading-screen tips. Each one is a complete sentence and can be shown on
        // its own. The array is created once and shared by every use.
        _tips = new string[]
            {
                "Press the Tab key to open the console. From there you can read logs of what you've done, view errors, and input commands.",
                "Type ListCommands into the console and press Enter to view a detailed list of all the available console commands and what they do.",
                "When reporting bugs, be sure to note the version number of the game at the bottom of the start menu.",
                "Use the Quick Bar panel on the right side of the screen to have quick access to important menus.",
                "The game will save your progress when you close your browser so no need to worry about losing anything between play sessions.",
                "Sometimes save files will be reset when major changes are made to the game. This is to keep people from playing the game with old data which may cause bugs that otherwise wouldn't exist.",
                "This game is a work in progress, any feedback is greatly appreciated!"
            };
    }

    /// <summary>
    /// WORLD is the default value (0) for any MapModes field that has not been assigned.
    /// </summary>
    public enum MapModes
    {
        /// <summary>
        /// As in FriendRequestTypes, these values are implicit: WORLD is 0, ZONE is 1 and RAID is
        /// 2.
        /// </summary>
        WORLD,
        /// <summary>
        /// ZONE has the implicit value 1. Putting a new member before it would renumber it and
        /// RAID.
        /// </summary>
        ZONE,
        /// <summary>
        /// RAID has the implicit value 2. Stored or compared integer values of MapModes depend on
        /// this member order staying as it is.
        /// </summary>
        RAID
    }
    
}
