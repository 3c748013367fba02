/*
 * Plays a level-up celebration for the account's current player level. Awake fills in the level
 * text, shield icon and reward, then starts OpenSequence, which hides every element and tweens
 * them in stage by stage. Continue is ignored until isReady is set at the end of that sequence.
 * After that, CloseSequence slides the content away, fades out, runs the cached callback,
 * re-enables scene BoxColliders and closes the menu.
 */
using System.Collections;

using UnityEngine;
using UnityEngine.UI;

public class ModalPlayerLevelUp : UI_Menu
{
// Content...
public LocalizedText Text_PlayerLevel;
public LocalizedText Text_LevelUp;
public LocalizedText Text_Reward;
public LocalizedText Text_RewardTitle;

public RawImage ShieldIcon;

public Image Starburst;
public Image Modal;
public Image Background;

public Transform RewardContainer;

public GameObject Content;
public GameObject ContinueButton;

// Sequence...
public static ModalPlayerLevelUp ActiveInstance;

private static System.Action cachedCallbackFunction;
/// <summary>
/// Gate for OnContinueTapped: false during the open animation and again once closing has begun.
/// </summary>
private bool isReady;

public static void Show (System.Action callbackFunction)
{
cachedCallbackFunction = callbackFunction;

Display("ModalPlayerLevelUp");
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
isReady = false;

// The level text, castle icon and reward icon all come from the same PlayerLevel value.
Text_PlayerLevel.SetText("Player Level {0}", 0, Account.account.PlayerLevel);

DisplayUtils.SetCastleIcon(Account.account.PlayerLevel, ShieldIcon);
DisplayUtils.SetLevelUpRewardIcon(Account.account.PlayerLevel, RewardContainer, Text_RewardTitle);

StartCoroutine(OpenSequence());
}

private IEnumerator OpenSequence ()
{
// Set initial states...
Background.transform.localScale = new Vector3(0f, 1f, 1f);
Starburst.transform.localScale = new Vector3(.5f, .5f, .5f);
ShieldIcon.transform.localScale = Vector3.one * 4f;
RewardContainer.transform.localScale = Vector3.zero;
Text_LevelUp.transform.localScale = Vector3.one * 4f;
Text_PlayerLevel.transform.localScale = Vector3.one * 4f;

DisplayUtils.SetAlpha(Modal, 0f);
DisplayUtils.SetAlpha(Background, 0f);
Text_PlayerLevel.alpha = 0f;
Text_LevelUp.alpha = 0f;
Text_Reward.alpha = 0f;
Text_RewardTitle.alpha = 0f;

DisplayUtils.SetAlpha(Starburst, 0f);
DisplayUtils.SetAlpha(ShieldIcon, 0f);

// The reward may carry either an Image or a RawImage. The one found here is also the one faded in
// later, so the hide step and the show step act on the same component.
Image rewardImage = RewardContainer.GetComponentInChildren<Image>();
RawImage rewardRawImage = null;

if (rewardImage == null)
{
rewardRawImage = RewardContainer.GetComponentInChildren<RawImage>();

DisplayUtils.SetAlpha(rewardRawImage, 0f);
}
else
DisplayUtils.SetAlpha(rewardImage, 0f);

ContinueButton.SetActive(false);

// Run...
LeanTween.alpha(Background.gameObject, .84f, 0.25f);
LeanTween.scale(Background.gameObject, Vector3.one, 0.5f).setEase(LeanTweenType.easeOutBounce);
yield return new WaitForSeconds(0.3f);

LeanTween.scale(ShieldIcon.gameObject, Vector3.one, 0.3f).setEase(LeanTweenType.easeOutBounce);
LeanTween.alpha(ShieldIcon.gameObject, 1f, 0.15f);
yield return new WaitForSeconds(0.15f);

LeanTween.alpha(Starburst.gameObject, 1f, 0.15f);
LeanTween.scale(Starburst.gameObject, Vector3.one, 0.3f).setEase(LeanTweenType.easeOutBack);
yield return new WaitForSeconds(0.15f);

LeanTween.scale(Text_LevelUp.gameObject, Vector3.one, 0.5f).setEase(LeanTweenType.easeOutBounce);
LeanTween.alpha(Text_LevelUp.gameObject, 1f, 0.35f);
yield return new WaitForSeconds(0.15f);

LeanTween.scale(Text_PlayerLevel.gameObject, Vector3.one, 0.5f).setEase(LeanTweenType.easeOutBounce);
LeanTween.alpha(Text_PlayerLevel.gameObject, 1f, 0.35f);
yield return new WaitForSeconds(1f);

LeanTween.punchScale(Text_Reward.gameObject, 1f, 0.5f);
LeanTween.alpha(Text_Reward.gameObject, 1f, 0.35f);
yield return new WaitForSeconds(0.25f);

LeanTween.scale(RewardContainer.gameObject, Vector3.one, 0.5f).setEase(LeanTweenType.easeOutElastic);

if (rewardImage == null)
LeanTween.alpha(rewardRawImage.gameObject, 1f, 0.15f);
else
LeanTween.alpha(rewardImage.gameObject, 1f, 0.15f);

LeanTween.alpha(Text_RewardTitle.gameObject, 1f, 0.35f);
yield return new WaitForSeconds(0.15f);

LeanTween.alpha(Starburst.gameObject, 0f, 0.35f);
LeanTween.scale(Starburst.gameObject, Vector3.one * 1.5f, 0.35f).setEase(LeanTweenType.easeOutQuad);
yield return new WaitForSeconds(0.5f);

// Second starburst pass: it is moved to y -13, reset to half scale and transparent, then fades in
// to rest at 0.7 scale behind the reward.
Starburst.transform.localPosition = new Vector3(0f, -13f, 0f);
Starburst.transform.localScale = new Vector3(.5f, .5f, .5f);
DisplayUtils.SetAlpha(Starburst, 0f);
LeanTween.alpha(Starburst.gameObject, 1f, 0.15f);
LeanTween.scale(Starburst.gameObject, Vector3.one * 0.7f, 0.25f).setEase(LeanTweenType.easeOutBack);
yield return new WaitForSeconds(0.5f);

// This point comes about 3.15s after the sequence starts, and only from here can Continue close
// the modal.
isReady = true;
ContinueButton.SetActive(true);
}

private IEnumerator CloseSequence ()
{
// Slides the content to y = -2 × screen height, for example -2160 on a 1080-pixel screen, well
// below the view.
LeanTween.moveLocal(Content, Vector3.up * (Screen.height * -2), 0.3f).setEase(LeanTweenType.easeInQuad);
yield return new WaitForSeconds(0.2f);

LeanTween.alpha(Background.gameObject, 0f, 0.25f);
LeanTween.alpha(Modal.gameObject, 0f, 0.25f);
yield return new WaitForSeconds(0.3f);

// The callback runs before colliders are re-enabled and before Close.
if (cachedCallbackFunction != null)
cachedCallbackFunction();

// FindObjectsOfType returns components on active objects only, so colliders on inactive objects
// are left as they are.
BoxCollider[] bc = FindObjectsOfType(typeof(BoxCollider)) as BoxCollider[];

for (int i = 0; i < bc.Length; i++)
{
if (bc[i] != null)
bc[i].enabled = true;
}

Close();
}

public void OnRewardTapped (Transform t)
{
DisplayUtils.ShowLevelUpRewardTooltip(Account.account.PlayerLevel, t);
}

public void OnContinueTapped ()
{
if (isReady == false)
return;

// Clearing the gate first stops a second tap from starting another close sequence.
isReady = false;
SoundManager.ExecuteSoundEvent("ModalMenuClick");
StartCoroutine(CloseSequence());
}
}
