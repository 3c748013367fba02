/*
 * Plays a treasure chest reveal and hands out its rewards one at a time. A static Show stores the
 * chest and its options in static fields, then calls UI_Menu.Display; the new instance's Awake
 * reads those fields, sets the texts and starts Begin. Begin spawns the chest prefab for its type,
 * plays the drop, fades in the UI and sets progress to Dropped. The next OnTap then starts
 * OpenSequence, which steps through each nonzero reward in a fixed order. For each one it shows a
 * popup, credits the account unless the chest is fake, and waits for NextSequence. At the end it
 * runs the completion callback, destroys the chest and closes. The static fields must be set
 * before Display, because Awake reads them straight away.
 */
using System.Collections;
using System.Collections.Generic;
using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.MightAndMayhem.Client.Models;
using UnityEngine;

public class ModalChest : UI_Menu
{
    /// <summary>
    /// Set in Awake to the newest instance. Both Show overloads destroy the current instance's game
    /// object before displaying a new one, and Hide closes it.
    /// </summary>
    public static ModalChest ActiveInstance;
    /// <summary>
    /// Static, because Show runs before any instance exists. Awake, Begin and OpenSequence all read
    /// this chest, so it must be non-null by the time the menu wakes.
    /// </summary>
    static TreasureChest chest;
    /// <summary>
    /// Sender name and language id, set only by the daily-gift overload. The other Show overload
    /// leaves them untouched, so they keep the last gift's values. They are read only for
    /// GIFT_CHEST titles.
    /// </summary>
    static string chestSource = null;
    static int chestSourceLanguageId = 0;
    /// <summary>
    /// Runs at the end of OpenSequence, or from OnTap in the Completed state. It is skipped when
    /// null.
    /// </summary>
    static System.Action cachedCompletionCallback;
    /// <summary>
    /// When true, the chest is drawn into ChestRenderer over a darkened backdrop. When false, it is
    /// placed in the 3D scene and the main camera may shake instead.
    /// </summary>
    static bool isModalChest = true;
    /// <summary>
    /// When true, rewards are displayed but never added to Account, and the wallet bar is hidden.
    /// </summary>
    static bool isFakeChest;
    /// <summary>
    /// OnTap reads this state. Only Dropped starts the opening and only Completed closes; the other
    /// states ignore taps.
    /// </summary>
    enum Progressions
    {
        Init,
        Dropped,
        Opened,
        Completed
    }

    Progressions progress;
    GameObject chestObject;
    Transform chestTransform;
    /// <summary>
    /// Cleared before each reward popup and set by NextSequence, which is passed to the popup as
    /// its callback. The reward loops spin frame by frame until it is true.
    /// </summary>
    bool sequenceReady;
    /// <summary>
    /// Lets TapAnimation skip the tap animation for the first reward, which follows straight after
    /// the open animation.
    /// </summary>
    bool firstTapped;
    /// <summary>
    /// Vertical offset passed to every reward popup, chosen per chest type and mode in Begin. CRATE
    /// never sets it, so it stays zero for crates.
    /// </summary>
    Vector3 chestOffset = new Vector3(0, 0, 0);

    public LocalizedText Title, Subject;
    public UnityEngine.UI.Image Burst, Modal;
    public UnityEngine.UI.RawImage ChestRenderer;
    public GameObject TapToOpen;
    public GameObject WalletBar;
    
    /// <summary>
    /// A null or EMPTY chest never opens the menu: the callback runs at once and the method
    /// returns. asModal defaults to false here, while the daily-gift overload always uses modal
    /// mode.
    /// </summary>
    public static void Show(TreasureChest theChest, bool asModal = false, System.Action completionCallback = null, bool isFake = false)
    {
        if (theChest == null || theChest.ChestType == TorlaNex.MightAndMayhem.Client.Data.ChestTypes.EMPTY)
        {
            if (completionCallback != null)
                completionCallback();
                
            return;
        }
        
        // Only one chest menu is kept; a second Show discards the first, and that first chest's
        // sequence never finishes.
        if (ActiveInstance != null)
            GameObject.Destroy(ActiveInstance.gameObject);
        
          
        isModalChest = asModal;
        isFakeChest = isFake;
        
        cachedCompletionCallback = completionCallback;
        chest = theChest;
        
        UI_Menu.Display("ModalChest");
    }
    
    /// <summary>
    /// Always modal and never fake, so gift rewards are credited to the account. dailyGift and its
    /// GiftItem are read without checks.
    /// </summary>
    public static void Show(RedeemedDailyGiftItem dailyGift, System.Action callbackHandler = null)
    {
        if (ActiveInstance != null)
            GameObject.Destroy(ActiveInstance.gameObject);
        
        isModalChest = true;
        isFakeChest = false;
        cachedCompletionCallback = callbackHandler;
        chest = dailyGift.Chest;
        chestSource = dailyGift.GiftItem.SenderName;
        chestSourceLanguageId = dailyGift.GiftItem.SenderNameLanguageId;
        
        UI_Menu.Display("ModalChest");
    }
    
    public static void Hide()
    {
        if (ActiveInstance == null)
            return;
        
        ActiveInstance.Close();
    }

    /// <summary>
    /// Zeroes the alpha of every visual element first, so Begin can fade them in from nothing. The
    /// tap prompt is also deactivated until Begin has finished the drop.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        
        ActiveInstance = this;
        
        progress = Progressions.Init;
        
        Title.alpha = 0;
        Subject.alpha = 0;
        DisplayUtils.SetAlpha(Burst, 0);
        DisplayUtils.SetAlpha(Modal, 0);
        DisplayUtils.SetUIObjectOpacity(TapToOpen, 0);
        TapToOpen.SetActive(false);
        DisplayUtils.SetAlpha(ChestRenderer, 0);
        
        // Gift chests take their title from the sender name stored by the gift overload. Every
        // other type uses fixed text 3685 with the chest's own display name as the subject.
        if(chest.ChestType == ChestTypes.GIFT_CHEST)
        {
            Title.SetText(chestSource, chestSourceLanguageId);
            Subject.SetText(4978);
        }
        else
        {
            Title.SetText(3685);
            Subject.SetText(chest.GetDisplayNameId());
        }
        
        // The wallet bar shows only for modal, real chests.
        if (!isModalChest || isFakeChest)
            WalletBar.SetActive(false);
        
        StartCoroutine(Begin());
    }
    
    protected override void OnDestroy()
    {
        base.OnDestroy();
        
        if (chestObject != null)
            GameObject.Destroy(chestObject);
    }
    
    /// <summary>
    /// Waits shakeDelay, then shakes bChest for shakeDuration. When a main camera exists, its drag
    /// and pinch recognizers are disabled for the shake and re-enabled afterwards, so camera
    /// gestures are paused while it moves. Without a main camera it just shakes and waits.
    /// </summary>
    private IEnumerator BossChestShake(GameObject bChest, float shakeAmount, float shakeDelay, float shakeDuration)
    {
        yield return new WaitForSeconds(shakeDelay);
        if(Camera.main != null && Camera.main.gameObject != null)
        {
            DragRecognizer dr = Camera.main.gameObject.GetComponent<DragRecognizer>();
            PinchRecognizer pr = Camera.main.gameObject.GetComponent<PinchRecognizer>();
            if (dr != null)
                dr.enabled = false;
            if (pr != null)
                pr.enabled = false;
            
            LeanTween.shakePosition(bChest, shakeAmount, shakeDuration, false);
            yield return new WaitForSeconds(shakeDuration);
            
            if (dr != null)
                dr.enabled = true;
            if (pr != null)
                pr.enabled = true;
        }
        else
        {
            LeanTween.shakePosition(bChest, shakeAmount, shakeDuration, false);
            yield return new WaitForSeconds(shakeDuration);   
        }
    }
    
    /// <summary>
    /// Runs once from Awake. It fades in the backdrop, spawns and drops the chest, fades in the
    /// texts and tap prompt, then sets Dropped so OnTap can open the chest.
    /// </summary>
    IEnumerator Begin()
    {
        if (isModalChest)
        {
            DisplayUtils.SetAlpha(Modal, 0);
            LeanTween.alpha(Modal.gameObject, 0.75F, 0.2F).setEase(LeanTweenType.easeOutQuad);
        }
        else
        {
            DisplayUtils.SetAlpha(Modal, 0);
        }
        
        // Lets the backdrop fade start before the chest appears.
        yield return new WaitForSeconds(0.1F);
        
        // Each type picks a drop sound, an offset for modal or world mode, a prefab and an impact
        // particle. Larger types also shake: the chest in modal mode, the main camera otherwise.
        // For example, a LARGE chest gets y=8 when modal and y=55 in world mode, and shakes 0.4 s
        // after a 0.82 s delay.
        switch (chest.ChestType)
        {
            case ChestTypes.BOSS:
                SoundManager.ExecuteSoundEvent("ChestDrop_Large");
                chestOffset = new Vector3(0, (isModalChest ? 42 : 90), 0);
                chestObject = GameObject.Instantiate((GameObject)Resources.Load("UI/Prefabs/Assets/TreasureChest_Boss", typeof(GameObject)));
                DisplayUtils.AttachParticle("Battle_ChestBoss_Impact", chestObject.transform, isModalChest);
                
                // BOSS is the only type whose modal shake lasts 0.6 s; every other shake lasts 0.4
                // s.
                if(isModalChest)
                    StartCoroutine(BossChestShake(chestObject, 0.05f, 0.82f, 0.6f));
                else
                    StartCoroutine(BossChestShake(Camera.main.gameObject, 0.05f, 0.82f, 0.4f));
                
                break;

            case ChestTypes.CRATE:
                chestObject = GameObject.Instantiate((GameObject)Resources.Load("UI/Prefabs/Assets/TreasureChest_Crate", typeof(GameObject)));
                DisplayUtils.AttachParticle("Battle_ChestLarge_Impact", chestObject.transform, isModalChest);
                break;
            
            case ChestTypes.LARGE:
                SoundManager.ExecuteSoundEvent("ChestDrop_Large");
                chestOffset = new Vector3(0, (isModalChest ? 8 : 55) , 0);
                chestObject = GameObject.Instantiate((GameObject)Resources.Load("UI/Prefabs/Assets/TreasureChest_Large", typeof(GameObject)));
                DisplayUtils.AttachParticle("Battle_ChestLarge_Impact", chestObject.transform, isModalChest);
                
                if(isModalChest)
                    StartCoroutine(BossChestShake(chestObject, 0.05f, 0.82f, 0.4f));
                else
                    StartCoroutine(BossChestShake(Camera.main.gameObject, 0.05f, 0.82f, 0.4f));
                
                break;
            
            case ChestTypes.LOCKED:
                SoundManager.ExecuteSoundEvent("ChestDrop_Large");
                chestOffset = new Vector3(0, (isModalChest ? 8 : 55) , 0);
                chestObject = GameObject.Instantiate((GameObject)Resources.Load("UI/Prefabs/Assets/TreasureChest_Locked", typeof(GameObject)));
                DisplayUtils.AttachParticle("Battle_ChestLocked_Impact", chestObject.transform, isModalChest);
                
                if(isModalChest)
                    StartCoroutine(BossChestShake(chestObject, 0.05f, 0.82f, 0.4f));
                else
                    StartCoroutine(BossChestShake(Camera.main.gameObject, 0.05f, 0.82f, 0.4f));
                
                break;

            // NORMAL and RewardMedium shake only the camera, only in world mode, and after a
            // shorter 0.52 s delay. SMALL, GIFT_CHEST and CRATE never shake.
            case ChestTypes.NORMAL:
                SoundManager.ExecuteSoundEvent("ChestDrop_Medium");
                chestOffset = new Vector3(0, (isModalChest ? -16 : 35) , 0);
                chestObject = GameObject.Instantiate((GameObject)Resources.Load("UI/Prefabs/Assets/TreasureChest_Medium", typeof(GameObject)));
                DisplayUtils.AttachParticle("Battle_ChestMedium_Impact", chestObject.transform, isModalChest);
                
                if(!isModalChest)
                    StartCoroutine(BossChestShake(Camera.main.gameObject, 0.05f, 0.52f, 0.4f));
                
                break;

            case ChestTypes.SMALL:
                SoundManager.ExecuteSoundEvent("ChestDrop_Small");
                chestOffset = new Vector3(0, (isModalChest ? -36 : 20) , 0);
                chestObject = GameObject.Instantiate((GameObject)Resources.Load("UI/Prefabs/Assets/TreasureChest_Small", typeof(GameObject)));
                DisplayUtils.AttachParticle("Battle_ChestSmall_Impact", chestObject.transform, isModalChest);
                break;

            case ChestTypes.GIFT_CHEST:
                SoundManager.ExecuteSoundEvent("ChestDrop_Small");
                chestOffset = new Vector3(0, (isModalChest ? -36 : 20) , 0);
                chestObject = GameObject.Instantiate((GameObject)Resources.Load("UI/Prefabs/Assets/TreasureChest_Gift", typeof(GameObject)));
                DisplayUtils.AttachParticle("Battle_ChestSmall_Impact", chestObject.transform, isModalChest);
                break;

            case ChestTypes.RewardMedium:
                SoundManager.ExecuteSoundEvent("ChestDrop_Medium");
                chestOffset = new Vector3(0, (isModalChest ? -16 : 35) , 0);
                chestObject = GameObject.Instantiate((GameObject)Resources.Load("UI/Prefabs/Assets/TreasureChest_Medium", typeof(GameObject)));
                DisplayUtils.AttachParticle("Battle_ChestMedium_Impact", chestObject.transform, false);
                
                if(!isModalChest)
                    StartCoroutine(BossChestShake(Camera.main.gameObject, 0.05f, 0.52f, 0.4f));
                
                break;

            // An unknown type only logs; chestObject stays null and the null check below takes
            // over.
            default:
                Debug.LogError("iChest.Begin : Unknown Chest Type [" + chest.ChestType.ToString() + "]");
                break;
        }
        
        // A missing chest object only logs. The rest of Begin still runs, so the tap prompt still
        // appears.
        if (chestObject == null)
        {
            Debug.LogError("iChest.Begin : Chest object is null.");
        }
        else
        {
            chestTransform = chestObject.transform;
            
            // Modal mode renders the 3D chest into the RawImage at scale 3. World mode resets
            // rotation, puts it at z = -5.5 with scale 5, moves the whole hierarchy to the Default
            // layer and gives it a blob shadow.
            if (isModalChest)
            {
                ChestRenderer.Render3D(chestObject);
                DisplayUtils.SetAlpha(ChestRenderer, 1);
                chestTransform.localScale = Vector3.one * 3;
            }
            else
            {
                chestTransform.localEulerAngles = Vector3.zero;
                chestTransform.localPosition = new Vector3(0, 0, -5.5f);
                chestTransform.localScale = Vector3.one * 5;
                
                chestObject.layer = LayerMask.NameToLayer("Default");
                DisplayUtils.SetLayerRecursively(chestTransform, "Default");
                
                BlobShadow.Create(chestTransform);
            }
            
            chestObject.name = "TreasureChest_" + chest.ChestType.ToString();
            // The prefab must carry an Animation component with a "drop" clip; later steps also
            // play "rumble", "open" and "tap".
            chestObject.GetComponent<Animation>().Play("drop");
        }
        
        if (isModalChest)
        {
            DisplayUtils.SetAlpha(Burst, 0);
            LeanTween.alpha(Burst.gameObject, 0.25F, 0.5F).setEase(LeanTweenType.easeOutQuad);   
        }
        else
        {
            DisplayUtils.SetAlpha(Burst, 0);
        }
        
        yield return new WaitForSeconds(0.1F);
        
        if (isModalChest)
        {
            Title.alpha = 0;
            LeanTween.alpha(Title.gameObject, 1, 0.2F).setEase(LeanTweenType.easeOutQuad);
            
            Subject.alpha = 0;
            LeanTween.alpha(Subject.gameObject, 1, 0.3F).setEase(LeanTweenType.easeOutQuad);
            
            yield return new WaitForSeconds(0.5F);
        }
        
        // In modal mode the prompt appears 1.5 s after the title fade starts (0.5 + 1.0 s); in
        // world mode after 1.0 s.
        yield return new WaitForSeconds(1.0F);
        if (isModalChest)
        {
            TapToOpen.transform.localPosition = TapToOpen.transform.localPosition;
        }
        else
        {
            // World mode raises the prompt by 266 units from its current position.
            TapToOpen.transform.localPosition = TapToOpen.transform.localPosition + Vector3.up*266;
        }
        TapToOpen.SetActive(true);
        // Waits one frame after activating the prompt before starting its fade.
        yield return null;
        
        DisplayUtils.FadeUIObjectOpacity(TapToOpen, 0, 1, 0.2F);
        
        //wait for input
        progress = Progressions.Dropped;
        
        if (chestObject != null)
            chestObject.GetComponent<Animation>().Play("rumble");
    }
    
    /// <summary>
    /// Sets Opened first, so taps during the whole reward sequence are ignored. Each reward type
    /// then runs the same steps: wait for TapAnimation, show a popup with NextSequence as its
    /// callback, credit the account unless fake, and wait until sequenceReady is set.
    /// </summary>
    IEnumerator OpenSequence()
    {
        TapToOpen.SetActive(false);
        progress = Progressions.Opened;
        
        SoundManager.ExecuteSoundEvent("ChestOpened");
        
        if (chestObject != null)
            chestObject.GetComponent<Animation>().Play("open");

        switch (chest.ChestType)
        {
            case ChestTypes.BOSS:
                // Open particles are placed 150 units behind the chest's local position.
                DisplayUtils.AttachParticle("Battle_ChestBoss_Open", chestTransform, isModalChest).transform.localPosition = chestTransform.localPosition + Vector3.back * 150;
                DisplayUtils.AttachParticle("Battle_ChestBoss_OpenFlash", chestTransform, isModalChest).transform.localPosition = chestTransform.localPosition + Vector3.back * 150;
                break;
            
            case ChestTypes.LARGE:
            case ChestTypes.LOCKED:
            case ChestTypes.CRATE:
                DisplayUtils.AttachParticle("Battle_ChestLarge_Open", chestTransform, isModalChest).transform.localPosition = chestTransform.localPosition + Vector3.back * 150;
                
                break;

            case ChestTypes.NORMAL:
            case ChestTypes.RewardMedium:
                DisplayUtils.AttachParticle("Battle_ChestMedium_Open", chestTransform, isModalChest).transform.localPosition = chestTransform.localPosition + Vector3.back * 150;
                break;

            case ChestTypes.SMALL:
            case ChestTypes.GIFT_CHEST:
                DisplayUtils.AttachParticle("Battle_ChestSmall_Open", chestTransform, isModalChest).transform.localPosition = chestTransform.localPosition + Vector3.back * 150;
                break;

            default:
                Debug.LogError("iChest.Begin : Unknown Chest Type [" + chest.ChestType.ToString() + "]");
                break;
        }

        // Gives the open animation and particles 0.3 s before the first reward popup.
        yield return new WaitForSeconds(0.3F);

        float elapsed = 0;
        
        // Fields of zero or less are skipped. Rewards are credited when their popup appears, not
        // when it is dismissed. After 1.8 s the popup is hidden again every frame, but the loop
        // ends only when NextSequence runs.
        if (chest.Gold > 0) // GOLD
        {
            sequenceReady = false;
            yield return StartCoroutine(TapAnimation());
            
            ModalTextPopup.Show(Localization.GetString(3679), LogCharacters.Gold + "" + chest.Gold, NextSequence, chestOffset, false);
            if (!isFakeChest)
                Account.Gold += chest.Gold;
            
            elapsed = 0;
            
            while (sequenceReady == false)
            {
                yield return null;
                elapsed += Time.deltaTime;
                
                if (elapsed > 1.8F)
                    ModalTextPopup.Hide();
            }
        }
        
        if (chest.Orbs > 0) // ORBS
        {
            sequenceReady = false;
            yield return StartCoroutine(TapAnimation());
            
            ModalTextPopup.Show(Localization.GetString(3679), LogCharacters.Orb + "" + chest.Orbs, NextSequence, chestOffset, false);
            if (!isFakeChest)
                Account.Orbs += chest.Orbs;
            
            elapsed = 0;
            
            while (sequenceReady == false)
            {
                yield return null;
                elapsed += Time.deltaTime;
                
                if (elapsed > 1.8F)
                    ModalTextPopup.Hide();
            }
        }

        if (chest.Gems > 0) // GEMS
        {
            sequenceReady = false;
            yield return StartCoroutine(TapAnimation());
            
            ModalTextPopup.Show(Localization.GetString(3679), LogCharacters.Gem + "" + chest.Gems, NextSequence, chestOffset, false);
            if (!isFakeChest)
                Account.Gems += chest.Gems;
            
            elapsed = 0;
            
            while (sequenceReady == false)
            {
                yield return null;
                elapsed += Time.deltaTime;
                
                if (elapsed > 1.8F)
                    ModalTextPopup.Hide();
            }
        }

        if (chest.Tokens > 0) // TOKENS
        {
            sequenceReady = false;
            yield return StartCoroutine(TapAnimation());
            
            ModalTextPopup.Show(Localization.GetString(3679), LogCharacters.Token + "" + chest.Tokens, NextSequence, chestOffset, false);
            if (!isFakeChest)
                Account.Tokens += chest.Tokens;
            
            elapsed = 0;
            
            while (sequenceReady == false)
            {
                yield return null;
                elapsed += Time.deltaTime;
                
                if (elapsed > 1.8F)
                    ModalTextPopup.Hide();
            }
        }

        // Items are shown but not credited to Account here.
        if (chest.Item > 0) // ITEM
        {
            sequenceReady = false;
            yield return StartCoroutine(TapAnimation());
            
            ModalLootPopup.ShowItem(Localization.GetString(3679), chest.Item, NextSequence, chestOffset, false);
            
            elapsed = 0;

            while (sequenceReady == false)
            {
                yield return null;
                elapsed += Time.deltaTime;
                
                if (elapsed > 1.8F)
                    ModalLootPopup.Hide();
            }
        }
        
        if (chest.BattleBoost > 0) // BBOOST
        {
            sequenceReady = false;
            yield return StartCoroutine(TapAnimation());
            
            ModalLootPopup.ShowBattleBoost(Localization.GetString(3684), chest.BattleBoost, NextSequence, chestOffset, false);
            // Adds the chest's battle boost with a count of 1.
            if (!isFakeChest)
                Account.AddBattleBoost(chest.BattleBoost, 1);
            
            elapsed = 0;

            while (sequenceReady == false)
            {
                yield return null;
                elapsed += Time.deltaTime;
                
                if (elapsed > 1.8F)
                    ModalLootPopup.Hide();
            }
        }

        if (chest.ItemCrates > 0) // ITEM CRATE
        {
            sequenceReady = false;
            yield return StartCoroutine(TapAnimation());

            // The count is appended only when above one: 3 crates give the label plus " ^3", while
            // 1 crate gives the label alone. The same rule holds for the four crate blocks below.
            ModalLootPopup.ShowReward(Localization.GetString(3679), Localization.GetString(Localization.CommonStrings.Item_Crate) + (chest.ItemCrates > 1 ? " ^" + chest.ItemCrates : string.Empty), 147, NextSequence, chestOffset, false);
            if (!isFakeChest)
                Account.account.StandardItemCrates += chest.ItemCrates;
            
            elapsed = 0;
            while (sequenceReady == false)
            {
                yield return null;
                elapsed += Time.deltaTime;
                
                if (elapsed > 1.8F)
                    ModalLootPopup.Hide();
            }
        }
        
        if (chest.PremiumItemCrates > 0) // PREMIUM ITEM CRATE
        {
            sequenceReady = false;
            yield return StartCoroutine(TapAnimation());

            ModalLootPopup.ShowReward(Localization.GetString(3679), Localization.GetString(5317) + (chest.PremiumItemCrates > 1 ? " ^" + chest.PremiumItemCrates : string.Empty), 148, NextSequence, chestOffset, false);
            if (!isFakeChest)
                Account.account.PremiumItemCrates += chest.PremiumItemCrates;
            
            elapsed = 0;
            while (sequenceReady == false)
            {
                yield return null;
                elapsed += Time.deltaTime;
                
                if (elapsed > 1.8F)
                    ModalLootPopup.Hide();
            }
        }
        
        if (chest.CharacterCrates > 0) // CHARACTER CRATE
        {
            sequenceReady = false;
            yield return StartCoroutine(TapAnimation());
            
            ModalLootPopup.ShowReward(Localization.GetString(3679), Localization.GetString(5209) + (chest.CharacterCrates > 1 ? " ^" + chest.CharacterCrates : string.Empty), 149, NextSequence, chestOffset, false);
            if (!isFakeChest)
                Account.account.StandardCharacterCrates += chest.CharacterCrates;
            
            elapsed = 0;
            while (sequenceReady == false)
            {
                yield return null;
                elapsed += Time.deltaTime;
                
                if (elapsed > 1.8F)
                    ModalLootPopup.Hide();
            }
        }
        
        if (chest.PremiumCharacterCrates > 0) // PREMIUM CHARACTER CRATE
        {
            sequenceReady = false;
            yield return StartCoroutine(TapAnimation());
            
            ModalLootPopup.ShowReward(Localization.GetString(3679), Localization.GetString(5318) + (chest.PremiumCharacterCrates > 1 ? " ^" + chest.PremiumCharacterCrates : string.Empty), 150, NextSequence, chestOffset, false);
            if (!isFakeChest)
                Account.account.PremiumCharacterCrates += chest.PremiumCharacterCrates;
            
            elapsed = 0;
            while (sequenceReady == false)
            {
                yield return null;
                elapsed += Time.deltaTime;
                
                if (elapsed > 1.8F)
                    ModalLootPopup.Hide();
            }
        }
        
        if (chest.EliteCharacterCrates > 0) // ELITE CHARACTER CRATE
        {
            sequenceReady = false;
            yield return StartCoroutine(TapAnimation());
            
            ModalLootPopup.ShowReward(Localization.GetString(3679), Localization.GetString(5380) + (chest.EliteCharacterCrates > 1 ? " ^" + chest.EliteCharacterCrates : string.Empty), 151, NextSequence, chestOffset, false);
            if (!isFakeChest)
                Account.account.EliteCharacterCrates += chest.EliteCharacterCrates;
            
            elapsed = 0;
            while (sequenceReady == false)
            {
                yield return null;
                elapsed += Time.deltaTime;
                
                if (elapsed > 1.8F)
                    ModalLootPopup.Hide();
            }
        }

        // Ending: vanish particle, then the chest shrinks to 1% of its scale over 0.2 s, then the
        // backdrop fades out over 0.4 s.
        DisplayUtils.AttachParticle("Battle_Chest_Vanish", chestTransform, isModalChest);
        yield return new WaitForSeconds(0.2F);
        
        LeanTween.scale(chestObject, chestTransform.localScale * 0.01F, 0.2F);
        yield return new WaitForSeconds(0.2F);
        
        Modal.CrossFadeAlpha(0, 0.4F, false);
        yield return new WaitForSeconds(0.4F);

        // The completion callback runs before the chest is destroyed and the menu closes.
        if (cachedCompletionCallback != null)
            cachedCompletionCallback();
        
        if (chestObject != null)
            GameObject.Destroy(chestObject);
        
        Close();
    }

    /// <summary>
    /// Passed to each reward popup; lets the waiting loop in OpenSequence move on.
    /// </summary>
    void NextSequence()
    {
        sequenceReady = true;
    }
    
    /// <summary>
    /// The first call only sets firstTapped and returns at once. Later calls play the "tap" clip,
    /// if a chest exists, and wait 0.25 s before the next popup.
    /// </summary>
    IEnumerator TapAnimation()
    {
        if (!firstTapped)
        {
            firstTapped = true;
            
            yield break;
        }
        
        if (chestObject != null)
            chestObject.GetComponent<Animation>().Play("tap");
        
        yield return new WaitForSeconds(0.25F);
    }
    
    /// <summary>
    /// Only Dropped and Completed do anything; taps in Init or Opened are ignored. Completed runs
    /// the completion callback and closes the menu.
    /// </summary>
    public void OnTap()
    {
        switch (progress)
        {
            case Progressions.Init:
                break;
            
            case Progressions.Dropped:
                StartCoroutine(OpenSequence());
                break;

            case Progressions.Opened:
                break;

            case Progressions.Completed:
                if (cachedCompletionCallback != null)
                    cachedCompletionCallback();
                
                Close();
                break;
        }
    }
}
