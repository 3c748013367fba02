/*
 * Plays the reward reveal after a shop bundle is opened. Show stores the bundle and completion
 * callback in statics and displays the menu, and Awake starts IntroSequence. IntroSequence works
 * through the reward kinds in a fixed order: battle flags, one combined chest of currencies and
 * crates, battle boosts, item crates, then unlocked characters with their dialogue. Flag and boost
 * steps wait for the player to tap, through the isClickable and nextSequenceReady pair. Chest,
 * crate and character steps wait for callbacks from other modals. At the end the bundle shop is
 * rebuilt if it is open, the modal fades out, the callback runs and the menu closes.
 */
using System.Collections;
using System.Collections.Generic;

using TorlaNex.MightAndMayhem.Client.Data;

using UnityEngine;
using UnityEngine.UI;

public class ModalOpenShopBundle : UI_Menu
{
public GameObject Modal;

public LocalizedText Title;
public LocalizedText Subtitle;
public LocalizedText Description;

public GameObject TextureTemplate;

/// <summary>
/// These are static because Show runs before any instance exists, and Awake of the displayed menu
/// reads them, so they must be set before Display is called.
/// </summary>
private static System.Action CompletionCallback;
private static ShopBundleData CachedBundleData;

public static ModalOpenShopBundle ActiveInstance;

/// <summary>
/// Tap handshake: isClickable opens a wait for a tap and nextSequenceReady ends it. OnModalTapped
/// sets nextSequenceReady only while isClickable is true, so taps during animations are ignored.
/// </summary>
private bool isClickable;
private bool nextSequenceReady;

/// <summary>
/// Set by the completion callbacks of the chest, crate and character modals; IntroSequence polls
/// them once per frame to wait for those modals.
/// </summary>
private bool chestPhaseCompleted;
private bool cratePhaseCompleted;
private bool characterPhaseCompleted;

public static void Show (ShopBundleData bundleData, System.Action completionCallback)
{
// A second Show while an instance is registered is dropped, so the earlier bundle and callback
// stay in place.
if (ActiveInstance != null)
return;

CompletionCallback = completionCallback;
CachedBundleData = bundleData;

Display("ModalOpenShopBundle");
}

public static void Hide ()
{
if (ActiveInstance == null)
return;

ActiveInstance.Close();
}

protected override void Awake ()
{
base.Awake();

ActiveInstance = this;
// The template stays inactive; only its clones are shown, and it supplies the parent, position and
// scale for each clone.
TextureTemplate.SetActive(false);
// Header text starts invisible; each reward step fades it in through ShowHeader.
HideGraphics();

StartCoroutine(IntroSequence());
}

private IEnumerator IntroSequence ()
{
// The backdrop fades to 0.95 alpha over 0.25s, and the 0.2s wait lets most of that fade play
// before the first reward appears.
LeanTween.alpha(Modal, 0.95f, 0.25f);
yield return new WaitForSeconds(0.2f);

// Display flag rewards first...
if (CachedBundleData.BattleFlags.Count > 0)
yield return StartCoroutine(DisplayFlags());

// Display character boost chest...
if (CachedBundleData.Gems > 0 || CachedBundleData.Gold > 0 || CachedBundleData.Orbs > 0 ||
    CachedBundleData.CharacterCrates > 0 || CachedBundleData.PremiumCharacterCrates > 0 || CachedBundleData.EliteCharacterCrates > 0 ||
    CachedBundleData.ItemCrates > 0 || CachedBundleData.PremiumItemCrates > 0)
{
// A count above zero in any currency or crate field puts all of them into one CHARACTER_BOOSTS
// chest shown by ModalChest; the sequence resumes only after its callback fires.
ModalChest.Show(new TreasureChest(1, ChestTypes.CHARACTER_BOOSTS)
                {
                Gems = CachedBundleData.Gems,
                Gold = CachedBundleData.Gold,
                Orbs = CachedBundleData.Orbs,
                CharacterCrates = CachedBundleData.CharacterCrates,
                PremiumCharacterCrates = CachedBundleData.PremiumCharacterCrates,
                EliteCharacterCrates = CachedBundleData.EliteCharacterCrates,
                ItemCrates = CachedBundleData.ItemCrates,
                PremiumItemCrates = CachedBundleData.PremiumItemCrates
                },
                true,
                delegate ()
{
chestPhaseCompleted = true;

});

while (chestPhaseCompleted == false)
yield return null;
}
else
{
chestPhaseCompleted = true;
}

// Show character boosts...
if (CachedBundleData.BattleBoosts.Count > 0)
{
// Boost ids play one after another, because each step waits for a tap before it returns.
foreach (int boostId in CachedBundleData.BattleBoosts.Keys)
{
yield return StartCoroutine(DisplayBattleBoosts(boostId, CachedBundleData.BattleBoosts[boostId]));
}
}

if (CachedBundleData.Items.Count > 0)
{
List<ItemCrateDataModel> crates = new List<ItemCrateDataModel>();

foreach (TreasureChest i in CachedBundleData.Items)
{
ItemCrateDataModel ic = new ItemCrateDataModel();

// Only the two item crate chest types map to a crate type; any other chest type leaves ic.Type at
// its default value.
switch (i.ChestType)
{
case ChestTypes.ITEM_CRATES:
ic.Type = ItemCrateTypes.Standard;
break;
case ChestTypes.PREMIUM_ITEM_CRATES:
ic.Type = ItemCrateTypes.Premium;
break;
default:
break;
}

ic.Item = new ItemData(i.Item, 0);
crates.Add(ic);
}

// All crates go to ModalCrateBundle in a single call, and one callback ends the whole crate phase.
ModalCrateBundle.Show(crates, delegate ()
{
cratePhaseCompleted = true;
});

while (cratePhaseCompleted == false)
yield return null;
}
else
{
cratePhaseCompleted = true;
}

if (CachedBundleData.Characters.Count > 0)
{
ModalUnlockedCharacters.Show(CachedBundleData.Characters, delegate ()
{
characterPhaseCompleted = true;
});

while (characterPhaseCompleted == false)
yield return null;

// Character dialogue starts only after ModalUnlockedCharacters reports that it is done.
yield return StartCoroutine(ShowCharacterDialogue());
}
else
{
characterPhaseCompleted = true;
}

// The bundle shop is rebuilt before the fade-out and the callback, but only if a shop instance is
// open.
if (ShopMenu_Bundles.ActiveInstance != null)
ShopMenu_Bundles.ActiveInstance.RebuildShop();

LeanTween.alpha(Modal, 0f, 0.25f);

yield return new WaitForSeconds(0.3f);

// The callback runs before Close, while this instance is still open.
if (CompletionCallback != null)
CompletionCallback();

Close();
}

private void HideGraphics ()
{
Title.alpha = 0f;
Subtitle.alpha = 0f;
Description.alpha = 0f;
}

/// <summary>
/// Resets each text to invisible, then fades in title, subtitle and description 0.1s apart. The
/// total wait of 0.4s covers the last 0.2s fade, so callers resume once all three are fully shown.
/// </summary>
private IEnumerator ShowHeader ()
{
Title.alpha = 0f;
LeanTween.alpha(Title.gameObject, 1f, 0.2f);

yield return new WaitForSeconds(0.1f);

Subtitle.alpha = 0f;
LeanTween.alpha(Subtitle.gameObject, 1f, 0.2f);

yield return new WaitForSeconds(0.1f);

Description.alpha = 0f;
LeanTween.alpha(Description.gameObject, 1f, 0.2f);

yield return new WaitForSeconds(0.2f);
}

/// <summary>
/// Mirrors ShowHeader: each text is forced fully visible, then faded out with the same 0.1s stagger
/// and 0.4s total.
/// </summary>
private IEnumerator HideHeader ()
{
Title.alpha = 1f;
LeanTween.alpha(Title.gameObject, 0f, 0.2f);

yield return new WaitForSeconds(0.1f);

Subtitle.alpha = 1f;
LeanTween.alpha(Subtitle.gameObject, 0f, 0.2f);

yield return new WaitForSeconds(0.1f);

Description.alpha = 1f;
LeanTween.alpha(Description.gameObject, 0f, 0.2f);

yield return new WaitForSeconds(0.2f);
}

private IEnumerator DisplayFlags ()
{
HideGraphics();

foreach (int bf in CachedBundleData.BattleFlags)
{
Title.SetText(GameMetadata.BattleFlags[bf].NameId);
Subtitle.SetText(4979);
Description.SetText(" ");

// Each flag gets its own clone of the template, placed where the template sits under the same
// parent.
GameObject go = Instantiate(TextureTemplate);
go.SetActive(true);

Transform t = go.transform;
Transform c = TextureTemplate.transform;

t.SetParent(c.parent);
t.localPosition = c.localPosition;
t.localScale = c.localScale;

RawImage sprite = go.GetComponent<RawImage>();
DisplayUtils.SetAlpha(sprite, 0f);
DisplayUtils.SetBattleFlagIcon(bf, sprite);
LeanTween.alpha(go, 1f, 0.25f);
// The icon bounces down from 10x to 3x the template's scale over one second while it fades in.
LeanTween.scale(go, Vector3.one * 3f, 1f).setEase(LeanTweenType.easeOutBounce).setFrom(Vector3.one * 10f);

yield return StartCoroutine(ShowHeader());

isClickable = true;
nextSequenceReady = false;

while (nextSequenceReady == false)
yield return null;

nextSequenceReady = false;
isClickable = false;

// The flag is activated on the account only after the player taps past its reveal.
Account.ActivateBattleFlag(bf);

// The clone is faded and shrunk, not destroyed. It stays active under the template's parent, so
// the cleanup in a later DisplayBattleBoosts step, which collects every active RawImage there,
// removes it too.
LeanTween.alpha(go, 0f, 0.25f);
LeanTween.scale(go, new Vector3(0.01f, 0.01f, 1f), 0.25f).setEase(LeanTweenType.easeOutBounce);

yield return StartCoroutine(HideHeader());
}
}

private IEnumerator DisplayBattleBoosts (int boostId, int amount)
{
BattleBoost boost = GameMetadata.BattleBoosts[boostId];

Title.SetText("{0} ^{1}", Localization.GetString(boost.NameId), amount);
Subtitle.SetText("Cost: {0} AP", 0, boost.APCost);
Description.SetText(boost.DescriptionId);

// Graphics fan out on an arc with a step of 360/(amount*4) degrees around 100. For amount 3 the
// step is 30 and the rotations are 55, 85 and 115.
float angle = 360f / (amount * 4);

for (int i = 0; i < amount; i++)
{
SpawnChestBoostGraphic(boost.AbilityID, (i - (amount / 2f)) * angle + 100);

yield return new WaitForSeconds(0.1f);
}

yield return StartCoroutine(ShowHeader());

isClickable = true;
nextSequenceReady = false;

while (nextSequenceReady == false)
yield return null;

nextSequenceReady = false;
isClickable = false;

float t = 0f;

// GetComponentsInChildren skips inactive objects by default, so the inactive template survives.
// Every visible clone is destroyed, each one 0.05s after the one before.
foreach (RawImage sprite in TextureTemplate.transform.parent.GetComponentsInChildren<RawImage>())
{
Destroy(sprite.gameObject, t);
t += 0.05f;
}

yield return StartCoroutine(HideHeader());
}

/// <summary>
/// Starts a clone at the template's local position and moves it to 70 units from the parent's local
/// origin at the given angle in degrees, keeping the template's z. For rotation 90 the target is
/// (0, 70). The clone also turns to rotation minus 110 on z, and grows and fades in over 0.25s.
/// </summary>
private void SpawnChestBoostGraphic (int iconId, float rotation)
{
GameObject go = Instantiate(TextureTemplate);
go.SetActive(true);

Transform t = go.transform;
Transform c = TextureTemplate.transform;

t.SetParent(c.parent);
t.localPosition = c.localPosition;
t.localScale = c.localScale;

RawImage sprite = go.GetComponent<RawImage>();
DisplayUtils.SetAbilityIcon(iconId, sprite);
Vector3 p = new Vector3(70f * Mathf.Cos(Mathf.PI * rotation / 180f), 70f * Mathf.Sin(Mathf.PI * rotation / 180f), c.localPosition.z);

DisplayUtils.SetAlpha(sprite, 0f);

LeanTween.alpha(go, 1f, 0.25f);
LeanTween.scale(go, new Vector3(1f, 1f, 1f), 0.25f).setFrom(new Vector3(.01f, .01f, 1f)).setEase(LeanTweenType.easeOutQuad);
LeanTween.moveLocal(go, p, 0.25f).setEase(LeanTweenType.easeOutQuad);
LeanTween.rotateLocal(go, new Vector3(c.localEulerAngles.x, c.localEulerAngles.y, rotation - 110f), 0.25f).setEase(LeanTweenType.easeOutQuad);
}

/// <summary>
/// Each listed character id opens a fixed dialogue through ModalCharacterDialogue, whose completion
/// calls NextSequence. Ids without a case set the flag at once, so the loop moves on without
/// waiting.
/// </summary>
private IEnumerator ShowCharacterDialogue ()
{
foreach (int character in CachedBundleData.Characters)
{
// The flag is reset for each character so that a true left over from an earlier step cannot skip
// this dialogue.
nextSequenceReady = false;

switch (character)
{
case 1059:
{
ModalCharacterDialogue.Show(new CharacterDialogue[]
{
new CharacterDialogue(DialogueCharacters.Fat_Rat,
new string[]
{
Localization.GetString(4039)
},
Alignment.RIGHT)
}, NextSequence, true);
break;
}

case 1064:
{
ModalCharacterDialogue.Show(new CharacterDialogue[]
{
new CharacterDialogue(DialogueCharacters.Dragon_Cyborg,
new string[]
{
Localization.GetString(4040)
},
Alignment.RIGHT)
}, NextSequence, true);
break;
}

case 56:
{
ModalCharacterDialogue.Show(new CharacterDialogue[]
{
new CharacterDialogue(DialogueCharacters.Lorcan,
new string[]
{
Localization.GetString(4309)
},
Alignment.RIGHT)
}, NextSequence, true);
break;
}

case 1061:
{
ModalCharacterDialogue.Show(new CharacterDialogue[]
{
new CharacterDialogue(DialogueCharacters.Realmcrush,
new string[]
{
Localization.GetString(4042)
},
Alignment.RIGHT)
}, NextSequence, true);
break;
}

case 59:
{
ModalCharacterDialogue.Show(new CharacterDialogue[]
{
new CharacterDialogue(DialogueCharacters.SOLO,
new string[]
{
Localization.GetString(4043)
},
Alignment.RIGHT)
}, NextSequence, true);
break;
}

case 1075:
{
ModalCharacterDialogue.Show(new CharacterDialogue[]
{
new CharacterDialogue(DialogueCharacters.Infernus,
new string[]
{
Localization.GetString(4044)
},
Alignment.RIGHT),
new CharacterDialogue(DialogueCharacters.Corrodus,
new string[]
{
Localization.GetString(4045)
},
Alignment.LEFT)
}, NextSequence, true);
break;
}

case 1090:
{
ModalCharacterDialogue.Show(new CharacterDialogue[]
{
new CharacterDialogue(DialogueCharacters.Traakk,
new string[]
{
Localization.GetString(4046)
},
Alignment.RIGHT)
}, NextSequence, true);
break;
}

case 1084:
{
ModalCharacterDialogue.Show(new CharacterDialogue[]
{
new CharacterDialogue(DialogueCharacters.Shaman_Koh,
new string[]
{
Localization.GetString(4047), Localization.GetString(4048)
},
Alignment.RIGHT)
}, NextSequence, true);
break;
}

default:
{
nextSequenceReady = true;
break;
}
}

while (nextSequenceReady == false)
yield return null;
}
}

private void NextSequence ()
{
nextSequenceReady = true;
}

public void OnModalTapped ()
{
if (isClickable)
nextSequenceReady = true;
else
return;
}
}
