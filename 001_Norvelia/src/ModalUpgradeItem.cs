/*
 * Shows a modal for upgrading one item. The static Show stores the item and an optional completion
 * callback, and Awake reads them to check the item, fill the labels, spawn the item's 3D model and
 * slide the panel in. Tapping upgrade calls Account.UpgradeItem and locks the panel. The
 * upgrade-response event then plays a normal, bonus or failed animation according to the level
 * change, and each animation refreshes the labels and cost and unlocks the panel when it ends. The
 * isReady flag makes both buttons ignore taps while any sequence runs.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using TorlaNex.MightAndMayhem;
using TorlaNex.MightAndMayhem.Client.Data;

using UnityResources = UnityEngine.Resources;

public class ModalUpgradeItem : UI_Menu
{
    /// <summary>
    /// Carries the item from Show to Awake, since Awake takes no arguments. The animation sequences
    /// and UpdateUpgradeCost also read it, and Show only replaces it when no instance is active.
    /// </summary>
    private static ItemData CurrentItem;
    /// <summary>
    /// Set in Awake. Show returns early while it is non-null, so Show opens only one of these
    /// modals at a time.
    /// </summary>
    public static ModalUpgradeItem ActiveInstance;

    /// <summary>
    /// Invoked only at the end of CloseSequence. Hide closes without calling it.
    /// </summary>
    private static System.Action cachedCompletionCallback;

    public GameObject Background;
    public GameObject Content;
    public GameObject UpgradeButton;

    public LocalizedText Level;
    public LocalizedText Name;
    public LocalizedText Info;
    public LocalizedText Description;
    public LocalizedText Cost;
    public LocalizedText LevelUpSubText;
    public LocalizedText LevelUpText;

    public RawImage ItemContainer;
    public Image QualityIcon;
    public Image UpgradeButtonBG;

    /// <summary>
    /// The instantiated item prefab drawn into ItemContainer. The sequences shake it and attach
    /// their particles to its parent transform.
    /// </summary>
    private GameObject activeModel;

    /// <summary>
    /// True only between animated sequences. OnUpgradeTapped and OnCloseTapped return early while
    /// it is false.
    /// </summary>
    private bool isReady;

    

    /// <summary>
    /// If a modal is already active, the new item and callback are dropped rather than replacing
    /// the open ones. The statics are set before Display so that Awake can read them.
    /// </summary>
    public static void Show( ItemData itemData, System.Action completionCallback = null )
    {
        if ( ModalUpgradeItem.ActiveInstance != null )
        {
            return;
        }

        cachedCompletionCallback = completionCallback;
        CurrentItem = itemData;
        Display( "ModalUpgradeItem" );
    }

    /// <summary>
    /// Closes at once, skipping both the slide-out in CloseSequence and the completion callback.
    /// </summary>
    public static void Hide()
    {
        if ( ActiveInstance == null )
        {
            return;
        }

        ActiveInstance.Close();
    }

    /// <summary>
    /// ActiveInstance is set before validation, so a failed check still records this instance
    /// before it closes.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        ModalUpgradeItem.ActiveInstance = this;

        if ( CurrentItem == null )
        {
            Debug.LogError( "ModalUpgradeItem.Init: Item is null." );
            base.Close();
            return;
        }

        if ( !GameMetadata.Items.ContainsKey( CurrentItem.ItemId ) )
        {
            Debug.LogError( "ModalUpgradeItem.Init: Invalid Upgrade Item" );
            base.Close();
            return;
        }

        // Subscribed only after validation passes. OnDestroy removes it, and in C# removing a
        // handler that was never added does nothing.
        GameOperations.OnItemUpgradeResponseReceived += OnItemUpgradeResponseReceived;

        // Both level-up labels start transparent, so nothing shows until a sequence fades them in.
        LevelUpSubText.alpha = 0f;
        LevelUpText.alpha = 0f;

        // Cast the Item
        TorlaNex.MightAndMayhem.Client.Data.Item item = GameMetadata.Items[CurrentItem.ItemId];

        // Initialize the Base UI
        Name.SetText( CurrentItem.GetLocalizedName() );
        Description.SetText( CurrentItem.GetLocalizedDescription() );
        Level.SetText( CurrentItem.GetHeaderDisplayItemLevel() );
        DisplayUtils.SetItemQualityIcon( item.ID, QualityIcon );

        // Initialize the GUI
        DisplayUtils.SetUIObjectOpacity( Background, 0f );

        // Hide Content
        Content.transform.localPosition = ( Vector3.up * ( Screen.height * 2 ) );

        // Set Upgrade Button visible
        UpgradeButton.SetActive( CurrentItem.ItemLevel < 10 && item.Quality != ItemQualities.EXALTED );        

        // Item Model
        activeModel = GameObject.Instantiate( UnityResources.Load( string.Format( "Asset Bundles/Items/I1/Item_{0}/prefabs/Item_{0}", item.ID ), typeof( GameObject ) ) ) as GameObject;
        
        // The model above is loaded from Resources by a path that uses the item ID twice, e.g. ID
        // 42 gives Item_42/prefabs/Item_42. Render3D returns the camera, which gets orthographic
        // size 500 with the model pushed to z 500.
        Camera itemCamera = ItemContainer.Render3D( activeModel );
        activeModel.transform.localPosition = new Vector3( 0f, 0f, 500f );
        itemCamera.orthographicSize = 500f;
        DisplayUtils.SetAlpha( ItemContainer, 1f );

        // Above this, the upgrade button is shown only below level 10 and for items that are not
        // EXALTED: level 9 shows it, level 10 hides it.
        UpdateUpgradeCost();

        // Until this slide-in finishes, isReady stays false and taps are ignored.
        StartCoroutine( this.OpenSequence() );
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        GameOperations.OnItemUpgradeResponseReceived -= OnItemUpgradeResponseReceived;
    }



    #region Display Coroutines

    /// <summary>
    /// Fades the background to 75% over 0.25s. At 0.2s it starts sliding the content from where
    /// Awake parked it, two screen heights up (2160 px on a 1080 px screen). It sets isReady at
    /// 0.5s, when the 0.3s slide ends.
    /// </summary>
    IEnumerator OpenSequence()
    {
        this.isReady = false;

        LeanTween.alpha( this.Background.gameObject, 0.75f, 0.25f );

        yield return new WaitForSeconds( 0.2f );

        LeanTween.moveLocal( this.Content, Vector3.zero, 0.30f ).setEase( LeanTweenType.easeOutCubic );

        yield return new WaitForSeconds( 0.30f );

        isReady = true;
    }

    /// <summary>
    /// Reverses OpenSequence: the content slides two screen heights down and the background fades
    /// from 0.2s. At 0.5s the cached callback runs, then Close.
    /// </summary>
    IEnumerator CloseSequence()
    {
        LeanTween.moveLocal( this.Content, Vector3.up * ( Screen.height * -2 ), 0.30f ).setEase( LeanTweenType.easeInOutCubic );

        yield return new WaitForSeconds( 0.2f );

        LeanTween.alpha( this.Background.gameObject, 0f, 0.25f );

        yield return new WaitForSeconds( 0.30f );

        if( cachedCompletionCallback != null )
        {
            cachedCompletionCallback();
        }
        this.Close();
    }

    /// <summary>
    /// Plays the animation for a one-level gain. LevelUpText shrinks to 1% and then tweens back to
    /// its captured scale while the particle and shake play. The item labels are reread from
    /// CurrentItem midway through. After about 2.8s of waits, the button, cost and isReady are
    /// restored.
    /// </summary>
    IEnumerator RunUpgradeSequence()
    {
        this.isReady = false;

        // A copy of the label's resting scale. Restoring it at the end stops the 1% shrink and
        // punch tweens from piling up across repeated upgrades.
        Vector3 textScale = new Vector3( this.LevelUpText.cachedTransform.localScale.x, this.LevelUpText.cachedTransform.localScale.y, this.LevelUpText.cachedTransform.localScale.z );
        
        this.LevelUpText.cachedTransform.localScale = textScale * 0.01f;
        this.LevelUpText.color = new Color( 0.65f, 1f, 1f );
        this.LevelUpText.alpha = 0f;
        this.LevelUpText.SetText( LocalizationKeys.Upgrade_ItemUpgrade );

        yield return new WaitForSeconds( 0.1f );
        
        DisplayUtils.AttachParticle( @"Workshop_UpgradeComplete_Modal", activeModel.transform.parent, true );
        
        yield return new WaitForSeconds( 1f );
        
        LeanTween.shakePosition( this.activeModel, 15f, 1.2f );
        
        Name.SetText( CurrentItem.GetLocalizedName() );
        Description.SetText( CurrentItem.GetLocalizedDescription() );
        Level.SetText( CurrentItem.GetHeaderDisplayItemLevel() );

        LeanTween.alpha( this.LevelUpText.gameObject, 1f, 0.1f );
        LeanTween.scale( this.LevelUpText.gameObject, textScale, 0.1f );
        yield return new WaitForSeconds( 0.1f );

        LeanTween.punchScale( this.LevelUpText.gameObject, 0.2f, 0.3f );
        yield return new WaitForSeconds( 0.30f );

        LeanTween.alpha( this.LevelUpText.gameObject, 0f, 0.3f );
        
        yield return new WaitForSeconds( 0.30f );

        this.LevelUpText.cachedTransform.localScale = textScale;

        yield return new WaitForSeconds( 1f );
        
        // Shows the button again while the level is below 10: going from 8 to 9 keeps it, going
        // from 9 to 10 hides it.
        this.UpgradeButton.SetActive( CurrentItem.ItemLevel < 10 );
        UpdateUpgradeCost();
        
        isReady = true;
    }

    /// <summary>
    /// Same flow as RunUpgradeSequence, for a gain of more than one level. It adds LevelUpSubText
    /// with its own captured scale, shakes twice as hard (30 against 15) and brings the subtext in
    /// 0.1s ahead of the header. It runs about 2.9s in total.
    /// </summary>
    IEnumerator RunBonusUpgradeSequence()
    {
        Debug.Log( "Running Bonus Upgrade Sequence" );
        this.isReady = false;

        // Levels Vector3
        Vector3 textScale = new Vector3( this.LevelUpText.cachedTransform.localScale.x, this.LevelUpText.cachedTransform.localScale.y, this.LevelUpText.cachedTransform.localScale.z );
        Vector3 bonusScale = new Vector3( this.LevelUpSubText.cachedTransform.localScale.x, this.LevelUpSubText.cachedTransform.localScale.y, this.LevelUpSubText.cachedTransform.localScale.z );

        // Header
        this.LevelUpText.cachedTransform.localScale = textScale * 0.01f;
        this.LevelUpText.color = new Color( 0.65f, 1f, 1f );
        this.LevelUpText.alpha = 0f;
        this.LevelUpText.SetText( LocalizationKeys.Upgrade_ItemUpgrade );

        // Bonus Text
        this.LevelUpSubText.cachedTransform.localScale = bonusScale * 0.01f;
        this.LevelUpSubText.color = new Color( 0.65f, 1f, 1f );
        this.LevelUpSubText.alpha = 0f;
        this.LevelUpSubText.SetText( LocalizationKeys.Upgrade_BonusLevel );

        // Wait a beat
        yield return new WaitForSeconds( 0.1f );
        
        // Particle!!
        DisplayUtils.AttachParticle( @"Workshop_UpgradeCompleteBonus_Modal", activeModel.transform.parent, true );
        
        // Wait!
        yield return new WaitForSeconds( 1f );
        
        // Twitch
        LeanTween.shakePosition( this.activeModel, 30f, 1.2f );
        
        // Update Item Labels
        Name.SetText( CurrentItem.GetLocalizedName() );
        Description.SetText( CurrentItem.GetLocalizedDescription() );
        Level.SetText( CurrentItem.GetHeaderDisplayItemLevel() );

        // Show Text Labels with Tween
        LeanTween.alpha( this.LevelUpSubText.gameObject, 1f, 0.1f );
        LeanTween.scale( this.LevelUpSubText.gameObject, bonusScale, 0.1f );
        yield return new WaitForSeconds( 0.1f );

        LeanTween.alpha( this.LevelUpText.gameObject, 1f, 0.1f );
        LeanTween.scale( this.LevelUpText.gameObject, textScale, 0.1f );
        LeanTween.punchScale( this.LevelUpSubText.gameObject, 0.2f, 0.3f );
        yield return new WaitForSeconds( 0.1f );

        LeanTween.punchScale( this.LevelUpText.gameObject, 0.2f, 0.3f );
        yield return new WaitForSeconds( 0.30f );

        LeanTween.alpha( this.LevelUpText.gameObject, 0f, 0.3f );
        LeanTween.alpha( this.LevelUpSubText.gameObject, 0f, 0.3f );
        
        yield return new WaitForSeconds( 0.30f );

        this.LevelUpText.cachedTransform.localScale = textScale;
        this.LevelUpSubText.cachedTransform.localScale = bonusScale;

        yield return new WaitForSeconds( 1f );

        this.UpgradeButton.SetActive( CurrentItem.ItemLevel < 10 );
        UpdateUpgradeCost();

        this.isReady = true;
    }

    /// <summary>
    /// Failure sequence: red tint and a reset-to-base message; the labels and cost are refreshed at the end.
    /// </summary>
    IEnumerator RunUpgradeFailedSequence()
    {
        this.isReady = false;

        // Levels Vector3
        Vector3 textScale = new Vector3( this.LevelUpText.cachedTransform.localScale.x, this.LevelUpText.cachedTransform.localScale.y, this.LevelUpText.cachedTransform.localScale.z );
        Vector3 bonusScale = new Vector3( this.LevelUpSubText.cachedTransform.localScale.x, this.LevelUpSubText.cachedTransform.localScale.y, this.LevelUpSubText.cachedTransform.localScale.z );

        // Header
        this.LevelUpText.cachedTransform.localScale = textScale * 0.01f;
        this.LevelUpText.color = new Color( 1f, 0.65f, 0.65f );
        this.LevelUpText.alpha = 0f;
        this.LevelUpText.SetText( LocalizationKeys.Upgrade_UpgradeFailed );

        // Bonus Text
        this.LevelUpSubText.cachedTransform.localScale = bonusScale * 0.01f;
        this.LevelUpSubText.color = new Color( 1f, 0.65f, 0.65f );
        this.LevelUpSubText.alpha = 0f;
        this.LevelUpSubText.SetText( LocalizationKeys.Upgrade_ResetToBase );

        // Wait a beat
        yield return new WaitForSeconds( 0.1f );

        // Particle!!
        if( activeModel != null )
        {
            DisplayUtils.AttachParticle( @"Workshop_UpgradeFailed_Modal", activeModel.transform.parent, true );
        }

        // Wait!
        yield return new WaitForSeconds( 0.25f );

        // Twitch
        LeanTween.shakePosition( this.activeModel, 30f, 1.25f );

        // Wait for the particles and the bonus wheel spin
        yield return new WaitForSeconds( 1.25f );

        // Show Text Labels with Tween
        LeanTween.alpha( this.LevelUpSubText.gameObject, 1f, 0.1f );
        LeanTween.scale( this.LevelUpSubText.gameObject, bonusScale, 0.1f );
        yield return new WaitForSeconds( 0.1f );

        LeanTween.alpha( this.LevelUpText.gameObject, 1f, 0.1f );
        LeanTween.scale( this.LevelUpText.gameObject, textScale, 0.1f );
        LeanTween.punchScale( this.LevelUpSubText.gameObject, 0.2f, 0.3f );
        yield return new WaitForSeconds( 0.1f );

        LeanTween.punchScale( this.LevelUpText.gameObject, 0.2f, 0.3f );
        yield return new WaitForSeconds( 0.30f );

        LeanTween.alpha( this.LevelUpText.gameObject, 0f, 0.3f );
        LeanTween.alpha( this.LevelUpSubText.gameObject, 0f, 0.3f );
        
        yield return new WaitForSeconds( 0.30f );

        this.LevelUpText.cachedTransform.localScale = textScale;
        this.LevelUpSubText.cachedTransform.localScale = bonusScale;

        // Here the labels refresh only after the roughly 2.4s animation, while the success
        // sequences refresh them midway.
        this.UpgradeButton.SetActive( CurrentItem.ItemLevel < 10 );
        Name.SetText( CurrentItem.GetLocalizedName() );
        Description.SetText( CurrentItem.GetLocalizedDescription() );
        Level.SetText( CurrentItem.GetHeaderDisplayItemLevel() );
        UpdateUpgradeCost();
        
        this.isReady = true;
    }


    /// <summary>
    /// Prices the upgrade from the item's cost at its current level, adjusted for the ITEM_UPGRADE
    /// sale type. The button sprite turns inactive when gold is short: at a cost of 500, 500 gold
    /// gives the active sprite and 499 the inactive one. Only the sprite changes; OnUpgradeTapped
    /// goes by the result of Account.UpgradeItem.
    /// </summary>
    void UpdateUpgradeCost()
    {
        // Cost
        TorlaNex.MightAndMayhem.Client.Data.Item item = GameMetadata.Items[CurrentItem.ItemId];
        int cost = GameMetadata.GetCostAdjustmentForSaleType( SaleTypes.ITEM_UPGRADE, item.GetUpgradeCost( CurrentItem.ItemLevel ) );
        Cost.SetText( cost.ToString() );
        UpgradeButtonBG.sprite = SpriteMap.GetSprite( ( Account.Gold >= cost) ? @"button_main_action" : @"button_main_inactive" );
    }

    /// <summary>
    /// Grows, punches and fades LevelUpText with any string over about 1.1s. Unlike the upgrade
    /// sequences, it leaves isReady and the text color unchanged. ShowPopupSubText does the same
    /// for LevelUpSubText.
    /// </summary>
    IEnumerator ShowPopupText( string text )
    {
        this.LevelUpText.SetText( text );
        Vector3 textScale = new Vector3( this.LevelUpText.cachedTransform.localScale.x, this.LevelUpText.cachedTransform.localScale.y, this.LevelUpText.cachedTransform.localScale.z );
        
        this.LevelUpText.cachedTransform.localScale = textScale * 0.01f;
        this.LevelUpText.alpha = 0f;
        
        LeanTween.alpha( this.LevelUpText.gameObject, 1f, 0.1f );
        LeanTween.scale( this.LevelUpText.gameObject, textScale, 0.1f );
        yield return new WaitForSeconds( 0.1f );

        LeanTween.punchScale( this.LevelUpText.gameObject, 0.2f, 0.3f );
        yield return new WaitForSeconds( 0.5f );

        LeanTween.alpha( this.LevelUpText.gameObject, 0f, 0.3f );
        yield return new WaitForSeconds( 0.5f );

        this.LevelUpText.cachedTransform.localScale = textScale;
    }

    IEnumerator ShowPopupSubText( string text )
    {
        this.LevelUpSubText.SetText( text );
        Vector3 textScale = new Vector3( this.LevelUpSubText.cachedTransform.localScale.x, this.LevelUpSubText.cachedTransform.localScale.y, this.LevelUpSubText.cachedTransform.localScale.z );

        this.LevelUpSubText.cachedTransform.localScale = textScale * 0.01f;
        this.LevelUpSubText.alpha = 0f;
        
        LeanTween.alpha( this.LevelUpSubText.gameObject, 1f, 0.1f );
        LeanTween.scale( this.LevelUpSubText.gameObject, textScale, 0.1f );
        yield return new WaitForSeconds( 0.1f );

        LeanTween.punchScale( this.LevelUpSubText.gameObject, 0.2f, 0.3f );
        yield return new WaitForSeconds( 0.5f );

        LeanTween.alpha( this.LevelUpSubText.gameObject, 0f, 0.3f );
        yield return new WaitForSeconds( 0.5f );

        this.LevelUpSubText.cachedTransform.localScale = textScale;
    }

    #endregion

    #region Server Callbacks

    /// <summary>
    /// Picks the animation by LevelAdjustment: 1 plays the normal sequence, 0 or below the failure
    /// one, above 1 the bonus one (e.g. 3 plays the bonus). The sequences display CurrentItem, not
    /// the item looked up here.
    /// </summary>
    void OnItemUpgradeResponseReceived( ItemUpgradeResponseModel response )
    {
        ItemData item = Account.GetItem( response.ItemGuid );
        if( item == null )
        {
            Debug.LogErrorFormat( "The upgraded item [{0}] does not exist on the Account", response.ItemGuid );
            return;
        }

        if( response.LevelAdjustment == 1 )
        {
            StartCoroutine( RunUpgradeSequence() );
        }
        else if( response.LevelAdjustment <= 0 )
        {
            StartCoroutine( RunUpgradeFailedSequence() );
        }
        else if( response.LevelAdjustment > 1 )
        {
            StartCoroutine( RunBonusUpgradeSequence() );
        }
    }

    #endregion



    #region UI Callbacks

    /// <summary>
    /// Checks run in order: not ready, no item, then the account call, and any failure leaves the
    /// modal unchanged. On success the button hides and input stays locked until a sequence started
    /// by the response sets isReady again.
    /// </summary>
    public void OnUpgradeTapped()
    {
        if( !isReady )
        {
            return;
        }
        else if( CurrentItem == null )
        {
            return;
        }
        else if( !Account.UpgradeItem( CurrentItem.ItemGuid ) ) 
        {
            return;
        }
        
        SoundManager.ExecuteSoundEvent( @"OnPurchase" );
        this.UpgradeButton.SetActive( false );
        isReady = false;
    }

    /// <summary>
    /// Clears isReady before starting CloseSequence, so a second tap cannot start a second close.
    /// </summary>
    public void OnCloseTapped()
    {
        if( !isReady )
        {
            return;
        }

        isReady = false;
        SoundManager.ExecuteSoundEvent( @"ModalMenuClick" );
        StartCoroutine( CloseSequence() );
    }

    #endregion
}
