/*
 * Builds and shows scripted character conversations. Each static method assembles an array of
 * CharacterDialogue entries and hands it to ModalCharacterDialogue.Show. Every entry pairs a
 * DialogueCharacters speaker, an array of text lines looked up by numeric id through
 * Localization.GetString, and a LEFT or RIGHT Alignment. Every call passes the shared
 * CachedCallback member and the flag true, so the modal receives whatever CachedCallback holds at
 * the moment the method runs; nothing here assigns it or keeps any other state. Boss methods play
 * fixed scripts, while the StartRandom and DefeatRandom methods build a list of candidates and
 * show one picked by MathUtils.GetRandomInt.
 */
using System.Collections.Generic;

using Debug = UnityEngine.Debug;

using TorlaNex.Network;
using System;
using Newtonsoft.Json.Linq;
using System.Linq;

public partial class Account
{
    /// <summary>
    /// Like every method here, this one is static and has no access modifier, which makes it
    /// private. It needs no Account instance and can be called only from code inside Account,
    /// including its other partial files.
    /// </summary>
    static void Dialogue_LordBot_1_Midmap() {
        // Two entries, both aligned RIGHT: Lord_Bot speaks ids 3433 and 3434, then the Priestess
        // speaks 3429, 3431 and 3435. The ids need not be consecutive or ascending, because each
        // GetString call is independent.
        ModalCharacterDialogue.Show (new CharacterDialogue[] { new CharacterDialogue(DialogueCharacters.Lord_Bot, new string[] { Localization.GetString(3433), Localization.GetString(3434) }, Alignment.RIGHT),
			new CharacterDialogue (DialogueCharacters.Priestess, new string[] { Localization.GetString (3429), Localization.GetString (3431), Localization.GetString (3435) }, Alignment.RIGHT) }, CachedCallback, true);
    }
    /// <summary>
    /// The Priestess entry comes first in the array and Lord_Bot second, the reverse of the Midmap
    /// script's order. The array order is the order in which the entries are handed to Show.
    /// </summary>
    static void Dialogue_LordBot_2_BattleStart() {
		// Alignment is set per entry rather than per character, so the two speakers take opposite
		// sides here: the Priestess on the RIGHT and Lord_Bot on the LEFT, each with three lines.
		ModalCharacterDialogue.Show (new CharacterDialogue[] { new CharacterDialogue(DialogueCharacters.Priestess, new string[] { Localization.GetString(3436), Localization.GetString(3437), Localization.GetString(3438) }, Alignment.RIGHT),
			new CharacterDialogue (DialogueCharacters.Lord_Bot, new string[] { Localization.GetString (3439), Localization.GetString (3440), Localization.GetString (3441) }, Alignment.LEFT) }, CachedCallback, true);
	}
    /// <summary>
    /// A script with a single speaker still has to be wrapped in a one-element CharacterDialogue
    /// array, because Show is always called with an array in this class.
    /// </summary>
    static void Dialogue_LordBot_3_MidBattle() {
		ModalCharacterDialogue.Show (new CharacterDialogue[] { new CharacterDialogue(DialogueCharacters.Lord_Bot, new string[] { Localization.GetString(3442), Localization.GetString(3443) }, Alignment.RIGHT) }, CachedCallback, true);
	}
    /// <summary>
    /// Only Lord_Bot speaks, with three lines on the LEFT. Moving him to the other side means
    /// editing only this entry's Alignment argument.
    /// </summary>
    static void Dialogue_LordBot_4_Defeated() {
		ModalCharacterDialogue.Show (new CharacterDialogue[] { new CharacterDialogue(DialogueCharacters.Lord_Bot, new string[] { Localization.GetString(3444), Localization.GetString(3445), Localization.GetString(3446) }, Alignment.LEFT) }, CachedCallback, true);
	}
    /// <summary>
    /// Every PostChest script has the Priestess speaking alone on the RIGHT. Here she has four
    /// lines, ids 3447 through 3450.
    /// </summary>
    static void Dialogue_LordBot_5_PostChest() {
        ModalCharacterDialogue.Show (new CharacterDialogue[] { new CharacterDialogue(DialogueCharacters.Priestess, new string[] { Localization.GetString(3447), Localization.GetString(3448), Localization.GetString(3449), Localization.GetString(3450) }, Alignment.RIGHT) }, CachedCallback, true);
    }
    /// <summary>
    /// This uses the same two-entry layout as the Lord_Bot Midmap script, but Big_Chief has three
    /// lines and the Priestess two, both on the RIGHT.
    /// </summary>
    static void Dialogue_Big_Chief_1_Midmap() {
		ModalCharacterDialogue.Show (new CharacterDialogue[] { new CharacterDialogue(DialogueCharacters.Big_Chief, new string[] { Localization.GetString    (3451), Localization.GetString(3452), Localization.GetString (3453) }, Alignment.RIGHT),
			new CharacterDialogue (DialogueCharacters.Priestess, new string[] { Localization.GetString (3454), Localization.GetString (3455) }, Alignment.RIGHT) }, CachedCallback, true);
	}
    /// <summary>
    /// Big_Chief opens on the LEFT with three lines and the Priestess answers on the RIGHT with
    /// two, matching the opposite-side pattern of the Lord_Bot battle start.
    /// </summary>
    static void Dialogue_Big_Chief_2_BattleStart() {
		ModalCharacterDialogue.Show (new CharacterDialogue[] { new CharacterDialogue(DialogueCharacters.Big_Chief, new string[] { Localization.GetString (3456), Localization.GetString (3457), Localization.GetString (3458) }, Alignment.LEFT),
			new CharacterDialogue (DialogueCharacters.Priestess, new string[] { Localization.GetString (3459), Localization.GetString (3460) }, Alignment.RIGHT) }, CachedCallback, true);
	}
    /// <summary>
    /// Each MidBattle script is a single entry for the boss alone with two lines on the RIGHT, as
    /// in this one.
    /// </summary>
    static void Dialogue_Big_Chief_3_MidBattle() {
		ModalCharacterDialogue.Show (new CharacterDialogue[] { new CharacterDialogue(DialogueCharacters.Big_Chief, new string[] { Localization.GetString (3461), Localization.GetString (3462) }, Alignment.RIGHT) }, CachedCallback, true);
	}
    /// <summary>
    /// This script, together with the Banditron and Faceless_Knight Midmap scripts, is one of only
    /// three with three entries. Big_Chief appears twice, first on the LEFT and then on the RIGHT
    /// with King_Dragon between, so one character can fill several entries with different sides.
    /// </summary>
    static void Dialogue_Big_Chief_4_Defeated() {
		ModalCharacterDialogue.Show (new CharacterDialogue[] { new CharacterDialogue(DialogueCharacters.Big_Chief, new string[] { Localization.GetString (3463), Localization.GetString (3464), Localization.GetString (3465) }, Alignment.LEFT),
			new CharacterDialogue (DialogueCharacters.King_Dragon, new string[] { Localization.GetString (3466), Localization.GetString (3467) }, Alignment.RIGHT),
			new CharacterDialogue (DialogueCharacters.Big_Chief, new string[] { Localization.GetString (3468), Localization.GetString (3469), Localization.GetString (3470) }, Alignment.RIGHT) }, CachedCallback, true);
	}
    /// <summary>
    /// The Priestess speaks four lines, ids 3471 through 3474, in the same single-entry form as
    /// every PostChest script.
    /// </summary>
    static void Dialogue_Big_Chief_5_PostChest() {
        ModalCharacterDialogue.Show (new CharacterDialogue[] { new CharacterDialogue(DialogueCharacters.Priestess, new string[] { Localization.GetString(3471), Localization.GetString(3472), Localization.GetString(3473), Localization.GetString(3474) }, Alignment.RIGHT) }, CachedCallback, true);
    }
    /// <summary>
    /// Every boss except Lord_Bot has a MapEnter script. For Big_Chief it is a two-entry exchange
    /// with the Priestess, both on the RIGHT.
    /// </summary>
    static void Dialogue_Big_Chief_6_MapEnter() {
		ModalCharacterDialogue.Show (new CharacterDialogue[] { new CharacterDialogue(DialogueCharacters.Big_Chief, new string[] { Localization.GetString (3475), Localization.GetString (3476) }, Alignment.RIGHT),
			new CharacterDialogue (DialogueCharacters.Priestess, new string[] { Localization.GetString (3477), Localization.GetString (3478) }, Alignment.RIGHT) }, CachedCallback, true);
	}
    /// <summary>
    /// Urmuk speaks two lines and the Priestess three, both on the RIGHT. Only the ids and the
    /// speaker constant differ from the other Midmap scripts.
    /// </summary>
    static void Dialogue_Urmuk_1_Midmap() {
		ModalCharacterDialogue.Show (new CharacterDialogue[] { new CharacterDialogue(DialogueCharacters.Urmuk, new string[] { Localization.GetString (3479), Localization.GetString (3480) }, Alignment.RIGHT),
			new CharacterDialogue (DialogueCharacters.Priestess, new string[] { Localization.GetString (3481), Localization.GetString (3482), Localization.GetString (3483) }, Alignment.RIGHT) }, CachedCallback, true);
	}
    /// <summary>
    /// Three lines each, boss on the LEFT and Priestess on the RIGHT. Editing the text means
    /// changing the string table entries for these ids, not this code.
    /// </summary>
    static void Dialogue_Urmuk_2_BattleStart() {
		ModalCharacterDialogue.Show (new CharacterDialogue[] { new CharacterDialogue(DialogueCharacters.Urmuk, new string[] { Localization.GetString (3484), Localization.GetString (3485), Localization.GetString (3486) }, Alignment.LEFT),
			new CharacterDialogue (DialogueCharacters.Priestess, new string[] { Localization.GetString (3487), Localization.GetString (3488), Localization.GetString (3489) }, Alignment.RIGHT) }, CachedCallback, true);
	}
    /// <summary>
    /// The single-entry MidBattle form again, with Urmuk alone and ids 3490 and 3491.
    /// </summary>
    static void Dialogue_Urmuk_3_MidBattle() {
		ModalCharacterDialogue.Show (new CharacterDialogue[] { new CharacterDialogue(DialogueCharacters.Urmuk, new string[] { Localization.GetString (3490), Localization.GetString (3491) }, Alignment.RIGHT) }, CachedCallback, true);
	}
    /// <summary>
    /// Urmuk alone on the LEFT with three lines, the same shape as the Lord_Bot and Big_Chief
    /// defeat scripts.
    /// </summary>
    static void Dialogue_Urmuk_4_Defeated() {
		ModalCharacterDialogue.Show (new CharacterDialogue[] { new CharacterDialogue(DialogueCharacters.Urmuk, new string[] { Localization.GetString (3492), Localization.GetString (3493), Localization.GetString (3494) }, Alignment.LEFT) }, CachedCallback, true);
	}
    /// <summary>
    /// Three Priestess lines instead of four. The line count comes only from the length of the
    /// string array, so the modal is given whatever number is listed.
    /// </summary>
    static void Dialogue_Urmuk_5_PostChest() {
        ModalCharacterDialogue.Show (new CharacterDialogue[] { new CharacterDialogue(DialogueCharacters.Priestess, new string[] { Localization.GetString(3495), Localization.GetString(3496), Localization.GetString(3497) }, Alignment.RIGHT) }, CachedCallback, true);
    }
    /// <summary>
    /// Unlike the Big_Chief MapEnter script, this one has no Priestess reply; Urmuk speaks three
    /// lines alone.
    /// </summary>
    static void Dialogue_Urmuk_6_MapEnter() {
		ModalCharacterDialogue.Show (new CharacterDialogue[] { new CharacterDialogue(DialogueCharacters.Urmuk, new string[] { Localization.GetString (3498), Localization.GetString (3499), Localization.GetString (3500) }, Alignment.RIGHT) }, CachedCallback, true);
	}
    /// <summary>
    /// One of the three three-entry scripts: Banditron, then King_Dragon, then the Priestess, each
    /// on the RIGHT, with three, two and three lines.
    /// </summary>
    static void Dialogue_Banditron_1_Midmap() {
		ModalCharacterDialogue.Show (new CharacterDialogue[] { new CharacterDialogue(DialogueCharacters.Banditron, new string[] { Localization.GetString (3501), Localization.GetString (3502), Localization.GetString (3503) }, Alignment.RIGHT),
			new CharacterDialogue (DialogueCharacters.King_Dragon, new string[] { Localization.GetString (3504), Localization.GetString (3505) }, Alignment.RIGHT),
			new CharacterDialogue (DialogueCharacters.Priestess, new string[] { Localization.GetString (3506), Localization.GetString (3507), Localization.GetString (3508) }, Alignment.RIGHT) }, CachedCallback, true);
	}
    /// <summary>
    /// Banditron opens on the LEFT with two lines and the Priestess follows on the RIGHT with
    /// three.
    /// </summary>
    static void Dialogue_Banditron_2_BattleStart() {
		ModalCharacterDialogue.Show (new CharacterDialogue[] { new CharacterDialogue(DialogueCharacters.Banditron, new string[] { Localization.GetString (3509), Localization.GetString (3510) }, Alignment.LEFT),
			new CharacterDialogue (DialogueCharacters.Priestess, new string[] { Localization.GetString (3511), Localization.GetString (3512), Localization.GetString (3513) }, Alignment.RIGHT) }, CachedCallback, true);
	}
    /// <summary>
    /// The single-entry MidBattle form, ids 3514 and 3515.
    /// </summary>
    static void Dialogue_Banditron_3_MidBattle() {
		ModalCharacterDialogue.Show (new CharacterDialogue[] { new CharacterDialogue(DialogueCharacters.Banditron, new string[] { Localization.GetString (3514), Localization.GetString (3515) }, Alignment.RIGHT) }, CachedCallback, true);
	}
    /// <summary>
    /// Banditron alone on the LEFT with three lines, ids 3516 through 3518.
    /// </summary>
    static void Dialogue_Banditron_4_Defeated() {
		ModalCharacterDialogue.Show (new CharacterDialogue[] { new CharacterDialogue(DialogueCharacters.Banditron, new string[] { Localization.GetString (3516), Localization.GetString (3517), Localization.GetString (3518) }, Alignment.LEFT) }, CachedCallback, true);
	}
    /// <summary>
    /// The standard single Priestess entry on the RIGHT, with three lines.
    /// </summary>
    static void Dialogue_Banditron_5_PostChest() {
        ModalCharacterDialogue.Show (new CharacterDialogue[] { new CharacterDialogue(DialogueCharacters.Priestess, new string[] { Localization.GetString(3519), Localization.GetString(3520), Localization.GetString(3521) }, Alignment.RIGHT) }, CachedCallback, true);
    }
    /// <summary>
    /// Banditron alone on the RIGHT with two lines, the shortest MapEnter script shown.
    /// </summary>
    static void Dialogue_Banditron_6_MapEnter() {
		ModalCharacterDialogue.Show (new CharacterDialogue[] { new CharacterDialogue(DialogueCharacters.Banditron, new string[] { Localization.GetString (3522), Localization.GetString (3523) }, Alignment.RIGHT) }, CachedCallback, true);
	}
    /// <summary>
    /// Three entries with the Priestess on the LEFT in the last one, although she speaks from the
    /// RIGHT in most scripts. The side follows each entry's Alignment argument, not the character.
    /// </summary>
    static void Dialogue_Faceless_Knight_1_Midmap() {
		ModalCharacterDialogue.Show (new CharacterDialogue[] { new CharacterDialogue(DialogueCharacters.Faceless_Knight, new string[] { Localization.GetString (3524), Localization.GetString (3525), Localization.GetString (3526) }, Alignment.RIGHT),
			new CharacterDialogue (DialogueCharacters.King_Dragon, new string[] { Localization.GetString (3527), Localization.GetString (3528), Localization.GetString (3529) }, Alignment.RIGHT),
			new CharacterDialogue (DialogueCharacters.Priestess, new string[] { Localization.GetString (3530), Localization.GetString (3531), Localization.GetString (3532) }, Alignment.LEFT) }, CachedCallback, true);
	}
    /// <summary>
    /// Both entries are aligned LEFT, so Faceless_Knight and the Priestess speak from the same side
    /// in this script.
    /// </summary>
    static void Dialogue_Faceless_Knight_2_BattleStart() {
		ModalCharacterDialogue.Show (new CharacterDialogue[] { new CharacterDialogue(DialogueCharacters.Faceless_Knight, new string[] { Localization.GetString (3533), Localization.GetString (3534), Localization.GetString (3535) }, Alignment.LEFT),
			new CharacterDialogue (DialogueCharacters.Priestess, new string[] { Localization.GetString (3536), Localization.GetString (3537) }, Alignment.LEFT) }, CachedCallback, true);
	}
    /// <summary>
    /// The single-entry MidBattle form, ids 3538 and 3539.
    /// </summary>
    static void Dialogue_Faceless_Knight_3_MidBattle() {
		ModalCharacterDialogue.Show (new CharacterDialogue[] { new CharacterDialogue(DialogueCharacters.Faceless_Knight, new string[] { Localization.GetString (3538), Localization.GetString (3539) }, Alignment.RIGHT) }, CachedCallback, true);
	}
    /// <summary>
    /// Faceless_Knight alone on the LEFT with three lines.
    /// </summary>
    static void Dialogue_Faceless_Knight_4_Defeated() {
		ModalCharacterDialogue.Show (new CharacterDialogue[] { new CharacterDialogue(DialogueCharacters.Faceless_Knight, new string[] { Localization.GetString (3540), Localization.GetString (3541), Localization.GetString (3542) }, Alignment.LEFT) }, CachedCallback, true);
	}
    /// <summary>
    /// The standard Priestess-only PostChest entry with three lines.
    /// </summary>
    static void Dialogue_Faceless_Knight_5_PostChest() {
        ModalCharacterDialogue.Show (new CharacterDialogue[] { new CharacterDialogue(DialogueCharacters.Priestess, new string[] { Localization.GetString(3543), Localization.GetString(3544), Localization.GetString(3545) }, Alignment.RIGHT) }, CachedCallback, true);
    }
    /// <summary>
    /// Faceless_Knight alone on the RIGHT with two lines.
    /// </summary>
    static void Dialogue_Faceless_Knight_6_MapEnter() {
		ModalCharacterDialogue.Show (new CharacterDialogue[] { new CharacterDialogue(DialogueCharacters.Faceless_Knight, new string[] { Localization.GetString (3546), Localization.GetString (3547) }, Alignment.RIGHT) }, CachedCallback, true);
	}
    /// <summary>
    /// King_Dragon speaks three lines on the RIGHT and the Priestess answers with two on the LEFT.
    /// </summary>
    static void Dialogue_KingDragon_1_Midmap() {
		ModalCharacterDialogue.Show (new CharacterDialogue[] { new CharacterDialogue(DialogueCharacters.King_Dragon, new string[] { Localization.GetString (3548), Localization.GetString (3549), Localization.GetString (3550) }, Alignment.RIGHT),
			new CharacterDialogue (DialogueCharacters.Priestess, new string[] { Localization.GetString (3551), Localization.GetString (3552) }, Alignment.LEFT) }, CachedCallback, true);
	}
    /// <summary>
    /// The Priestess leads with four lines and King_Dragon follows with three, both on the LEFT.
    /// This is the only BattleStart script whose first speaker is not the boss, apart from
    /// Lord_Bot's.
    /// </summary>
    static void Dialogue_KingDragon_2_BattleStart() {
		ModalCharacterDialogue.Show (new CharacterDialogue[] { new CharacterDialogue(DialogueCharacters.Priestess, new string[] { Localization.GetString (3553), Localization.GetString (3554), Localization.GetString (3555), Localization.GetString (3556) }, Alignment.LEFT),
			new CharacterDialogue (DialogueCharacters.King_Dragon, new string[] { Localization.GetString (3557), Localization.GetString (3558), Localization.GetString (3559) }, Alignment.LEFT) }, CachedCallback, true);
	}
    /// <summary>
    /// The single-entry MidBattle form, ids 3560 and 3561.
    /// </summary>
    static void Dialogue_KingDragon_3_MidBattle() {
		ModalCharacterDialogue.Show (new CharacterDialogue[] { new CharacterDialogue(DialogueCharacters.King_Dragon, new string[] { Localization.GetString (3560), Localization.GetString (3561) }, Alignment.RIGHT) }, CachedCallback, true);
	}
    /// <summary>
    /// This defeat script has four lines (3562 through 3565) where the other bosses' defeat scripts
    /// have three.
    /// </summary>
    static void Dialogue_KingDragon_4_Defeated() {
		ModalCharacterDialogue.Show (new CharacterDialogue[] { new CharacterDialogue(DialogueCharacters.King_Dragon, new string[] { Localization.GetString (3562), Localization.GetString (3563), Localization.GetString (3564), Localization.GetString (3565) }, Alignment.LEFT) }, CachedCallback, true);
	}
    /// <summary>
    /// The Priestess speaks four lines, ids 3566 through 3569.
    /// </summary>
    static void Dialogue_KingDragon_5_PostChest() {
        ModalCharacterDialogue.Show (new CharacterDialogue[] { new CharacterDialogue(DialogueCharacters.Priestess, new string[] { Localization.GetString(3566), Localization.GetString(3567), Localization.GetString(3568), Localization.GetString(3569) }, Alignment.RIGHT) }, CachedCallback, true);
    }
    /// <summary>
    /// King_Dragon alone on the RIGHT with three lines, ids 3570 through 3572.
    /// </summary>
    static void Dialogue_KingDragon_6_MapEnter() {
        ModalCharacterDialogue.Show (new CharacterDialogue[] { new CharacterDialogue(DialogueCharacters.King_Dragon, new string[] { Localization.GetString(3570), Localization.GetString(3571), Localization.GetString(3572) }, Alignment.RIGHT) }, CachedCallback, true);
    }
    /// <summary>
    /// The encounter scripts use QuestBot as their only speaker and always align it RIGHT. This is
    /// the fixed two-line opener, as opposed to the random openers below.
    /// </summary>
    static void Dialogue_Encounter_1_FirstStart() {
		ModalCharacterDialogue.Show (new CharacterDialogue[] { new CharacterDialogue(DialogueCharacters.QuestBot, new string[] { Localization.GetString (3573), Localization.GetString (3574) }, Alignment.RIGHT) }, CachedCallback, true);
	}
    /// <summary>
    /// A fixed two-line QuestBot message. Only encounters 1 and 3 define a FirstHorde script.
    /// </summary>
    static void Dialogue_Encounter_1_FirstHorde() {
		ModalCharacterDialogue.Show (new CharacterDialogue[] { new CharacterDialogue(DialogueCharacters.QuestBot, new string[] { Localization.GetString (3575), Localization.GetString (3576) }, Alignment.RIGHT) }, CachedCallback, true);
	}
    /// <summary>
    /// Each call rebuilds the whole candidate list, so Localization.GetString runs for every
    /// candidate, including the ones not shown. Here that is five lookups for four candidates.
    /// </summary>
    static void Dialogue_Encounter_1_StartRandom() {
        List<CharacterDialogue> possibilites = new List<CharacterDialogue>() {
			new CharacterDialogue(DialogueCharacters.QuestBot, new string[] { Localization.GetString (3577), Localization.GetString (3578) }, Alignment.RIGHT),
			new CharacterDialogue(DialogueCharacters.QuestBot, new string[] { Localization.GetString (3579) }, Alignment.RIGHT),
			new CharacterDialogue(DialogueCharacters.QuestBot, new string[] { Localization.GetString (3580) }, Alignment.RIGHT),
			new CharacterDialogue(DialogueCharacters.QuestBot, new string[] { Localization.GetString (3581) }, Alignment.RIGHT)
		};

		// The random index is used directly, so it stays in range only if GetRandomInt never
		// returns Count, as with an exclusive upper bound. With Count 4, a result of 0 shows ids
		// 3577 and 3578, and a result of 3 shows 3581. The chosen entry is wrapped in a new
		// one-element array for Show.
		ModalCharacterDialogue.Show (new CharacterDialogue[] { possibilites[MathUtils.GetRandomInt(0, possibilites.Count)] }, CachedCallback, true);
    }
    /// <summary>
    /// Five candidates with seven lookups in total (1+1+1+2+2). Candidates with two lines show both
    /// when picked.
    /// </summary>
    static void Dialogue_Encounter_1_DefeatRandom() {
        List<CharacterDialogue> possibilites = new List<CharacterDialogue>() {
			new CharacterDialogue(DialogueCharacters.QuestBot, new string[] { Localization.GetString (3582) }, Alignment.RIGHT),
			new CharacterDialogue(DialogueCharacters.QuestBot, new string[] { Localization.GetString (3583) }, Alignment.RIGHT),
			new CharacterDialogue(DialogueCharacters.QuestBot, new string[] { Localization.GetString (3584) }, Alignment.RIGHT),
			new CharacterDialogue(DialogueCharacters.QuestBot, new string[] { Localization.GetString (3585), Localization.GetString (3586) }, Alignment.RIGHT),
			new CharacterDialogue(DialogueCharacters.QuestBot, new string[] { Localization.GetString (3587), Localization.GetString (3588) }, Alignment.RIGHT)
		};

		// Count is 5 here, so valid indexes are 0 through 4. An index of 3 shows the pair 3585 and
		// 3586.
		ModalCharacterDialogue.Show (new CharacterDialogue[] { possibilites[MathUtils.GetRandomInt(0, possibilites.Count)] }, CachedCallback, true);
    }
    /// <summary>
    /// A fixed single-line QuestBot message with no random choice.
    /// </summary>
    static void Dialogue_Encounter_1_Victory() {
		ModalCharacterDialogue.Show (new CharacterDialogue[] { new CharacterDialogue(DialogueCharacters.QuestBot, new string[] { Localization.GetString (3589) }, Alignment.RIGHT) }, CachedCallback, true);
	}
    /// <summary>
    /// Encounter 2 has no FirstHorde script; its fixed opener is a single line, id 3590.
    /// </summary>
    static void Dialogue_Encounter_2_FirstStart() {
		ModalCharacterDialogue.Show (new CharacterDialogue[] { new CharacterDialogue(DialogueCharacters.QuestBot, new string[] { Localization.GetString (3590) }, Alignment.RIGHT) }, CachedCallback, true);
	}
    /// <summary>
    /// Three of the four candidates reuse ids from the encounter 1 random openers (3577/3578, 3580,
    /// 3581), and only 3594 is new. Editing those shared strings changes both encounters.
    /// </summary>
    static void Dialogue_Encounter_2_StartRandom() {
        List<CharacterDialogue> possibilites = new List<CharacterDialogue>() {
			new CharacterDialogue(DialogueCharacters.QuestBot, new string[] { Localization.GetString (3577), Localization.GetString (3578) }, Alignment.RIGHT),
			new CharacterDialogue(DialogueCharacters.QuestBot, new string[] { Localization.GetString (3580) }, Alignment.RIGHT),
			new CharacterDialogue(DialogueCharacters.QuestBot, new string[] { Localization.GetString (3594) }, Alignment.RIGHT),
			new CharacterDialogue(DialogueCharacters.QuestBot, new string[] { Localization.GetString (3581) }, Alignment.RIGHT)
		};

		ModalCharacterDialogue.Show (new CharacterDialogue[] { possibilites[MathUtils.GetRandomInt(0, possibilites.Count)] }, CachedCallback, true);
    }
    /// <summary>
    /// Only 3596 and 3597 are new here. The other three candidates (3584, the pair 3585/3586 and
    /// the pair 3587/3588) repeat entries from the encounter 1 defeat list.
    /// </summary>
    static void Dialogue_Encounter_2_DefeatRandom() {
        List<CharacterDialogue> possibilites = new List<CharacterDialogue>() {
			new CharacterDialogue(DialogueCharacters.QuestBot, new string[] { Localization.GetString (3596) }, Alignment.RIGHT),
			new CharacterDialogue(DialogueCharacters.QuestBot, new string[] { Localization.GetString (3597) }, Alignment.RIGHT),
			new CharacterDialogue(DialogueCharacters.QuestBot, new string[] { Localization.GetString (3584) }, Alignment.RIGHT),
			new CharacterDialogue(DialogueCharacters.QuestBot, new string[] { Localization.GetString (3585), Localization.GetString (3586) }, Alignment.RIGHT),
			new CharacterDialogue(DialogueCharacters.QuestBot, new string[] { Localization.GetString (3587), Localization.GetString (3588) }, Alignment.RIGHT)
		};

		// The index range is 0 through 4 for these five candidates.
		ModalCharacterDialogue.Show (new CharacterDialogue[] { possibilites[MathUtils.GetRandomInt(0, possibilites.Count)] }, CachedCallback, true);
    }
    /// <summary>
    /// A fixed single-line message, id 3603.
    /// </summary>
    static void Dialogue_Encounter_2_Victory() {
		ModalCharacterDialogue.Show (new CharacterDialogue[] { new CharacterDialogue(DialogueCharacters.QuestBot, new string[] { Localization.GetString (3603) }, Alignment.RIGHT) }, CachedCallback, true);
	}
    /// <summary>
    /// A fixed two-line opener, ids 3604 and 3605.
    /// </summary>
    static void Dialogue_Encounter_3_FirstStart() {
		ModalCharacterDialogue.Show (new CharacterDialogue[] { new CharacterDialogue(DialogueCharacters.QuestBot, new string[] { Localization.GetString (3604), Localization.GetString (3605) }, Alignment.RIGHT) }, CachedCallback, true);
	}
    /// <summary>
    /// The second FirstHorde script, with two lines, ids 3606 and 3607.
    /// </summary>
    static void Dialogue_Encounter_3_FirstHorde() {
		ModalCharacterDialogue.Show (new CharacterDialogue[] { new CharacterDialogue(DialogueCharacters.QuestBot, new string[] { Localization.GetString (3606), Localization.GetString (3607) }, Alignment.RIGHT) }, CachedCallback, true);
	}
    /// <summary>
    /// Three candidates, all with ids not used by any other encounter. The last candidate carries
    /// two lines.
    /// </summary>
    static void Dialogue_Encounter_3_StartRandom() {
        List<CharacterDialogue> possibilites = new List<CharacterDialogue>() {
			new CharacterDialogue(DialogueCharacters.QuestBot, new string[] { Localization.GetString (3608) }, Alignment.RIGHT),
			new CharacterDialogue(DialogueCharacters.QuestBot, new string[] { Localization.GetString (3609) }, Alignment.RIGHT),
			new CharacterDialogue(DialogueCharacters.QuestBot, new string[] { Localization.GetString (3610), Localization.GetString (3611) }, Alignment.RIGHT)
		};

		// Count is 3, so the index must be 0, 1 or 2. A result of 2 shows 3610 followed by 3611.
		ModalCharacterDialogue.Show (new CharacterDialogue[] { possibilites[MathUtils.GetRandomInt(0, possibilites.Count)] }, CachedCallback, true);
    }
    /// <summary>
    /// Four single-line candidates, ids 3612 through 3615, with one lookup each.
    /// </summary>
    static void Dialogue_Encounter_3_DefeatRandom() {
        List<CharacterDialogue> possibilites = new List<CharacterDialogue>() {
			new CharacterDialogue(DialogueCharacters.QuestBot, new string[] { Localization.GetString (3612) }, Alignment.RIGHT),
			new CharacterDialogue(DialogueCharacters.QuestBot, new string[] { Localization.GetString (3613) }, Alignment.RIGHT),
			new CharacterDialogue(DialogueCharacters.QuestBot, new string[] { Localization.GetString (3614) }, Alignment.RIGHT),
			new CharacterDialogue(DialogueCharacters.QuestBot, new string[] { Localization.GetString (3615) }, Alignment.RIGHT)
		};

		// With four candidates the valid index range is 0 to 3.
		ModalCharacterDialogue.Show (new CharacterDialogue[] { possibilites[MathUtils.GetRandomInt(0, possibilites.Count)] }, CachedCallback, true);
    }
    /// <summary>
    /// A fixed single-line message, id 3616.
    /// </summary>
    static void Dialogue_Encounter_3_Victory() {
        ModalCharacterDialogue.Show (new CharacterDialogue[] { new CharacterDialogue(DialogueCharacters.QuestBot, new string[] { Localization.GetString(3616) }, Alignment.RIGHT) }, CachedCallback, true);
	}
    /// <summary>
    /// A fixed two-line opener, ids 3617 and 3618.
    /// </summary>
    static void Dialogue_Encounter_4_FirstStart() {
		ModalCharacterDialogue.Show (new CharacterDialogue[] { new CharacterDialogue(DialogueCharacters.QuestBot, new string[] { Localization.GetString (3617), Localization.GetString (3618) }, Alignment.RIGHT) }, CachedCallback, true);
	}
    /// <summary>
    /// Four candidates, and the third one has two lines (3621 and 3622). The encounter 5 random
    /// opener builds exactly the same list.
    /// </summary>
    static void Dialogue_Encounter_4_StartRandom() {
        List<CharacterDialogue> possibilites = new List<CharacterDialogue>() {
			new CharacterDialogue(DialogueCharacters.QuestBot, new string[] { Localization.GetString (3619) }, Alignment.RIGHT),
			new CharacterDialogue(DialogueCharacters.QuestBot, new string[] { Localization.GetString (3620) }, Alignment.RIGHT),
			new CharacterDialogue(DialogueCharacters.QuestBot, new string[] { Localization.GetString (3621), Localization.GetString (3622) }, Alignment.RIGHT),
			new CharacterDialogue(DialogueCharacters.QuestBot, new string[] { Localization.GetString (3623) }, Alignment.RIGHT)
		};

		// The index range is 0 to 3. A result of 2 shows the two-line candidate.
		ModalCharacterDialogue.Show (new CharacterDialogue[] { possibilites[MathUtils.GetRandomInt(0, possibilites.Count)] }, CachedCallback, true);
    }
    /// <summary>
    /// Four candidates with five lookups in total. The last three reappear unchanged as the whole
    /// encounter 5 defeat list.
    /// </summary>
    static void Dialogue_Encounter_4_DefeatRandom() {
        List<CharacterDialogue> possibilites = new List<CharacterDialogue>() {
			new CharacterDialogue(DialogueCharacters.QuestBot, new string[] { Localization.GetString (3624) }, Alignment.RIGHT),
			new CharacterDialogue(DialogueCharacters.QuestBot, new string[] { Localization.GetString (3625) }, Alignment.RIGHT),
			new CharacterDialogue(DialogueCharacters.QuestBot, new string[] { Localization.GetString (3626) }, Alignment.RIGHT),
			new CharacterDialogue(DialogueCharacters.QuestBot, new string[] { Localization.GetString (3627), Localization.GetString (3628) }, Alignment.RIGHT)
		};

		// With four candidates GetRandomInt must return 0 to 3. An index of 0 shows 3624, which is
		// the one line encounter 5 does not reuse.
		ModalCharacterDialogue.Show (new CharacterDialogue[] { possibilites[MathUtils.GetRandomInt(0, possibilites.Count)] }, CachedCallback, true);
    }
    /// <summary>
    /// A fixed single-line message, id 3629.
    /// </summary>
    static void Dialogue_Encounter_4_Victory() {
        ModalCharacterDialogue.Show (new CharacterDialogue[] { new CharacterDialogue(DialogueCharacters.QuestBot, new string[] { Localization.GetString(3629) }, Alignment.RIGHT) }, CachedCallback, true);
	}
    /// <summary>
    /// A fixed two-line opener, ids 3630 and 3631.
    /// </summary>
    static void Dialogue_Encounter_5_FirstStart() {
		ModalCharacterDialogue.Show (new CharacterDialogue[] { new CharacterDialogue(DialogueCharacters.QuestBot, new string[] { Localization.GetString (3630), Localization.GetString (3631) }, Alignment.RIGHT) }, CachedCallback, true);
	}
    /// <summary>
    /// This list is identical to the encounter 4 random opener, entry for entry, so the two
    /// encounters give the same random choices.
    /// </summary>
    static void Dialogue_Encounter_5_StartRandom() {
        List<CharacterDialogue> possibilites = new List<CharacterDialogue>() {
			new CharacterDialogue(DialogueCharacters.QuestBot, new string[] { Localization.GetString (3619) }, Alignment.RIGHT),
			new CharacterDialogue(DialogueCharacters.QuestBot, new string[] { Localization.GetString (3620) }, Alignment.RIGHT),
			new CharacterDialogue(DialogueCharacters.QuestBot, new string[] { Localization.GetString (3621), Localization.GetString (3622) }, Alignment.RIGHT),
			new CharacterDialogue(DialogueCharacters.QuestBot, new string[] { Localization.GetString (3623) }, Alignment.RIGHT)
		};

		// Same range as encounter 4: Count 4, indexes 0 to 3.
		ModalCharacterDialogue.Show (new CharacterDialogue[] { possibilites[MathUtils.GetRandomInt(0, possibilites.Count)] }, CachedCallback, true);
    }
    /// <summary>
    /// Only three candidates, taken from encounter 4's defeat list without its first entry. The
    /// random pick therefore never shows 3624 here.
    /// </summary>
    static void Dialogue_Encounter_5_DefeatRandom() {
        List<CharacterDialogue> possibilites = new List<CharacterDialogue>() {
			new CharacterDialogue(DialogueCharacters.QuestBot, new string[] { Localization.GetString (3625) }, Alignment.RIGHT),
			new CharacterDialogue(DialogueCharacters.QuestBot, new string[] { Localization.GetString (3626) }, Alignment.RIGHT),
			new CharacterDialogue(DialogueCharacters.QuestBot, new string[] { Localization.GetString (3627), Localization.GetString (3628) }, Alignment.RIGHT)
		};

		// Count is 3, so valid indexes are 0 to 2. Index 2 shows the pair 3627 and 3628.
		ModalCharacterDialogue.Show (new CharacterDialogue[] { possibilites[MathUtils.GetRandomInt(0, possibilites.Count)] }, CachedCallback, true);
    }
    /// <summary>
    /// A fixed single-line message, id 3632.
    /// </summary>
    static void Dialogue_Encounter_5_Victory() {
        ModalCharacterDialogue.Show (new CharacterDialogue[] { new CharacterDialogue(DialogueCharacters.QuestBot, new string[] { Localization.GetString(3632) }, Alignment.RIGHT) }, CachedCallback, true);
    }
    /// <summary>
    /// The encounter 6 strings use ids from 4076 upward, apart from the 3400–3600 range used by
    /// everything above.
    /// </summary>
    static void Dialogue_Encounter_6_FirstStart() {
        ModalCharacterDialogue.Show (new CharacterDialogue[] { new CharacterDialogue(DialogueCharacters.QuestBot, new string[] { Localization.GetString(4076), Localization.GetString(4077) }, Alignment.RIGHT) }, CachedCallback, true);
    }
    /// <summary>
    /// Four candidates, three of them with two lines, for seven lookups per call. Encounter 6
    /// defines only this random opener and the fixed opener above.
    /// </summary>
    static void Dialogue_Encounter_6_StartRandom() {
        List<CharacterDialogue> possibilites = new List<CharacterDialogue>() {
            new CharacterDialogue(DialogueCharacters.QuestBot, new string[] { Localization.GetString(4078), Localization.GetString(4079) }, Alignment.RIGHT),
            new CharacterDialogue(DialogueCharacters.QuestBot, new string[] { Localization.GetString(4080), Localization.GetString(4081) }, Alignment.RIGHT),
            new CharacterDialogue(DialogueCharacters.QuestBot, new string[] { Localization.GetString(4082) }, Alignment.RIGHT),
            new CharacterDialogue(DialogueCharacters.QuestBot, new string[] { Localization.GetString(4083), Localization.GetString(4084) }, Alignment.RIGHT)
        };

        ModalCharacterDialogue.Show (new CharacterDialogue[] { possibilites[MathUtils.GetRandomInt(0, possibilites.Count)] }, CachedCallback, true);
    }
}
