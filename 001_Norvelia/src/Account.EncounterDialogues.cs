/*
 * Holds scripted dialogue scenes for encounters 6 to 15 and a run of QuestBot scenes, each a
 * parameterless static method that builds CharacterDialogue entries from numeric localization ids
 * and hands them to ModalCharacterDialogue.Show with CachedCallback and the flag true. Encounter 6
 * has DefeatRandom and Victory methods, encounters 7 to 15 add FirstStart and StartRandom, and
 * encounters 10 and 11 add PostChestDrop. Fixed scenes pass every entry they build. The Random
 * methods build a list of candidates and pass only one, chosen with MathUtils.GetRandomInt. No
 * method keeps state between calls; the only member they share is CachedCallback, which is read at
 * each call.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TorlaNex.MightAndMayhem.Client;
using TorlaNex.AppUtilities;

public partial class Account
{
	/// <summary>
	/// Picks one of five QuestBot entries and shows only that one. Each call therefore displays a
	/// single block of one or two lines rather than the whole list.
	/// </summary>
	static void Dialogue_Encounter_6_DefeatRandom()
	{
		// All five candidates, and every GetString lookup inside them, are rebuilt on each call
		// even though four are discarded. The third and fourth entries share their first id
		// (4087), so they open with the same line and differ only in the second.
		List<CharacterDialogue> characterDialogues = new List<CharacterDialogue>()
		{
			new CharacterDialogue
			(
				DialogueCharacters.QuestBot,
				new string[]
				{
					Localization.GetString(4085)
				},
				Alignment.RIGHT
			),
			new CharacterDialogue
			(
				DialogueCharacters.QuestBot,
				new string[]
				{
					Localization.GetString(4086)
				},
				Alignment.RIGHT
			),
			new CharacterDialogue
			(
				DialogueCharacters.QuestBot,
				new string[]
				{
					Localization.GetString(4087),
					Localization.GetString(4088)
				},
				Alignment.RIGHT
			),
			new CharacterDialogue
			(
				DialogueCharacters.QuestBot,
				new string[]
				{
					Localization.GetString(4087),
					Localization.GetString(4090)
				},
				Alignment.RIGHT
			),
			new CharacterDialogue
			(
				DialogueCharacters.QuestBot,
				new string[]
				{
					Localization.GetString(4091)
				},
				Alignment.RIGHT
			)
		};

		// The range 0 to Count goes to GetRandomInt and the result is used directly as a list
		// index, so it must come back below Count. With five entries, a result of 3 selects the
		// entry built from 4087 and 4090. The chosen entry is wrapped in a new one-element array
		// because Show takes an array of entries.
		ModalCharacterDialogue.Show
		(
			new CharacterDialogue[]
			{
				characterDialogues[MathUtils.GetRandomInt(0, characterDialogues.Count)],
			},
			CachedCallback,
			true
		);
	}

	/// <summary>
	/// Fixed victory scene for encounter 6: one QuestBot entry with two lines, with no random
	/// choice, so every call shows the same text.
	/// </summary>
	static void Dialogue_Encounter_6_Victory()
	{
		// Passes the same CachedCallback and true flag as every other method in this class part,
		// so a change in how Show treats them affects all of these scenes at once.
		ModalCharacterDialogue.Show
		(
			new CharacterDialogue[]
			{
				new CharacterDialogue
				(
					DialogueCharacters.QuestBot,
					new string[]
					{
						Localization.GetString(4092),
						Localization.GetString(4093)
					},
					Alignment.RIGHT
				)
			},
			CachedCallback,
			true
		);
	}

	/// <summary>
	/// Opening scene for encounter 7. The array holds one QuestBot entry of two lines; the trailing
	/// comma after the entry adds no element, since C# allows a trailing comma in initializers.
	/// </summary>
	static void Dialogue_Encounter_7_FirstStart()
	{
		ModalCharacterDialogue.Show
		(
			new CharacterDialogue[]
			{
				new CharacterDialogue
				(
					DialogueCharacters.QuestBot,
					new string[]
					{
						Localization.GetString(4094),
						Localization.GetString(4095),
					},
					Alignment.RIGHT
				),
			},
			CachedCallback,
			true
		);
	}

	/// <summary>
	/// Four candidates that mix two-line and one-line entries, so the length of what appears
	/// depends on the pick. For example, index 1 shows only the single line from 4098, while index
	/// 0 shows 4096 then 4097.
	/// </summary>
	static void Dialogue_Encounter_7_StartRandom()
	{
		List<CharacterDialogue> characterDialogues = new List<CharacterDialogue>()
		{
			new CharacterDialogue
			(
				DialogueCharacters.QuestBot,
				new string[]
				{
					Localization.GetString(4096),
					Localization.GetString(4097)
				},
				Alignment.RIGHT
			),
			new CharacterDialogue
			(
				DialogueCharacters.QuestBot,
				new string[]
				{
					Localization.GetString(4098)
				},
				Alignment.RIGHT
			),
			new CharacterDialogue
			(
				DialogueCharacters.QuestBot,
				new string[]
				{
					Localization.GetString(4099),
					Localization.GetString(4100)
				},
				Alignment.RIGHT
			),
			new CharacterDialogue
			(
				DialogueCharacters.QuestBot,
				new string[]
				{
					Localization.GetString(4101)
				},
				Alignment.RIGHT
			)
		};

		// Same selection step as the other Random methods. A list of four allows indices 0 to 3,
		// and the chosen entry is the only one passed on to Show.
		ModalCharacterDialogue.Show
		(
			new CharacterDialogue[]
			{
				characterDialogues[MathUtils.GetRandomInt(0, characterDialogues.Count)],
			},
			CachedCallback,
			true
		);
	}

	/// <summary>
	/// Four QuestBot defeat candidates: two with two lines each, then two with one line. A pick of
	/// 0 shows 4104 followed by 4105, and a pick of 3 shows only 4109.
	/// </summary>
	static void Dialogue_Encounter_7_DefeatRandom()
	{
		List<CharacterDialogue> characterDialogues = new List<CharacterDialogue>()
		{
			new CharacterDialogue
			(
				DialogueCharacters.QuestBot,
				new string[]
				{
					Localization.GetString(4104),
					Localization.GetString(4105)
				},
				Alignment.RIGHT
			),
			new CharacterDialogue
			(
				DialogueCharacters.QuestBot,
				new string[]
				{
					Localization.GetString(4106),
					Localization.GetString(4107)
				},
				Alignment.RIGHT
			),
			new CharacterDialogue
			(
				DialogueCharacters.QuestBot,
				new string[]
				{
					Localization.GetString(4108)
				},
				Alignment.RIGHT
			),
			new CharacterDialogue
			(
				DialogueCharacters.QuestBot,
				new string[]
				{
					Localization.GetString(4109)
				},
				Alignment.RIGHT
			)
		};

		ModalCharacterDialogue.Show
		(
			new CharacterDialogue[]
			{
				characterDialogues[MathUtils.GetRandomInt(0, characterDialogues.Count)],
			},
			CachedCallback,
			true
		);
	}

	/// <summary>
	/// Single-line victory message for encounter 7. It is right-aligned, as are all single-speaker
	/// scenes from encounter 6 through encounter 11.
	/// </summary>
	static void Dialogue_Encounter_7_Victory()
	{
		ModalCharacterDialogue.Show
		(
			new CharacterDialogue[]
			{
				new CharacterDialogue
				(
					DialogueCharacters.QuestBot,
					new string[]
					{
						Localization.GetString(4110),
					},
					Alignment.RIGHT
				)
			},
			CachedCallback,
			true
		);
	}

	/// <summary>
	/// Opening for encounter 8: two QuestBot lines kept in one entry, so both stay with the same
	/// speaker and side.
	/// </summary>
	static void Dialogue_Encounter_8_FirstStart()
	{
		ModalCharacterDialogue.Show
		(
			new CharacterDialogue[]
			{
				new CharacterDialogue
				(
					DialogueCharacters.QuestBot,
					new string[]
					{
						Localization.GetString(4111),
						Localization.GetString(4112)
					},
					Alignment.RIGHT
				),
			},
			CachedCallback,
			true
		);
	}

	/// <summary>
	/// Three candidates of two lines each. Because every entry has the same length, only the text
	/// changes between picks.
	/// </summary>
	static void Dialogue_Encounter_8_StartRandom()
	{
		List<CharacterDialogue> characterDialogues = new List<CharacterDialogue>()
		{
			new CharacterDialogue
			(
				DialogueCharacters.QuestBot,
				new string[]
				{
					Localization.GetString(4113),
					Localization.GetString(4114)
				},
				Alignment.RIGHT
			),
			new CharacterDialogue
			(
				DialogueCharacters.QuestBot,
				new string[]
				{
					Localization.GetString(4115),
					Localization.GetString(4116)
				},
				Alignment.RIGHT
			),
			new CharacterDialogue
			(
				DialogueCharacters.QuestBot,
				new string[]
				{
					Localization.GetString(4117),
					Localization.GetString(4118)
				},
				Alignment.RIGHT
			)
		};

		// With three entries GetRandomInt is asked for 0 to 3, and only 0, 1 and 2 are valid
		// indexes into this list.
		ModalCharacterDialogue.Show
		(
			new CharacterDialogue[]
			{
				characterDialogues[MathUtils.GetRandomInt(0, characterDialogues.Count)],
			},
			CachedCallback,
			true
		);
	}

	/// <summary>
	/// Five defeat candidates built in pairs that share their first line. Entries 1 and 2 both open
	/// with 4121, and entries 3 and 4 both open with 4125. A pick of 1 and a pick of 2 therefore
	/// start the same and differ only in the second line.
	/// </summary>
	static void Dialogue_Encounter_8_DefeatRandom()
	{
		List<CharacterDialogue> characterDialogues = new List<CharacterDialogue>()
		{
			new CharacterDialogue
			(
				DialogueCharacters.QuestBot,
				new string[]
				{
					Localization.GetString(4119),
					Localization.GetString(4120)
				},
				Alignment.RIGHT
			),
			new CharacterDialogue
			(
				DialogueCharacters.QuestBot,
				new string[]
				{
					Localization.GetString(4121),
					Localization.GetString(4122)
				},
				Alignment.RIGHT
			),
			new CharacterDialogue
			(
				DialogueCharacters.QuestBot,
				new string[]
				{
					Localization.GetString(4121),
					Localization.GetString(4124)
				},
				Alignment.RIGHT
			),
			new CharacterDialogue
			(
				DialogueCharacters.QuestBot,
				new string[]
				{
					Localization.GetString(4125),
					Localization.GetString(4126),
				},
				Alignment.RIGHT
			),
			new CharacterDialogue
			(
				DialogueCharacters.QuestBot,
				new string[]
				{
					Localization.GetString(4125),
					Localization.GetString(4128),
				},
				Alignment.RIGHT
			)
		};

		ModalCharacterDialogue.Show
		(
			new CharacterDialogue[]
			{
				characterDialogues[MathUtils.GetRandomInt(0, characterDialogues.Count)],
			},
			CachedCallback,
			true
		);
	}

	/// <summary>
	/// One-line victory scene for encounter 8, always the same entry.
	/// </summary>
	static void Dialogue_Encounter_8_Victory()
	{
		ModalCharacterDialogue.Show
		(
			new CharacterDialogue[]
			{
				new CharacterDialogue
				(
					DialogueCharacters.QuestBot,
					new string[]
					{
						Localization.GetString(4129)
					},
					Alignment.RIGHT
				)
			},
			CachedCallback,
			true
		);
	}

	/// <summary>
	/// Three-line opening for encounter 9, shown as one QuestBot entry so all three lines stay with
	/// the same speaker and alignment.
	/// </summary>
	static void Dialogue_Encounter_9_FirstStart()
	{
		ModalCharacterDialogue.Show
		(
			new CharacterDialogue[]
			{
				new CharacterDialogue
				(
					DialogueCharacters.QuestBot,
					new string[]
					{
						Localization.GetString(4130),
						Localization.GetString(4131),
						Localization.GetString(4132)
					},
					Alignment.RIGHT
				),
			},
			CachedCallback,
			true
		);
	}

	/// <summary>
	/// Three candidates: one two-line entry at index 0 and two single-line entries at indices 1 and
	/// 2. The trailing comma after the last entry adds nothing to the list.
	/// </summary>
	static void Dialogue_Encounter_9_StartRandom()
	{
		List<CharacterDialogue> characterDialogues = new List<CharacterDialogue>()
		{
			new CharacterDialogue
			(
				DialogueCharacters.QuestBot,
				new string[]
				{
					Localization.GetString(4133),
					Localization.GetString(4134)
				},
				Alignment.RIGHT
			),
			new CharacterDialogue
			(
				DialogueCharacters.QuestBot,
				new string[]
				{
					Localization.GetString(4135)
				},
				Alignment.RIGHT
			),
			new CharacterDialogue
			(
				DialogueCharacters.QuestBot,
				new string[]
				{
					Localization.GetString(4136)
				},
				Alignment.RIGHT
			),
		};

		ModalCharacterDialogue.Show
		(
			new CharacterDialogue[]
			{
				characterDialogues[MathUtils.GetRandomInt(0, characterDialogues.Count)],
			},
			CachedCallback,
			true
		);
	}

	/// <summary>
	/// Five candidates. The first has a single line and the other four have two lines each, so
	/// index 0 is the only short pick.
	/// </summary>
	static void Dialogue_Encounter_9_DefeatRandom()
	{
		List<CharacterDialogue> characterDialogues = new List<CharacterDialogue>()
		{
			new CharacterDialogue
			(
				DialogueCharacters.QuestBot,
				new string[]
				{
					Localization.GetString(4137)
				},
				Alignment.RIGHT
			),
			new CharacterDialogue
			(
				DialogueCharacters.QuestBot,
				new string[]
				{
					Localization.GetString(4139),
					Localization.GetString(4140)
				},
				Alignment.RIGHT
			),
			new CharacterDialogue
			(
				DialogueCharacters.QuestBot,
				new string[]
				{
					Localization.GetString(4141),
					Localization.GetString(4142)
				},
				Alignment.RIGHT
			),
			new CharacterDialogue
			(
				DialogueCharacters.QuestBot,
				new string[]
				{
					Localization.GetString(4143),
					Localization.GetString(4144),
				},
				Alignment.RIGHT
			),
			new CharacterDialogue
			(
				DialogueCharacters.QuestBot,
				new string[]
				{
					Localization.GetString(4145),
					Localization.GetString(4146),
				},
				Alignment.RIGHT
			),
		};

		ModalCharacterDialogue.Show
		(
			new CharacterDialogue[]
			{
				characterDialogues[MathUtils.GetRandomInt(0, characterDialogues.Count)],
			},
			CachedCallback,
			true
		);
	}

	/// <summary>
	/// Victory scene for encounter 9: one QuestBot entry of two lines, passed as the only element
	/// of the array.
	/// </summary>
	static void Dialogue_Encounter_9_Victory()
	{
		ModalCharacterDialogue.Show
		(
			new CharacterDialogue[]
			{
				new CharacterDialogue
				(
					DialogueCharacters.QuestBot,
					new string[]
					{
						Localization.GetString(4147),
						Localization.GetString(4148),
					},
					Alignment.RIGHT
				)
			},
			CachedCallback,
			true
		);
	}

	/// <summary>
	/// Three-line opening for encounter 10, in the same single-entry, right-aligned form as the
	/// other openings up to encounter 11.
	/// </summary>
	static void Dialogue_Encounter_10_FirstStart()
	{
		ModalCharacterDialogue.Show
		(
			new CharacterDialogue[]
			{
				new CharacterDialogue
				(
					DialogueCharacters.QuestBot,
					new string[]
					{
						Localization.GetString(4149),
						Localization.GetString(4150),
						Localization.GetString(4151)
					},
					Alignment.RIGHT
				)
			},
			CachedCallback,
			true
		);
	}

	/// <summary>
	/// All four candidates are single lines, so each pick shows exactly one string.
	/// </summary>
	static void Dialogue_Encounter_10_StartRandom()
	{
		List<CharacterDialogue> characterDialogues = new List<CharacterDialogue>()
		{
			new CharacterDialogue
			(
				DialogueCharacters.QuestBot,
				new string[]
				{
					Localization.GetString(4152)
				},
				Alignment.RIGHT
			),
			new CharacterDialogue
			(
				DialogueCharacters.QuestBot,
				new string[]
				{
					Localization.GetString(4153)
				},
				Alignment.RIGHT
			),
			new CharacterDialogue
			(
				DialogueCharacters.QuestBot,
				new string[]
				{
					Localization.GetString(4154)
				},
				Alignment.RIGHT
			),
			new CharacterDialogue
			(
				DialogueCharacters.QuestBot,
				new string[]
				{
					Localization.GetString(4155)
				},
				Alignment.RIGHT
			),
		};

		// A result of 0 shows 4152 and a result of 3 shows 4155. Nothing outside 0 to 3 is a valid
		// index into this list.
		ModalCharacterDialogue.Show
		(
			new CharacterDialogue[]
			{
				characterDialogues[MathUtils.GetRandomInt(0, characterDialogues.Count)],
			},
			CachedCallback,
			true
		);
	}

	/// <summary>
	/// Five defeat candidates, four with one line and one with two lines (index 3: 4159 then 4160).
	/// </summary>
	static void Dialogue_Encounter_10_DefeatRandom()
	{
		List<CharacterDialogue> characterDialogues = new List<CharacterDialogue>()
		{
			new CharacterDialogue
			(
				DialogueCharacters.QuestBot,
				new string[]
				{
					Localization.GetString(4156)
				},
				Alignment.RIGHT
			),
			new CharacterDialogue
			(
				DialogueCharacters.QuestBot,
				new string[]
				{
					Localization.GetString(4157)
				},
				Alignment.RIGHT
			),
			new CharacterDialogue
			(
				DialogueCharacters.QuestBot,
				new string[]
				{
					Localization.GetString(4158)
				},
				Alignment.RIGHT
			),
			new CharacterDialogue
			(
				DialogueCharacters.QuestBot,
				new string[]
				{
					Localization.GetString(4159),
					Localization.GetString(4160),
				},
				Alignment.RIGHT
			),
			new CharacterDialogue
			(
				DialogueCharacters.QuestBot,
				new string[]
				{
					Localization.GetString(4161)
				},
				Alignment.RIGHT
			)
		};

		ModalCharacterDialogue.Show
		(
			new CharacterDialogue[]
			{
				characterDialogues[MathUtils.GetRandomInt(0, characterDialogues.Count)],
			},
			CachedCallback,
			true
		);
	}

	/// <summary>
	/// Two-line victory for encounter 10, shown before or apart from the chest scene that follows
	/// in this class part; the two are separate calls to Show.
	/// </summary>
	static void Dialogue_Encounter_10_Victory()
	{
		ModalCharacterDialogue.Show
		(
			new CharacterDialogue[]
			{
				new CharacterDialogue
				(
					DialogueCharacters.QuestBot,
					new string[]
					{
						Localization.GetString(4162),
						Localization.GetString(4163)
					},
					Alignment.RIGHT
				),
			},
			CachedCallback,
			true
		);
	}

	/// <summary>
	/// Two speakers in one sequence: QuestBot on the left with three lines, then QuestMagBot on the
	/// right with two. Both entries go to Show together, unlike the Random methods, which pass one.
	/// </summary>
	static void Dialogue_Encounter_10_PostChestDrop()
	{
		// Builds the same two entries, with the same ids and the same sides, as
		// Dialogue_Encounter_11_PostChestDrop, so the two methods show identical scenes.
		ModalCharacterDialogue.Show
		(
			new CharacterDialogue[]
			{
				new CharacterDialogue
				(
					DialogueCharacters.QuestBot,
					new string[]
					{
						Localization.GetString(4164),
						Localization.GetString(4165),
						Localization.GetString(4166)
					},
					Alignment.LEFT
				),
				new CharacterDialogue
				(
					DialogueCharacters.QuestMagBot,
					new string[]
					{
						Localization.GetString(4167),
						Localization.GetString(4168)
					},
					Alignment.RIGHT
				),
			},
			CachedCallback,
			true
		);
	}

	/// <summary>
	/// Opening for encounter 11: one QuestBot entry of two lines, right-aligned.
	/// </summary>
	static void Dialogue_Encounter_11_FirstStart()
	{
		ModalCharacterDialogue.Show
		(
			new CharacterDialogue[]
			{
				new CharacterDialogue
				(
					DialogueCharacters.QuestBot,
					new string[]
					{
						Localization.GetString(4169),
						Localization.GetString(4170)
					},
					Alignment.RIGHT
				),
			},
			CachedCallback,
			true
		);
	}

	/// <summary>
	/// Five candidates: three of two lines, then two of one line. The last entry uses id 4138. Each
	/// id is looked up on its own, so the ids within a list do not have to run in sequence.
	/// </summary>
	static void Dialogue_Encounter_11_StartRandom()
	{
		List<CharacterDialogue> characterDialogues = new List<CharacterDialogue>()
		{
			new CharacterDialogue
			(
				DialogueCharacters.QuestBot,
				new string[]
				{
					Localization.GetString(4171),
					Localization.GetString(4172)
				},
				Alignment.RIGHT
			),
			new CharacterDialogue
			(
				DialogueCharacters.QuestBot,
				new string[]
				{
					Localization.GetString(4173),
					Localization.GetString(4174)
				},
				Alignment.RIGHT
			),
			new CharacterDialogue
			(
				DialogueCharacters.QuestBot,
				new string[]
				{
					Localization.GetString(4175),
					Localization.GetString(4176)
				},
				Alignment.RIGHT
			),
			new CharacterDialogue
			(
				DialogueCharacters.QuestBot,
				new string[]
				{
					Localization.GetString(4177)
				},
				Alignment.RIGHT
			),
			new CharacterDialogue
			(
				DialogueCharacters.QuestBot,
				new string[]
				{
					Localization.GetString(4138)
				},
				Alignment.RIGHT
			),
		};

		// With five candidates the valid picks are 0 to 4. A pick of 4 shows the single line for
		// 4138.
		ModalCharacterDialogue.Show
		(
			new CharacterDialogue[]
			{
				characterDialogues[MathUtils.GetRandomInt(0, characterDialogues.Count)],
			},
			CachedCallback,
			true
		);
	}

	/// <summary>
	/// Four defeat candidates. Only index 1 has two lines (4180, 4181); the other three show one
	/// line each.
	/// </summary>
	static void Dialogue_Encounter_11_DefeatRandom()
	{
		List<CharacterDialogue> characterDialogues = new List<CharacterDialogue>()
		{
			new CharacterDialogue
			(
				DialogueCharacters.QuestBot,
				new string[]
				{
					Localization.GetString(4179)
				},
				Alignment.RIGHT
			),
			new CharacterDialogue
			(
				DialogueCharacters.QuestBot,
				new string[]
				{
					Localization.GetString(4180),
					Localization.GetString(4181)
				},
				Alignment.RIGHT
			),
			new CharacterDialogue
			(
				DialogueCharacters.QuestBot,
				new string[]
				{
					Localization.GetString(4182)
				},
				Alignment.RIGHT
			),
			new CharacterDialogue
			(
				DialogueCharacters.QuestBot,
				new string[]
				{
					Localization.GetString(4183)
				},
				Alignment.RIGHT
			),
		};

		ModalCharacterDialogue.Show
		(
			new CharacterDialogue[]
			{
				characterDialogues[MathUtils.GetRandomInt(0, characterDialogues.Count)],
			},
			CachedCallback,
			true
		);
	}

	/// <summary>
	/// Two-line victory for encounter 11, built fresh on each call like every scene here.
	/// </summary>
	static void Dialogue_Encounter_11_Victory()
	{
		ModalCharacterDialogue.Show
		(
			new CharacterDialogue[]
			{
				new CharacterDialogue
				(
					DialogueCharacters.QuestBot,
					new string[]
					{
						Localization.GetString(4184),
						Localization.GetString(4185),
					},
					Alignment.RIGHT
				),
			},
			CachedCallback,
			true
		);
	}

	/// <summary>
	/// Shown for encounter 11's chest drop, with QuestBot on the left and then QuestMagBot on the
	/// right. It matches the encounter 10 chest scene entry for entry, so changing one leaves the
	/// two scenes different.
	/// </summary>
	static void Dialogue_Encounter_11_PostChestDrop()
	{
		ModalCharacterDialogue.Show
		(
			new CharacterDialogue[]
			{
				new CharacterDialogue
				(
					DialogueCharacters.QuestBot,
					new string[]
					{
						Localization.GetString(4164),
						Localization.GetString(4165),
						Localization.GetString(4166)
					},
					Alignment.LEFT
				),
				new CharacterDialogue
				(
					DialogueCharacters.QuestMagBot,
					new string[]
					{
						Localization.GetString(4167),
						Localization.GetString(4168)
					},
					Alignment.RIGHT
				),
			},
			CachedCallback,
			true
		);
	}

	/// <summary>
	/// In encounter 12 the opening, start and defeat scenes use QuestMagBot instead of QuestBot as
	/// the speaker. The side stays right.
	/// </summary>
	static void Dialogue_Encounter_12_FirstStart()
	{
		ModalCharacterDialogue.Show
		(
			new CharacterDialogue[]
			{
				new CharacterDialogue
				(
					DialogueCharacters.QuestMagBot,
					new string[]
					{
						Localization.GetString(4186),
						Localization.GetString(4187)
					},
					Alignment.RIGHT
				),
			},
			CachedCallback,
			true
		);
	}

	/// <summary>
	/// Three single-line QuestMagBot candidates; indices 0 to 2 map to 4188, 4189 and 4190.
	/// </summary>
	static void Dialogue_Encounter_12_StartRandom()
	{
		List<CharacterDialogue> characterDialogues = new List<CharacterDialogue>()
		{
			new CharacterDialogue
			(
				DialogueCharacters.QuestMagBot,
				new string[]
				{
					Localization.GetString(4188)
				},
				Alignment.RIGHT
			),
			new CharacterDialogue
			(
				DialogueCharacters.QuestMagBot,
				new string[]
				{
					Localization.GetString(4189)
				},
				Alignment.RIGHT
			),
			new CharacterDialogue
			(
				DialogueCharacters.QuestMagBot,
				new string[]
				{
					Localization.GetString(4190)
				},
				Alignment.RIGHT
			),
		};

		ModalCharacterDialogue.Show
		(
			new CharacterDialogue[]
			{
				characterDialogues[MathUtils.GetRandomInt(0, characterDialogues.Count)],
			},
			CachedCallback,
			true
		);
	}

	/// <summary>
	/// Three single-line QuestMagBot defeat candidates. Because every entry is one line long, each
	/// call shows exactly one string.
	/// </summary>
	static void Dialogue_Encounter_12_DefeatRandom()
	{
		List<CharacterDialogue> characterDialogues = new List<CharacterDialogue>()
		{
			new CharacterDialogue
			(
				DialogueCharacters.QuestMagBot,
				new string[]
				{
					Localization.GetString(4191)
				},
				Alignment.RIGHT
			),
			new CharacterDialogue
			(
				DialogueCharacters.QuestMagBot,
				new string[]
				{
					Localization.GetString(4192)
				},
				Alignment.RIGHT
			),
			new CharacterDialogue
			(
				DialogueCharacters.QuestMagBot,
				new string[]
				{
					Localization.GetString(4193)
				},
				Alignment.RIGHT
			),
		};

		ModalCharacterDialogue.Show
		(
			new CharacterDialogue[]
			{
				characterDialogues[MathUtils.GetRandomInt(0, characterDialogues.Count)],
			},
			CachedCallback,
			true
		);
	}

	/// <summary>
	/// Two-speaker victory: QuestMagBot on the left with one line, then QuestBot on the right with
	/// four. They are passed to Show in that array order.
	/// </summary>
	static void Dialogue_Encounter_12_Victory()
	{
		ModalCharacterDialogue.Show
		(
			new CharacterDialogue[]
			{
				new CharacterDialogue
				(
					DialogueCharacters.QuestMagBot,
					new string[]
					{
						Localization.GetString(4194),
					},
					Alignment.LEFT
				),
				new CharacterDialogue
				(
					DialogueCharacters.QuestBot,
					new string[]
					{
						Localization.GetString(4195),
						Localization.GetString(4196),
						Localization.GetString(4197),
						Localization.GetString(4198)
					},
					Alignment.RIGHT
				),
			},
			CachedCallback,
			true
		);
	}

	/// <summary>
	/// Dracula opens on the right with three lines and QuestBot replies on the left with two.
	/// QuestBot takes the left side here, as it does in the chest scenes.
	/// </summary>
	static void Dialogue_Encounter_13_FirstStart()
	{
		ModalCharacterDialogue.Show
		(
			new CharacterDialogue[]
			{
				new CharacterDialogue
				(
					DialogueCharacters.Dracula,
					new string[]
					{
						Localization.GetString(4199),
						Localization.GetString(4200),
						Localization.GetString(4201)
					},
					Alignment.RIGHT
				),
				new CharacterDialogue
				(
					DialogueCharacters.QuestBot,
					new string[]
					{
						Localization.GetString(4202),
						Localization.GetString(4203)
					},
					Alignment.LEFT
				),
			},
			CachedCallback,
			true
		);
	}

	/// <summary>
	/// Four candidates from two speakers, all on the right: indices 0 and 1 are Dracula and indices
	/// 2 and 3 are QuestBot. Only one entry is passed, so a call shows a single speaker and never
	/// an exchange.
	/// </summary>
	static void Dialogue_Encounter_13_StartRandom()
	{
		List<CharacterDialogue> characterDialogues = new List<CharacterDialogue>()
		{
			new CharacterDialogue
			(
				DialogueCharacters.Dracula,
				new string[]
				{
					Localization.GetString(4204),
					Localization.GetString(4205),
					Localization.GetString(4206)
				},
				Alignment.RIGHT
			),
			new CharacterDialogue
			(
				DialogueCharacters.Dracula,
				new string[]
				{
					Localization.GetString(4207),
					Localization.GetString(4208)
				},
				Alignment.RIGHT
			),
			new CharacterDialogue
			(
				DialogueCharacters.QuestBot,
				new string[]
				{
					Localization.GetString(4209),
					Localization.GetString(4210)
				},
				Alignment.RIGHT
			),
			new CharacterDialogue
			(
				DialogueCharacters.QuestBot,
				new string[]
				{
					Localization.GetString(4211),
					Localization.GetString(4212)
				},
				Alignment.RIGHT
			),
		};

		// A pick of 0 shows Dracula's three lines, 4204 to 4206. A pick of 3 shows QuestBot's 4211
		// and 4212.
		ModalCharacterDialogue.Show
		(
			new CharacterDialogue[]
			{
				characterDialogues[MathUtils.GetRandomInt(0, characterDialogues.Count)],
			},
			CachedCallback,
			true
		);
	}

	/// <summary>
	/// Five candidates: two from Dracula and three from QuestBot. The speaker shown depends on the
	/// random index: 0 or 1 gives Dracula, and 2 to 4 gives QuestBot.
	/// </summary>
	static void Dialogue_Encounter_13_DefeatRandom()
	{
		List<CharacterDialogue> characterDialogues = new List<CharacterDialogue>()
		{
			new CharacterDialogue
			(
				DialogueCharacters.Dracula,
				new string[]
				{
					Localization.GetString(4213),
					Localization.GetString(4214),
				},
				Alignment.RIGHT
			),
			new CharacterDialogue
			(
				DialogueCharacters.Dracula,
				new string[]
				{
					Localization.GetString(4215),
					Localization.GetString(4216)
				},
				Alignment.RIGHT
			),
			new CharacterDialogue
			(
				DialogueCharacters.QuestBot,
				new string[]
				{
					Localization.GetString(4217)
				},
				Alignment.RIGHT
			),
			new CharacterDialogue
			(
				DialogueCharacters.QuestBot,
				new string[]
				{
					Localization.GetString(4218),
					Localization.GetString(4219)
				},
				Alignment.RIGHT
			),
			new CharacterDialogue
			(
				DialogueCharacters.QuestBot,
				new string[]
				{
					Localization.GetString(4220),
					Localization.GetString(4221)
				},
				Alignment.RIGHT
			),
		};

		ModalCharacterDialogue.Show
		(
			new CharacterDialogue[]
			{
				characterDialogues[MathUtils.GetRandomInt(0, characterDialogues.Count)],
			},
			CachedCallback,
			true
		);
	}

	/// <summary>
	/// Single QuestBot entry of three lines placed on the left. The single-speaker scenes of
	/// encounters 6 to 11 sit on the right instead.
	/// </summary>
	static void Dialogue_Encounter_13_Victory()
	{
		ModalCharacterDialogue.Show
		(
			new CharacterDialogue[]
			{
				new CharacterDialogue
				(
					DialogueCharacters.QuestBot,
					new string[]
					{
						Localization.GetString(4222),
						Localization.GetString(4223),
						Localization.GetString(4224)
					},
					Alignment.LEFT
				)
			},
			CachedCallback,
			true
		);
	}

	/// <summary>
	/// Dracula on the right with two lines, then QuestBot on the left with two, in that order.
	/// </summary>
	static void Dialogue_Encounter_14_FirstStart()
	{
		ModalCharacterDialogue.Show
		(
			new CharacterDialogue[]
			{
				new CharacterDialogue
				(
					DialogueCharacters.Dracula,
					new string[]
					{
						Localization.GetString(4225),
						Localization.GetString(4226),
					},
					Alignment.RIGHT
				),
				new CharacterDialogue
				(
					DialogueCharacters.QuestBot,
					new string[]
					{
						Localization.GetString(4227),
						Localization.GetString(4228)
					},
					Alignment.LEFT
				),
			},
			CachedCallback,
			true
		);
	}

	/// <summary>
	/// Four candidates of two lines each: Dracula at indices 0 and 1, QuestBot at 2 and 3.
	/// </summary>
	static void Dialogue_Encounter_14_StartRandom()
	{
		List<CharacterDialogue> characterDialogues = new List<CharacterDialogue>()
		{
			new CharacterDialogue
			(
				DialogueCharacters.Dracula,
				new string[]
				{
					Localization.GetString(4229),
					Localization.GetString(4230)
				},
				Alignment.RIGHT
			),
			new CharacterDialogue
			(
				DialogueCharacters.Dracula,
				new string[]
				{
					Localization.GetString(4231),
					Localization.GetString(4232)
				},
				Alignment.RIGHT
			),
			new CharacterDialogue
			(
				DialogueCharacters.QuestBot,
				new string[]
				{
					Localization.GetString(4233),
					Localization.GetString(4234)
				},
				Alignment.RIGHT
			),
			new CharacterDialogue
			(
				DialogueCharacters.QuestBot,
				new string[]
				{
					Localization.GetString(4235),
					Localization.GetString(4236)
				},
				Alignment.RIGHT
			),
		};

		ModalCharacterDialogue.Show
		(
			new CharacterDialogue[]
			{
				characterDialogues[MathUtils.GetRandomInt(0, characterDialogues.Count)],
			},
			CachedCallback,
			true
		);
	}

	/// <summary>
	/// Five candidates. Indices 0 to 2 are Dracula with one, one and two lines; indices 3 and 4 are
	/// QuestBot with one and three lines. A pick of 4 is the longest result, at three lines.
	/// </summary>
	static void Dialogue_Encounter_14_DefeatRandom()
	{
		List<CharacterDialogue> characterDialogues = new List<CharacterDialogue>()
		{
			new CharacterDialogue
			(
				DialogueCharacters.Dracula,
				new string[]
				{
					Localization.GetString(4237),
				},
				Alignment.RIGHT
			),
			new CharacterDialogue
			(
				DialogueCharacters.Dracula,
				new string[]
				{
					Localization.GetString(4238)
				},
				Alignment.RIGHT
			),
			new CharacterDialogue
			(
				DialogueCharacters.Dracula,
				new string[]
				{
					Localization.GetString(4239),
					Localization.GetString(4240)
				},
				Alignment.RIGHT
			),
			new CharacterDialogue
			(
				DialogueCharacters.QuestBot,
				new string[]
				{
					Localization.GetString(4241)
				},
				Alignment.RIGHT
			),
			new CharacterDialogue
			(
				DialogueCharacters.QuestBot,
				new string[]
				{
					Localization.GetString(4242),
					Localization.GetString(4243),
					Localization.GetString(4244)
				},
				Alignment.RIGHT
			),
		};

		ModalCharacterDialogue.Show
		(
			new CharacterDialogue[]
			{
				characterDialogues[MathUtils.GetRandomInt(0, characterDialogues.Count)],
			},
			CachedCallback,
			true
		);
	}

	/// <summary>
	/// Two-line QuestBot victory on the left, the same side as the encounter 13 victory.
	/// </summary>
	static void Dialogue_Encounter_14_Victory()
	{
		ModalCharacterDialogue.Show
		(
			new CharacterDialogue[]
			{
				new CharacterDialogue
				(
					DialogueCharacters.QuestBot,
					new string[]
					{
						Localization.GetString(4245),
						Localization.GetString(4246)
					},
					Alignment.LEFT
				)
			},
			CachedCallback,
			true
		);
	}

	/// <summary>
	/// Three entries that alternate speakers: Dracula on the right, QuestBot on the left, then
	/// Dracula on the right again. The array order is the order in which they are passed to Show.
	/// </summary>
	static void Dialogue_Encounter_15_FirstStart()
	{
		ModalCharacterDialogue.Show
		(
			new CharacterDialogue[]
			{
				new CharacterDialogue
				(
					DialogueCharacters.Dracula,
					new string[]
					{
						Localization.GetString(4247),
						Localization.GetString(4248),
						Localization.GetString(4249)
					},
					Alignment.RIGHT
				),
				new CharacterDialogue
				(
					DialogueCharacters.QuestBot,
					new string[]
					{
						Localization.GetString(4250)
					},
					Alignment.LEFT
				),
				new CharacterDialogue
				(
					DialogueCharacters.Dracula,
					new string[]
					{
						Localization.GetString(4251),
						Localization.GetString(4252)
					},
					Alignment.RIGHT
				),
			},
			CachedCallback,
			true
		);
	}

	/// <summary>
	/// Four candidates: two from Dracula (two lines, then three lines) followed by two from
	/// QuestBot (two lines each).
	/// </summary>
	static void Dialogue_Encounter_15_StartRandom()
	{
		List<CharacterDialogue> characterDialogues = new List<CharacterDialogue>()
		{
			new CharacterDialogue
			(
				DialogueCharacters.Dracula,
				new string[]
				{
					Localization.GetString(4253),
					Localization.GetString(4254),
				},
				Alignment.RIGHT
			),
			new CharacterDialogue
			(
				DialogueCharacters.Dracula,
				new string[]
				{
					Localization.GetString(4255),
					Localization.GetString(4256),
					Localization.GetString(4257)
				},
				Alignment.RIGHT
			),
			new CharacterDialogue
			(
				DialogueCharacters.QuestBot,
				new string[]
				{
					Localization.GetString(4258),
					Localization.GetString(4259)
				},
				Alignment.RIGHT
			),
			new CharacterDialogue
			(
				DialogueCharacters.QuestBot,
				new string[]
				{
					Localization.GetString(4260),
					Localization.GetString(4261)
				},
				Alignment.RIGHT
			),
		};

		// With four candidates, results 0 and 1 show Dracula and results 2 and 3 show QuestBot.
		ModalCharacterDialogue.Show
		(
			new CharacterDialogue[]
			{
				characterDialogues[MathUtils.GetRandomInt(0, characterDialogues.Count)],
			},
			CachedCallback,
			true
		);
	}

	/// <summary>
	/// Four candidates of two lines each, with Dracula at indices 0 and 1 and QuestBot at 2 and 3.
	/// </summary>
	static void Dialogue_Encounter_15_DefeatRandom()
	{
		List<CharacterDialogue> characterDialogues = new List<CharacterDialogue>()
		{
			new CharacterDialogue
			(
				DialogueCharacters.Dracula,
				new string[]
				{
					Localization.GetString(4262),
					Localization.GetString(4263),
				},
				Alignment.RIGHT
			),
			new CharacterDialogue
			(
				DialogueCharacters.Dracula,
				new string[]
				{
					Localization.GetString(4264),
					Localization.GetString(4265)
				},
				Alignment.RIGHT
			),
			new CharacterDialogue
			(
				DialogueCharacters.QuestBot,
				new string[]
				{
					Localization.GetString(4266),
					Localization.GetString(4267)
				},
				Alignment.RIGHT
			),
			new CharacterDialogue
			(
				DialogueCharacters.QuestBot,
				new string[]
				{
					Localization.GetString(4268),
					Localization.GetString(4269)
				},
				Alignment.RIGHT
			),
		};

		ModalCharacterDialogue.Show
		(
			new CharacterDialogue[]
			{
				characterDialogues[MathUtils.GetRandomInt(0, characterDialogues.Count)],
			},
			CachedCallback,
			true
		);
	}

	/// <summary>
	/// Three-line QuestBot victory for encounter 15, placed on the right side, unlike the victories
	/// of encounters 13 and 14.
	/// </summary>
	static void Dialogue_Encounter_15_Victory()
	{
		ModalCharacterDialogue.Show
		(
			new CharacterDialogue[]
			{
				new CharacterDialogue
				(
					DialogueCharacters.QuestBot,
					new string[]
					{
						Localization.GetString(4270),
						Localization.GetString(4271),
						Localization.GetString(4272)
					},
					Alignment.RIGHT
				),
			},
			CachedCallback,
			true
		);
	}

	/// <summary>
	/// The QuestBot Castle methods use the same single-entry, right-aligned QuestBot form as the
	/// fixed encounter scenes, with no random choice. This one carries four lines.
	/// </summary>
	static void Dialogue_QuestBot_1_Castle1()
	{
		ModalCharacterDialogue.Show
		(
			new CharacterDialogue[]
			{
				new CharacterDialogue
				(
					DialogueCharacters.QuestBot,
					new string[]
					{
						Localization.GetString(4273),
						Localization.GetString(4274),
						Localization.GetString(4275),
						Localization.GetString(4276)
					},
					Alignment.RIGHT
				)
			},
			CachedCallback,
			true
		);
	}

	/// <summary>
	/// Three lines in one QuestBot entry, in the same form as the other Castle scenes.
	/// </summary>
	static void Dialogue_QuestBot_2_Castle2()
	{
		ModalCharacterDialogue.Show
		(
			new CharacterDialogue[]
			{
				new CharacterDialogue
				(
					DialogueCharacters.QuestBot,
					new string[]
					{
						Localization.GetString(4277),
						Localization.GetString(4278),
						Localization.GetString(4279)
					},
					Alignment.RIGHT
				)
			},
			CachedCallback,
			true
		);
	}

	/// <summary>
	/// Three lines with consecutive ids. The Castle methods 2 to 6 differ only in the ids they
	/// pass.
	/// </summary>
	static void Dialogue_QuestBot_3_Castle3()
	{
		ModalCharacterDialogue.Show
		(
			new CharacterDialogue[]
			{
				new CharacterDialogue
				(
					DialogueCharacters.QuestBot,
					new string[]
					{
						Localization.GetString(4280),
						Localization.GetString(4281),
						Localization.GetString(4282)
					},
					Alignment.RIGHT
				)
			},
			CachedCallback,
			true
		);
	}

	/// <summary>
	/// Three-line QuestBot entry, built and shown exactly like its neighbours.
	/// </summary>
	static void Dialogue_QuestBot_4_Castle4()
	{
		ModalCharacterDialogue.Show
		(
			new CharacterDialogue[]
			{
				new CharacterDialogue
				(
					DialogueCharacters.QuestBot,
					new string[]
					{
						Localization.GetString(4283),
						Localization.GetString(4284),
						Localization.GetString(4285)
					},
					Alignment.RIGHT
				)
			},
			CachedCallback,
			true
		);
	}

	/// <summary>
	/// Three-line QuestBot entry. Since GetString runs on each call, the text reflects whatever
	/// Localization returns at the moment the scene is opened.
	/// </summary>
	static void Dialogue_QuestBot_5_Castle5()
	{
		ModalCharacterDialogue.Show
		(
			new CharacterDialogue[]
			{
				new CharacterDialogue
				(
					DialogueCharacters.QuestBot,
					new string[]
					{
						Localization.GetString(4286),
						Localization.GetString(4287),
						Localization.GetString(4288)
					},
					Alignment.RIGHT
				)
			},
			CachedCallback,
			true
		);
	}

	/// <summary>
	/// Three-line QuestBot entry, passed with the shared CachedCallback and true flag.
	/// </summary>
	static void Dialogue_QuestBot_6_Castle6()
	{
		ModalCharacterDialogue.Show
		(
			new CharacterDialogue[]
			{
				new CharacterDialogue
				(
					DialogueCharacters.QuestBot,
					new string[]
					{
						Localization.GetString(4289),
						Localization.GetString(4290),
						Localization.GetString(4291)
					},
					Alignment.RIGHT
				)
			},
			CachedCallback,
			true
		);
	}

	/// <summary>
	/// The longest entry in this class part: six lines from one speaker, all kept in a single
	/// CharacterDialogue rather than split across six entries.
	/// </summary>
	static void Dialogue_QuestBot_7_Castle7()
	{
		ModalCharacterDialogue.Show
		(
			new CharacterDialogue[]
			{
				new CharacterDialogue
				(
					DialogueCharacters.QuestBot,
					new string[]
					{
						Localization.GetString(4292),
						Localization.GetString(4293),
						Localization.GetString(4294),
						Localization.GetString(4295),
						Localization.GetString(4296),
						Localization.GetString(4297)
					},
					Alignment.RIGHT
				)
			},
			CachedCallback,
			true
		);
	}

	/// <summary>
	/// The single entry is spoken by DialogueCharacters.Priestess, the only use of that speaker in
	/// this class part. Its ids 4102, 4103 and 4178 are not used by any other method shown here.
	/// </summary>
	static void Dialogue_QuestBot_8_Mission1_1_1()
	{
		ModalCharacterDialogue.Show
		(
			new CharacterDialogue[]
			{
				new CharacterDialogue
				(
					DialogueCharacters.Priestess,
					new string[]
					{
						Localization.GetString(4102),
						Localization.GetString(4103),
						Localization.GetString(4178),
					},
					Alignment.RIGHT
				)
			},
			CachedCallback,
			true
		);
	}
}
