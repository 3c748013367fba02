/*
 * Runs the barracks screen. It lists the player's characters as cloned nodes in a scrolling grid,
 * shows the selected character's stats, abilities, equipment slots and a 3D model, and can swap to
 * a crate view that slides in where the selection panel was. Awake subscribes to Account and
 * GameOperations events and builds the grid, and OnDestroy removes those handlers. A selection,
 * whether from a tap, a rebuild or a remote call, goes through CharacterNodeSelected into
 * RebuildCharacterPanel and UpdateCharacterModel, which loads the model in a coroutine. The
 * isReady flag blocks most tap handlers while a coroutine sequence is playing, and the two static
 * defaults carry the wanted selection into the next RebuildBarracks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.MightAndMayhem.Client.Models;
using TorlaNex.Social.Models;
using UnityEngine;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;

/// <summary>
/// Menu component that owns one character selection or one crate selection at a time, never both:
/// choosing a crate nulls selectedCharacterNode, and choosing a character resets activeCrateType to
/// None.
/// </summary>
public class BarracksMenu : UI_Menu
{
    #region Members

    /// <summary>
    /// Guid that the next RebuildBarracks selects in preference to the current node. That method
    /// consumes it and resets it to Guid.Empty, and CharacterNodeSelected writes it again. Because
    /// it is static it outlives the menu, so reopening the barracks reselects the last character.
    /// </summary>
    public static Guid DefaultCharacterTarget = Guid.Empty;
    /// <summary>
    /// When true at the end of RebuildBarracks, the crate view is selected instead of a character.
    /// The flag is cleared there before SelectDefaultCrate runs, so it applies to one rebuild only.
    /// </summary>
    public static bool DefaultToCrateSelection = false;

    /// <summary>
    /// Set in Awake and cleared in OnDestroy. Show and Hide use it so that at most one barracks
    /// menu is opened through them.
    /// </summary>
    public static BarracksMenu ActiveInstance;

    /// <summary>
    /// Input gate checked by nearly every tap handler. Sequences set it false while they animate
    /// and true when they finish. Awake does not set it; after a character selection it is first
    /// raised at the end of HandleTutorials.
    /// </summary>
    public bool isReady;
    /// <summary>
    /// True while the boost button is held. ApplyBoostRoutine, ApplyBoostColor and
    /// PlayBoostParticles all loop while it is set, and OnBoostButtonReleased or a failed boost
    /// with no orbs left ends them.
    /// </summary>
    private bool isBoosting;
    /// <summary>
    /// Set when an evolution event arrives. The next UpdateCharacterModel consumes it and plays
    /// PlayEvolutionSequence instead of a plain model load.
    /// </summary>
    private bool isEvolving;
    /// <summary>
    /// True while the shown character has a running revive timer. Update then refreshes the status
    /// panel every frame. When the status panel later finds the character deployable with this
    /// still true, the training particle plays once.
    /// </summary>
    private bool isTraining;
    private bool isPowering;
    /// <summary>
    /// Guard so that only one ReadyToEvolveSequence pulse loop runs at a time. It is cleared when
    /// that loop ends.
    /// </summary>
    private bool isReadyToEvolve;
    /// <summary>
    /// Set after a crate adds a new character. LoadNewModel then skips forcing the "Idle" state so
    /// the model's own entry animation plays, and it clears the flag.
    /// </summary>
    private bool needsIntro;

    /// <summary>
    /// Crate currently shown, or None while a character is selected. SelectCrate returns early when
    /// asked for the type already active, and RebuildCratePanel and OnPurchaseFighterCrateTapped
    /// read it.
    /// </summary>
    private CharacterCrateTypes activeCrateType;
    /// <summary>
    /// Slot index whose equipment node should play the lock-in particle the next time it is built.
    /// A value of -1 means none, and CreateEquipmentNode resets it after one use.
    /// </summary>
    private int equippedItemFxId = -1;
    
    // Current Selection
    private GameObject selectedNode;
    /// <summary>
    /// Equipment slot node tapped last, whose id is the slot index. A second tap on the same filled
    /// slot opens the equip modal. Ability taps and character selection clear it.
    /// </summary>
    private GameObject selectedEquipmentNode;
    /// <summary>
    /// Grid node of the character being shown; its guid and id identify the character for every
    /// handler. It is null while the crate view is open, which makes Update and the character-only
    /// handlers do nothing.
    /// </summary>
    private GameObject selectedCharacterNode;

    /// <summary>
    /// Model instance rendered into ActiveModelContainer. LoadNewModel, LoadCrateModel, the
    /// evolution sequence and the duplicate sequence replace it, and the old one is destroyed by
    /// the code that replaces it.
    /// </summary>
    private GameObject activeModel;
    
    /// <summary>
    /// Camera passed to each Render3D call and replaced by its result, so successive models reuse
    /// it. LoadModel sets it orthographic and LoadCrateModel sets it to perspective.
    /// </summary>
    private Camera activeModelCamera;
    
    // Panels
    public GameObject SelectionPanel;
    public GameObject CratePanel;

    // Prefabs
    public GameObject PotentialCharacterGrid;
    /// <summary>
    /// Each template is hidden in Awake and cloned by its Create*Node method into the template's
    /// own parent, copying its local position and scale. The clones are activated, so only the
    /// hidden originals stay invisible.
    /// </summary>
    public GameObject PotentialCharacterTemplate;

    public GameObject CharacterGrid;
    public GameObject CharacterTemplate;

    public GameObject AbilityGrid;
    public GameObject AbilityTemplate;

    public GameObject EquipmentGrid;
    public GameObject EquipmentTemplate;
    /// <summary>
    /// RebuildEquipment uses the empty slot template for unfilled slots below ItemSlots() and the
    /// locked template for the remaining slots up to three.
    /// </summary>
    public GameObject EmptySlotTemplate;
    public GameObject LockedSlotTemplate;

    // Main Content
    public GameObject BoostButtonContainer;
    /// <summary>
    /// Exactly one of these two is active while boosting is possible: enabled when Account.Orbs is
    /// above zero, disabled otherwise.
    /// </summary>
    public GameObject BoostButtonEnabled;
    public GameObject BoostButtonDisabled;

    public GameObject EvolveButton;

    public GameObject PurchaseButton;
    public GameObject ReviveButton;
    public GameObject FinishReviveButton;
    public GameObject ReviveProgressContainer;

    public GameObject ReviveSaleTag;
    public GameObject FinishReviveSaleTag;
    
    public GameObject StatsContainer;

    // Purchase Contents
    public GameObject CrateSaleTag;
    public GameObject StandardCratesButton;
    public GameObject PremiumCratesButton;
    public GameObject EliteCratesButton;
    public GameObject StandardCratesOwnedContainer;
    public GameObject PremiumCratesOwnedContainer;
    public GameObject EliteCratesOwnedContainer;
    public GameObject CrateCostContainer;

    public GameObject OpenCrateButton;

    public GameObject DestroyCharacterButton;

    // Text
    public LocalizedText Name;
    public LocalizedText Rarity;

    public LocalizedText Flavor;

    public LocalizedText Level;
    public LocalizedText Health;
    public LocalizedText Power;

    public LocalizedText ReviveCost;
    public LocalizedText FinishReviveCost;

    public LocalizedText EvolveButtonInfo;

    public LocalizedText LockedText;

    public LocalizedText BoostProgressText;
    public LocalizedText ReviveProgressText;

    public LocalizedText PurchaseCost;

    public LocalizedText LevelUpText;
    public LocalizedText LevelUpSubText;

    public LocalizedText CrateType;
    public LocalizedText CrateCost;

    public LocalizedText StandardCratesOwned;
    public LocalizedText PremiumCratesOwned;
    public LocalizedText EliteCratesOwned;

    // Objects
    public RawImage ActiveModelContainer;
    public RawImage RaceIcon;

    public GameObject Anchor_CrateButtons;
    public GameObject Anchor_Temp;
    public Transform ShopAd;

    public Image LevelUpBurst;
    public Image EvolveButtonBG;
    public Image EvolveButtonOverlay;
    public Image SelectedPanelBG;
    public Image SelectedPanelBorder;
    public Slider BoostProgress;
    public Slider ReviveProgress;
    public ScrollRect CharacterScrollPanel;

    public ParticleSystem ProgressBarParticle;
    public ParticleSystem BoostParticleSystem;
    public particleAttractorLinear BoostParticleAttractor;
    public Transform BoostParticleTransform;
    /// <summary>
    /// Moved by PlayBoostParticles to sit above the current model and handed to
    /// BoostParticleAttractor as its target.
    /// </summary>
    public RectTransform BoostParticleTarget;

    /// <summary>
    /// Drag and spin controller for whichever model is shown. LoadModel points it at characters
    /// with auto-spin off, LoadCrateModel at crates with auto-spin on, and OpenCrateSequence turns
    /// it off to run its own rotation.
    /// </summary>
    public CharacterRotator Rotator;
    
    public GameObject SkinsButtons;

    #endregion

    #region Static Methods

    /// <summary>
    /// Opens the menu by name through Display unless an instance is already active.
    /// </summary>
    public static void Show()
    {
        if (ActiveInstance != null)
            return;
        
        Display("BarracksMenu", true);
    }

    /// <summary>
    /// Closes the active instance. Nothing happens when no instance is open.
    /// </summary>
    public static void Hide()
    {
        if (ActiveInstance == null)
            return;
        
        ActiveInstance.Close();
    }
    
    #endregion

    #region Unity Methods

    /// <summary>
    /// Prepares the menu, then builds it. ActiveInstance is set first so Show cannot open a second
    /// copy. Templates and popup visuals are hidden before RebuildBarracks runs, because that
    /// rebuild can select a character and start the model load straight away.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        
        ActiveInstance = this;
        
        // Subtracting Vector3.down times -150 subtracts (0, 150, 0), so the crate buttons start
        // 150 units lower than their authored spot before the tween below lifts them to y -445.
        Anchor_CrateButtons.transform.localPosition = Anchor_CrateButtons.transform.localPosition - Vector3.down * -150f;

        MenuBarTopMain.Set(MenuBarTopMain.State.Return);
        MenuBarBottomMain.Set(MenuBarBottomMain.State.Barracks);

        // Slides the temporary anchor to y -470 over 0.25 seconds, then deactivates it when the
        // tween completes.
        LeanTween.moveLocalY(Anchor_Temp.gameObject, -470f, 0.25f).setEase(LeanTweenType.easeInQuad).setOnComplete(() =>
        {
            Anchor_Temp.SetActive(false);
        });

        LeanTween.moveLocalY(Anchor_CrateButtons.gameObject, -445, 0.25f).setEase(LeanTweenType.easeInQuad);
        
        PlayerPrefs.SetInt("mm_lwm", 0);
        
        ModalQuickTab.Create();
        
        // Every handler added here is removed in OnDestroy in the same set. These are events on
        // the Account type itself, so a handler left attached would keep calling into a destroyed
        // menu.
        Account.BarracksModified += RebuildBarracks;
        Account.CharacterDestroyed += OnCharacterDestroyed;
        Account.CharacterLevelModified += OnCharacterLevelModified;
        Account.CharacterBoostModified += OnCharacterBoostModified;
        Account.CharacterEvolutionModified += OnCharacterEvolutionModified;
        Account.CharacterEquipmentModified += OnCharacterEquipmentModified;
        Account.CharacterSkinModified += OnCharacterSkinModified;
        
        GameOperations.OnItemUpgradeResponseReceived += OnItemUpgradeResponseReceived;

        // Both panels stay active for the menu's lifetime. Which one shows is decided only by its
        // x offset, 0 or 600, through the two SetPanelState methods.
        SelectionPanel.SetActive(true);
        CratePanel.SetActive(true);

        SetSelectionPanelState(true);
        SetCratePanelState(false);
        
        // Templates are hidden so they do not appear as entries in the grids that hold their
        // clones.
        PotentialCharacterTemplate.SetActive(false);
        CharacterTemplate.SetActive(false);
        AbilityTemplate.SetActive(false);
        EquipmentTemplate.SetActive(false);
        EmptySlotTemplate.SetActive(false);
        LockedSlotTemplate.SetActive(false);

        // Boost particles stay off until OnBoostButtonPressed starts PlayBoostParticles.
        if(BoostParticleSystem != null)
        {
            var emitter = BoostParticleSystem.emission;
            emitter.enabled = false;
        }

        // The level-up burst and texts start invisible; ShowPopupText and ShowPopupSubText fade
        // them in and out.
        LevelUpBurst.SetAlpha(0f);
        LevelUpText.alpha = 0f;
        LevelUpSubText.alpha = 0f;

        // The grid is built before the crate buttons are updated. Either call can depend on the
        // account's crate counts, and the rebuild may already switch to the crate view.
        RebuildBarracks();
        UpdateCrateButtons();
    }

    /// <summary>
    /// Tears down in the reverse direction of Awake. ActiveInstance is cleared so Show works again,
    /// and CommitBoostCharacter is called the same way CharacterNodeSelected calls it when leaving
    /// a character.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();

        ActiveInstance = null;
        
        Account.CommitBoostCharacter();
        
        Account.BarracksModified -= RebuildBarracks;
        Account.CharacterDestroyed -= OnCharacterDestroyed;
        Account.CharacterLevelModified -= OnCharacterLevelModified;
        Account.CharacterBoostModified -= OnCharacterBoostModified;
        Account.CharacterEvolutionModified -= OnCharacterEvolutionModified;
        Account.CharacterEquipmentModified -= OnCharacterEquipmentModified;
        Account.CharacterSkinModified -= OnCharacterSkinModified;
        
        GameOperations.OnItemUpgradeResponseReceived -= OnItemUpgradeResponseReceived;
    }

    /// <summary>
    /// Keeps the revive countdown moving: while a revive timer runs for the shown, owned character,
    /// the status panel is redrawn each frame with the new remaining time and progress bar. It
    /// stops once the character is deployable or the selection goes away.
    /// </summary>
    protected override void Update()
    {
        base.Update();

        if (selectedCharacterNode == null)
            return;

        var guid = selectedCharacterNode.GetGuid();
        if(!Account.HasCharacter(guid))
            return;

        var character = Account.GetCharacterByGuid(guid);

        // Simulate timer
        if (!character.IsDeployable && isTraining)
        {
            UpdateCharacterPanel_Status(character);
        }
    }

    #endregion

    #region Menu Element Methods

    /// <summary>
    /// Recreates the character grid and decides what to select. The guid to reselect is taken from
    /// the current node, overridden by DefaultCharacterTarget when that is set. Nodes are created
    /// in GetSortedCharacters order, skipping null and NPC entries, and the node matching the guid
    /// is focused and selected as it is created. The newest DateAdded seen is stored as a profile
    /// timestamp. Finally the first node is selected as a fallback, or the crate view is chosen
    /// instead.
    /// </summary>
    public void RebuildBarracks()
    {
        var lastSelected = Guid.Empty;
        if (selectedCharacterNode != null)
            lastSelected = selectedCharacterNode.GetGuid();

        // Clears the grid but keeps ShopAd, which lives in the same grid as the character nodes.
        CharacterGrid.DestroyImmediateChildren(new List<GameObject>{ShopAd.gameObject}, false);

        // The static target wins over the current selection and is consumed here, so it applies to
        // this one rebuild unless a selection writes it again.
        if (DefaultCharacterTarget != Guid.Empty)
        {
            lastSelected = DefaultCharacterTarget;
            DefaultCharacterTarget = Guid.Empty;
        }
        

        bool hasTarget = false;
        GameObject buildTarget = null;
        DateTime lastSeenTS = DateTime.MinValue;

        // The stored stamp must be in the round-trip "O" format. It is parsed with invariant
        // culture and kept in UTC; a value in any other format makes ParseExact throw.
        if (Account.HasProfileItem("lBmTS"))
        {
            lastSeenTS = DateTime.ParseExact
            (
                Account.GetProfileItem("lBmTS"), 
                "O",
                System.Globalization.CultureInfo.InvariantCulture,
                System.Globalization.DateTimeStyles.AssumeUniversal | System.Globalization.DateTimeStyles.AdjustToUniversal
            );
        }
        CharacterData lastAdded = null;
        foreach(var character in Account.GetSortedCharacters())
        {
            if (character == null || character.IsNPC())
                continue;
            
            var characterNode = CreateCharacterNode(character);
            
            // The first created node becomes the fallback selection when no node matches the
            // remembered guid.
            if(buildTarget == null)
                buildTarget = characterNode;

            // Selection happens inside the loop, so the panel and model for the match start
            // loading before the remaining nodes exist.
            if (lastSelected == character.CharacterGuid)
            {
                hasTarget = true;
                FocusOnCharacterNode(characterNode);
                CharacterNodeSelected(characterNode);
            }

            // Uses a strict greater-than, so among characters with equal DateAdded the first one
            // in sorted order is kept.
            if(lastAdded == null || character.DateAdded > lastAdded.DateAdded)
                lastAdded = character;
        }

        // The stamp only moves forward. If the newest character was added at time T, later than
        // the stored stamp, the stored value becomes T plus 10 seconds; a rebuild with no newer
        // character leaves it as it is.
        if (lastAdded != null && lastAdded.DateAdded > lastSeenTS)
        { 
            Account.AddOrUpdateProfileItem("lBmTS", lastAdded.DateAdded.AddSeconds(10).ToString("O"));
        }

        // While the first-crate tutorial is unfinished and any crate type is owned, the rebuild
        // ends in the crate view instead of on a character.
        if (!Account.ContextualTutorialHasCompleted(ContextualTutorials.FIRST_FIGHTER_CRATE))
        {
            if (Account.account.StandardCharacterCrates > 0 || Account.account.PremiumCharacterCrates > 0 || Account.account.EliteCharacterCrates > 0)
            {
                DefaultToCrateSelection = true;
            }
        }

        // Fallback to the first node only when no node matched, the crate view is not requested,
        // and at least one node was created. An empty roster leaves nothing selected.
        if (!DefaultToCrateSelection && !hasTarget && buildTarget != null)
        {
            FocusOnCharacterNode(buildTarget);
            CharacterNodeSelected(buildTarget);
        }
        
        if (DefaultToCrateSelection)
        {
            DefaultToCrateSelection = false;
            SelectDefaultCrate();
        }
    }

    /// <summary>
    /// Clones the character template under its parent and tags the clone with the character's id
    /// and guid; GetCharacterNodeForBarracksId and the tap handlers read these tags back. SetParent
    /// appends the clone as the last child, so sibling order follows creation order, which
    /// FocusOnCharacterNode relies on.
    /// </summary>
    private GameObject CreateCharacterNode(CharacterData characterData)
    {
        var target = Instantiate(CharacterTemplate);
        target.SetActive(true);

        var targetTransform = target.transform;
        var templateTransform = CharacterTemplate.transform;

        targetTransform.SetParent(templateTransform.parent);
        targetTransform.localPosition = templateTransform.localPosition;
        targetTransform.localScale = templateTransform.localScale;
        target.SetId(characterData.CharacterId);
        target.SetGuid(characterData.CharacterGuid);

        target.GetComponent<BarracksMenu_CharacterNode>().Set(characterData, false);

        return target;
    }

    /// <summary>
    /// Switches the screen to a character. Order: clear the crate type, commit pending boosts,
    /// slide the selection panel in and the crate panel out, move the highlight, forget the
    /// equipment tap, and remember the guid for the next rebuild. It then rebuilds the panel,
    /// starts the evolve pulse, and loads the model unless updateModel is false.
    /// </summary>
    private void CharacterNodeSelected(GameObject node, bool updateModel = true)
    {
        activeCrateType = CharacterCrateTypes.None;
        // Called before the selection changes, here and again in OnDestroy, so boosts made on the
        // previous character are committed before it is left.
        Account.CommitBoostCharacter();

        SetSelectionPanelState(true, true);
        SetCratePanelState(false, true);

        if(selectedCharacterNode != null)
            selectedCharacterNode.GetComponent<BarracksMenu_CharacterNode>().SetSelected(false);
        
        selectedCharacterNode = node;
        selectedCharacterNode.GetComponent<BarracksMenu_CharacterNode>().SetSelected(true);
        selectedEquipmentNode = null;
        
        // Stored so that a later rebuild, or a later instance of the menu, comes back to this
        // character.
        DefaultCharacterTarget = node.GetGuid();
        
        var characterData = Account.GetCharacterByGuid(node.GetGuid());
        // A node whose guid is not owned gets a placeholder CharacterData built from the node's
        // character id, the account's starting level and 1, so the panel can still be drawn.
        if(characterData == null)
            characterData = new CharacterData(node.GetId(), Account.CharacterStartingLevel, 1);
        
        RebuildCharacterPanel(characterData);
        StartCoroutine(ReadyToEvolveSequence());

        if (updateModel)
        {
            UpdateCharacterModel(characterData);
        }
    }

    /// <summary>
    /// Fills every part of the character panel from one CharacterData. SetPanelBorders reads
    /// selectedCharacterNode rather than the argument, so the node must already be selected before
    /// this runs.
    /// </summary>
    private void RebuildCharacterPanel(CharacterData characterData)
    {
        var evolution = characterData.GetEvolution();

        // Cleared so that UpdateCharacterPanel_Status decides the training state afresh for this
        // character.
        isTraining = false;

        Name.SetText(evolution.NameId);
        Flavor.SetText(evolution.FlavorId);
        Rarity.SetText(characterData.GetMetadata().GetRarityDisplayString());

        SetPanelBorders();
        DisplayUtils.SetCharacterRaceIcon(characterData.CharacterId, RaceIcon);

        RebuildAbilities(characterData);
        RebuildEquipment(characterData);
        UpdateCharacterPanel_Stats(characterData);
        UpdateCharacterPanel_Boost(characterData);
        UpdateCharacterPanel_Status(characterData);
    }

    private void UpdateCharacterPanel_Stats(CharacterData characterData)
    {
        Level.SetText(202, 0, characterData.Level);
        // Health and power are floored before display, so a health of 152.9 shows as "152".
        Health.SetText(Mathf.FloorToInt(characterData.GetHealth()).ToString());
        Power.SetText(Mathf.FloorToInt(characterData.GetPower()).ToString());
    }

    /// <summary>
    /// Below the level cap, the text shows the boost still needed and the next level number, and
    /// the bar shows the ratio toward it; for level 4 the level passed is "5". At the cap, a fixed
    /// string is shown and the bar is emptied.
    /// </summary>
    private void UpdateCharacterPanel_Boost(CharacterData characterData)
    {
        if(characterData.Level < DataUtils.MaximumCharacterLevel)
        {
            BoostProgressText.SetText(215, 0, characterData.BoostToNextLevel, (characterData.Level + 1).ToString());
            BoostProgress.value = characterData.GetBoostRatioToNextLevel();
        }
        else
        {
            BoostProgressText.SetText(207);
            BoostProgress.value = 0f;
        }
    }

    /// <summary>
    /// Chooses which action buttons show, in three cases. A character not owned by the account gets
    /// none. An owned deployable character gets boost and evolve. An owned character that is not
    /// deployable gets either the start-revive button, when its CompletionTime equals
    /// DataUtils.MaxValue, or the finish-revive button with a progress bar.
    /// </summary>
    private void UpdateCharacterPanel_Status(CharacterData characterData)
    {
        var character = characterData.GetMetadata();
        
        if(Account.HasCharacter(characterData.CharacterGuid))
        {
            PurchaseButton.SetActive(false);
            LockedText.SetText(" ");

            // The destroy button appears only while the account has more than three characters;
            // with exactly three it is hidden.
            DestroyCharacterButton.SetActive(Account.account.CHaracters.Count > 3);
                            
            if(characterData.IsDeployable)
            {
                ReviveButton.SetActive(false);
                FinishReviveButton.SetActive(false);
                ReviveProgressContainer.SetActive(false);

                // isTraining still true here means the previous refresh saw a running revive and
                // this one sees the character deployable. The material is restored and the
                // training particle is played at the model's position, and the flag is then
                // cleared so this happens once.
                if(isTraining && activeModel != null)
                {
                    UpdateActiveModelMaterial(characterData);
                    DisplayUtils.AttachParticle("Char_Training", activeModel.transform.parent).localPosition = activeModel.transform.localPosition;
                }

                isTraining = false;

                // At the level cap the boost controls are hidden entirely. Below it, the enabled
                // or disabled variant follows the current orb count.
                if(characterData.Level >= DataUtils.MaximumCharacterLevel)
                {
                    BoostButtonContainer.SetActive(false);
                }
                else
                {
                    BoostButtonContainer.SetActive(true);
                    BoostButtonEnabled.SetActive(Account.Orbs > 0);
                    BoostButtonDisabled.SetActive(Account.Orbs <= 0);
                }

                // Evolve is hidden once the character is at its maximum evolution. Otherwise the
                // background sprite switches between the action and inactive looks according to
                // CanEvolve for the current evolution and level.
                EvolveButton.SetActive(!character.AtMaxEvolution(characterData.Evolution));
                EvolveButtonBG.sprite = SpriteMap.GetSprite(character.CanEvolve(characterData.Evolution, characterData.Level) ? "button_main_action" : "button_main_inactive");

                // The label shows a localized prefix followed by the level at which the next
                // evolution becomes available.
                EvolveButtonInfo.SetText("{0} {1}", 0, Localization.GetString(210), character.GetNextEvolutionLevel(characterData.Evolution));
            }
            else
            {
                BoostButtonContainer.SetActive(false);
                EvolveButton.SetActive(false);

                // Revive not started: shows the revive cost after the REVIVE_COST sale adjustment,
                // and the sale tag only when that sale exists.
                if(characterData.CompletionTime == DataUtils.MaxValue)
                {
                    ReviveButton.SetActive(true);
                    FinishReviveButton.SetActive(false);
                    ReviveProgressContainer.SetActive(false);
                    isTraining = false;

                    ReviveCost.SetText(GameMetadata.GetCostAdjustmentForSaleType(SaleTypes.REVIVE_COST, characterData.TrainingCurrencyCost).ToString());
                    ReviveSaleTag.SetActive(GameMetadata.GetSaleForSaleType(SaleTypes.REVIVE_COST) != null);
                }
                else
                {
                    // Revive in progress: isTraining is set so Update keeps redrawing this branch
                    // each frame, and the finish cost uses the REVIVE_FINISH sale adjustment.
                    ReviveButton.SetActive(false);
                    FinishReviveButton.SetActive(true);
                    isTraining = true;

                    FinishReviveCost.SetText(GameMetadata.GetCostAdjustmentForSaleType(SaleTypes.REVIVE_FINISH, characterData.FinishTrainingCost).ToString());
                    FinishReviveSaleTag.SetActive(GameMetadata.GetSaleForSaleType(SaleTypes.REVIVE_FINISH) != null);

                    ReviveProgressContainer.SetActive(true);
                    ReviveProgressText.SetText(DisplayUtils.ConvertSecondsToTimeString(characterData.TrainingTimeRemaining));
                    // Progress is one minus remaining over the sale-adjusted total time, with a
                    // float cast so the division is not integral. For example, 300 seconds
                    // remaining of an adjusted 1200 gives 1 - 0.25 = 0.75.
                    ReviveProgress.value = 1f - (float)characterData.TrainingTimeRemaining / GameMetadata.GetCostAdjustmentForSaleType(SaleTypes.REVIVE_TIME, characterData.TrainingTimeCost);
                }
            }
        }
        else
        {
            // A character not in the account shows none of the action buttons, and the training
            // state is cleared.
            BoostButtonContainer.SetActive(false);
            EvolveButton.SetActive(false);
            ReviveButton.SetActive(false);
            FinishReviveButton.SetActive(false);
            ReviveProgressContainer.SetActive(false);
            isTraining = false;

            PurchaseButton.SetActive(false);
        }
    }

    /// <summary>
    /// Clears the ability grid, then adds one node per ability in the order GetAbilities returns
    /// them.
    /// </summary>
    private void RebuildAbilities(CharacterData character)
    {
        AbilityGrid.DestroyImmediateChildren(false);

        foreach(var ability in character.GetAbilities())
        {
            CreateAbilityNode(ability);
        }
    }

    /// <summary>
    /// Clones the ability template and tags it with the ability id, which OnAbilityNodeTapped uses
    /// to look the ability up.
    /// </summary>
    private Transform CreateAbilityNode(Ability ability)
    {
        var target = Instantiate(AbilityTemplate);
        target.SetActive(true);

        var targetTransform = target.transform;
        var templateTransform = AbilityTemplate.transform;

        targetTransform.SetParent(templateTransform.parent);
        targetTransform.localPosition = templateTransform.localPosition;
        targetTransform.localScale = templateTransform.localScale;
        target.SetId(ability.ID);

        DisplayUtils.SetAbilityIcon(ability, target.GetComponentInChildren<RawImage>());
        // Passive abilities show a fixed localized label; the others show their AP cost followed
        // by the AP string.
        if(ability.AbilityType == TorlaNex. MightAndMayhem.Client.Models.AbilityTypes.Passive)
        {
            target.GetComponentInChildren<LocalizedText>().SetText(205);
        }
        else
        {
            target.GetComponentInChildren<LocalizedText>().SetText("{0} {1}", 0, ability.APCost.ToString(), Localization.GetString(Localization.CommonStrings.AP));
        }

        return targetTransform;
    }

    /// <summary>
    /// Builds exactly three slot nodes. Slot i is an item node when EQuippedItems has a non-null
    /// entry at i whose ItemId is known to GameMetadata.Items. Otherwise it is empty when i is
    /// below ItemSlots(), and locked beyond that. For example, with ItemSlots() of 2 and one item
    /// in slot 0, the slots come out as item, empty, locked. An item with an unknown id is drawn as
    /// empty or locked.
    /// </summary>
    private void RebuildEquipment(CharacterData character)
    {
        EquipmentGrid.DestroyImmediateChildren(false);

        var itemSlotCount = character.ItemSlots(); 
        for(int i = 0; i < 3; ++i)
        {
            if (character.EQuippedItems != null && character.EQuippedItems.Count > i && character.EQuippedItems[i] != null && GameMetadata.Items.ContainsKey(character.EQuippedItems[i].ItemId))
            {
                CreateEquipmentNode(character.EQuippedItems[i], i);   
            } 
            else if(i < itemSlotCount)
            {
                CreateEmptySlotNode(i);
            }
            else
            {
                CreateLockedSlotNode(i);
            }
        }
    }

    /// <summary>
    /// Clones the equipment template. The node id is the slot index, not the item id, because
    /// OnEquipmentNodeTapped reads it as a slot.
    /// </summary>
    private Transform CreateEquipmentNode(ItemData itemData, int slot)
    {
        var target = Instantiate(EquipmentTemplate);
        target.SetActive(true);

        var targetTransform = target.transform;
        var templateTransform = EquipmentTemplate.transform;

        targetTransform.SetParent(templateTransform.parent);
        targetTransform.localPosition = templateTransform.localPosition;
        targetTransform.localScale = templateTransform.localScale;
        target.SetId(slot);
        var info = GameMetadata.Items[itemData.ItemId];
        DisplayUtils.SetItemIcon(info.ID, target.GetComponentInChildren<RawImage>());
        target.GetComponentInChildren<LocalizedText>().SetText(itemData.GetIconDisplayItemLevel());
        // The level badge image is shown only when the item has a non-empty icon level string.
        target.GetComponentInChildren<Image>().gameObject.SetActive(itemData.GetIconDisplayItemLevel().Length > 0);
        // Plays the lock-in particle on the slot that was just equipped, then resets the marker so
        // a later rebuild does not repeat it.
        if(equippedItemFxId == slot)
        {
            equippedItemFxId = -1;
            DisplayUtils.LoadUIParticle("Char_Equipment_Lock", targetTransform, new Vector3(0, 0, -15), 1f);
        }

        return targetTransform;
    }

    /// <summary>
    /// Empty slot node tagged with its slot index; a tap on it opens the equip modal for that slot.
    /// </summary>
    private Transform CreateEmptySlotNode(int slot)
    {
        var target = Instantiate(EmptySlotTemplate);
        target.SetActive(true);

        var targetTransform = target.transform;
        var templateTransform = EmptySlotTemplate.transform;

        targetTransform.SetParent(templateTransform.parent);
        targetTransform.localPosition = templateTransform.localPosition;
        targetTransform.localScale = templateTransform.localScale;
        target.SetId(slot);

        return targetTransform;
    }

    /// <summary>
    /// Locked slot node tagged with its slot index; a tap on it shows the locked tooltip numbered
    /// from one.
    /// </summary>
    private Transform CreateLockedSlotNode(int slot)
    {
        var target = Instantiate(LockedSlotTemplate);
        target.SetActive(true);

        var targetTransform = target.transform;
        var templateTransform = LockedSlotTemplate.transform;

        targetTransform.SetParent(templateTransform.parent);
        targetTransform.localPosition = templateTransform.localPosition;
        targetTransform.localScale = templateTransform.localScale;
        target.SetId(slot);

        return targetTransform;
    }

    /// <summary>
    /// Switches to the crate view for a type. Picking the active type again does nothing. Otherwise
    /// the character selection is dropped and the panels swap with animation. The crate model loads
    /// in a coroutine, while the panel contents are rebuilt immediately.
    /// </summary>
    private void SelectCrate(CharacterCrateTypes type)
    {
        if(activeCrateType == type)
            return;

        activeCrateType = type;

        if(selectedCharacterNode != null)
            selectedCharacterNode.GetComponent<BarracksMenu_CharacterNode>().SetSelected(false);

        // The revive progress bar is hidden here because it sits outside the two sliding panels.
        ReviveProgressContainer.SetActive(false);

        selectedCharacterNode = null;
        SetSelectionPanelState(false, true);
        SetCratePanelState(true, true);
        
        // LoadCrateModel clears isReady at its start and sets it again after the fade-in, which
        // FirstTimeCrate_Routine waits on.
        StartCoroutine(LoadCrateModel(type));
        RebuildCratePanel();
    }

    /// <summary>
    /// Picks the crate to show by default. While the first-crate tutorial is unfinished and any
    /// crate is owned, the guided FirstTimeCrate flow runs instead. Otherwise premium is chosen if
    /// any premium crate is owned, and standard in all other cases, including when only elite
    /// crates are owned.
    /// </summary>
    private void SelectDefaultCrate()
    {
        if(!Account.ContextualTutorialHasCompleted(ContextualTutorials.FIRST_FIGHTER_CRATE))
        {
            if(Account.account.StandardCharacterCrates > 0 || Account.account.PremiumCharacterCrates > 0 || Account.account.EliteCharacterCrates > 0)
            {
                // isReady is raised here so that the routine's first wait passes at once and its
                // crate tap is not rejected by the isReady gate.
                isReady = true;
                FirstTimeCrate();
                return;
            }
        }

        if(Account.account.PremiumCharacterCrates > 0)
        {
            SelectCrate(CharacterCrateTypes.Premium);
        }
        else
        {
            SelectCrate(CharacterCrateTypes.Standard);
        }
    }

    /// <summary>
    /// Fills the crate panel with a random six-character preview for the active crate. Standard
    /// takes three from pool 1, two from pool 2 and one from pool 3. Premium takes three from pool
    /// 2 and three from pool 3. Elite takes six from pool 3. Within each pool, picked entries are
    /// removed so they are not drawn twice, except the single pool 3 pick for standard.
    /// </summary>
    private void RebuildCratePanel()
    {
        PotentialCharacterGrid.DestroyImmediateChildren(false);
        var ids = new List<int>();

        switch (activeCrateType)
        {
            case CharacterCrateTypes.Standard:
            {
                CrateType.SetText(2759);
    
                // The cost row shows only when the player owns none of this crate type. Standard
                // crates alone pass their cost through the FIGHTER_CRATE sale adjustment and can
                // show a sale tag.
                CrateCostContainer.SetActive(Account.account.StandardCharacterCrates <= 0);
                CrateCost.SetText(GameMetadata.GetCostAdjustmentForSaleType(SaleTypes.FIGHTER_CRATE, DataUtils.GetCharacterCrateCost(activeCrateType)).ToString());
                CrateSaleTag.SetActive(GameMetadata.GetSaleForSaleType(SaleTypes.FIGHTER_CRATE) != null);
                
                var pool = Account.GetCharacterPool(1);
                for(int i = 0; i < 3; ++i)
                {
                    int index = MathUtils.GetRandomInt(0, pool.Count);
                    ids.Add(pool[index]);
                    pool.RemoveAt(index);
                }
                
                pool = Account.GetCharacterPool(2);
                for(int i = 0; i < 2; ++i)
                {
                    int index = MathUtils.GetRandomInt(0, pool.Count);
                    ids.Add(pool[index]);
                    pool.RemoveAt(index);
                }

                pool = Account.GetCharacterPool(3);
                // A single pick, so nothing is removed from this pool.
                int rareIndex = MathUtils.GetRandomInt(0, pool.Count);
                ids.Add(pool[rareIndex]);
                
                break;
            }
            case CharacterCrateTypes.Premium:
            {
                CrateType.SetText(2760);

                CrateCostContainer.SetActive(Account.account.PremiumCharacterCrates <= 0);
                CrateCost.SetText(DataUtils.GetCharacterCrateCost(activeCrateType).ToString());
                CrateSaleTag.SetActive(false);

                var pool = Account.GetCharacterPool(2);
                for(int i = 0; i < 3; ++i)
                {
                    var index = MathUtils.GetRandomInt(0, pool.Count);
                    ids.Add(pool[index]);
                    pool.RemoveAt(index);
                }

                pool = Account.GetCharacterPool(3);
                for(int i = 0; i < 3; ++i)
                {
                    var index = MathUtils.GetRandomInt(0, pool.Count);
                    ids.Add(pool[index]);
                    pool.RemoveAt(index);
                }

                break;
            }
            case CharacterCrateTypes.Elite:
            {
                CrateType.SetText("<color=#f00001ff>Elite</color>");

                CrateCostContainer.SetActive(Account.account.EliteCharacterCrates <= 0);
                CrateCost.SetText(DataUtils.GetCharacterCrateCost(activeCrateType).ToString());
                CrateSaleTag.SetActive(false);

                var pool = Account.GetCharacterPool(3);
                for(int i = 0; i < 6; ++i)
                {
                    var index = MathUtils.GetRandomInt(0, pool.Count);
                    ids.Add(pool[index]);
                    pool.RemoveAt(index);
                }

                break;
            }
        }

        foreach(var id in ids)
        {
            CreatePotentialCharacterNode(id);
        }
    }

    /// <summary>
    /// Clones the preview template and tags it with the character id for
    /// OnPotentialCharacterNodeTapped. Characters of rarity 2 get icon variant 2; every other
    /// rarity gets variant 1.
    /// </summary>
    private GameObject CreatePotentialCharacterNode(int characterId)
    {
        var target = Instantiate(PotentialCharacterTemplate);
        target.SetActive(true);

        var targetTransform = target.transform;
        var templateTransform = PotentialCharacterTemplate.transform;

        targetTransform.SetParent(templateTransform.parent);
        targetTransform.localPosition = templateTransform.localPosition;
        targetTransform.localScale = templateTransform.localScale;
        target.SetId(characterId);
        
        DisplayUtils.SetCharacterIcon(characterId, GameMetadata.Characters[characterId].Rarity == 2 ? 2 : 1, target.GetComponentInChildren<RawImage>());

        return target;
    }

    /// <summary>
    /// Refreshes the crate buttons from the account's crate counts. Owned counts show as a "^n"
    /// badge, and a button whose badge is active gets a pulsing Scaler: it is added once with (1.1,
    /// 2) and then re-enabled. When the badge is inactive, the Scaler is disabled and the scale
    /// reset. Standard is always shown; elite replaces premium whenever any elite crate is owned.
    /// </summary>
    private void UpdateCrateButtons()
    {
        StandardCratesOwnedContainer.SetActive(Account.account.StandardCharacterCrates > 0);
        StandardCratesOwned.SetText("^{0}", 0, Account.account.StandardCharacterCrates);
        
        // activeInHierarchy also depends on parent objects, so the pulse only starts when the
        // badge is really visible.
        if(StandardCratesOwnedContainer.activeInHierarchy)
        {
            if(StandardCratesButton.GetComponent<Scaler>() == null)
            {
                StandardCratesButton.AddComponent<Scaler>().Set(1.1f, 2f);
            }
            else
            {
                StandardCratesButton.GetComponent<Scaler>().enabled = true;
            }
        }
        else if(StandardCratesButton.GetComponent<Scaler>() != null)
        {
            StandardCratesButton.GetComponent<Scaler>().enabled = false;
            StandardCratesButton.transform.localScale = Vector2.one;
        }

        // With elite crates owned, the elite button takes the premium button's place and its badge
        // container is forced on.
        if(Account.account.EliteCharacterCrates > 0)
        {
            StandardCratesButton.SetActive(true);
            PremiumCratesButton.SetActive(false);
            EliteCratesButton.SetActive(true);

            EliteCratesOwnedContainer.SetActive(true);
            EliteCratesOwned.SetText("^{0}", 0, Account.account.EliteCharacterCrates);

            if(EliteCratesOwnedContainer.activeInHierarchy)
            {
                if(EliteCratesButton.GetComponent<Scaler>() == null)
                {
                    EliteCratesButton.AddComponent<Scaler>().Set(1.1f, 2f);
                }
                else
                {
                    EliteCratesButton.GetComponent<Scaler>().enabled = true;
                }
            }
            else if(EliteCratesButton.GetComponent<Scaler>() != null)
            {
                EliteCratesButton.GetComponent<Scaler>().enabled = false;
                EliteCratesButton.transform.localScale = Vector2.one;
            }
        }
        else
        {
            // Without elite crates, premium is offered and its badge shows only when premium
            // crates are owned.
            StandardCratesButton.SetActive(true);
            PremiumCratesButton.SetActive(true);
            EliteCratesButton.SetActive(false);

            PremiumCratesOwnedContainer.SetActive(Account.account.PremiumCharacterCrates > 0);
            PremiumCratesOwned.SetText("^{0}", 0, Account.account.PremiumCharacterCrates);

            if(PremiumCratesOwnedContainer.activeInHierarchy)
            {
                if(PremiumCratesButton.GetComponent<Scaler>() == null)
                {
                    PremiumCratesButton.AddComponent<Scaler>().Set(1.1f, 2f);
                }
                else
                {
                    PremiumCratesButton.GetComponent<Scaler>().enabled = true;
                }
            }
            else if(PremiumCratesButton.GetComponent<Scaler>() != null)
            {
                PremiumCratesButton.GetComponent<Scaler>().enabled = false;
                PremiumCratesButton.transform.localScale = Vector2.one;
            }
        }
    }

    #endregion

    #region Account Callbacks

    /// <summary>
    /// Like the other Account callbacks below, it ignores events for any character other than the
    /// shown one. For the shown character it plays the destroy sequence, which ends in a rebuild.
    /// </summary>
    private void OnCharacterDestroyed(Guid uid)
    {
        if(selectedCharacterNode == null)
            return;

        if(uid != selectedCharacterNode.GetGuid())
            return;

        StartCoroutine(PlayDestroySequence());
    }

    /// <summary>
    /// Plays the level-up sound and sequence, which redraws the stats after a short delay.
    /// </summary>
    private void OnCharacterLevelModified(Guid uid)
    {
        if(selectedCharacterNode == null)
            return;

        if(uid != selectedCharacterNode.GetGuid())
            return;

        SoundManager.ExecuteSoundEvent("OnCharacterLeveledUp");
        StartCoroutine(PlayLevelUpSequence());
    }

    /// <summary>
    /// Redraws the boost bar and the status buttons, since the orb count and level that enable
    /// boosting may both have changed.
    /// </summary>
    private void OnCharacterBoostModified(Guid uid)
    {
        if(selectedCharacterNode == null)
            return;

        if(uid != selectedCharacterNode.GetGuid())
            return;

        var character = Account.GetCharacterByGuid(uid);
        UpdateCharacterPanel_Boost(character);
        UpdateCharacterPanel_Status(character);
    }

    /// <summary>
    /// Reacts to an evolution event for any guid, without the selection filter used elsewhere. The
    /// flag makes the model update reached through the rebuild's reselection play
    /// PlayEvolutionSequence.
    /// </summary>
    private void OnCharacterEvolutionModified(Guid uid)
    {
        isEvolving = true;
        RebuildBarracks();
    }

    /// <summary>
    /// Plays the equip sound and the model's level-up trigger, marks the last tapped slot for the
    /// lock-in particle, and rebuilds the panel without reloading the model.
    /// </summary>
    private void OnCharacterEquipmentModified(Guid uid)
    {
        if(selectedCharacterNode == null)
            return;

        if(uid != selectedCharacterNode.GetGuid())
            return;

        SoundManager.ExecuteSoundEvent("OnCharacterEquipped");

        if(activeModel != null)
        {
            activeModel.GetComponentInChildren<Animator>().SetTrigger("levelup");
        }

        // The slot marker is consumed by CreateEquipmentNode during the rebuild below.
        if(selectedEquipmentNode != null)
        {
            equippedItemFxId = selectedEquipmentNode.GetId();
        }

        RebuildCharacterPanel(Account.GetCharacterByGuid(uid));
    }
    
    /// <summary>
    /// Plays the equip sound and reloads the model so the new skin shows.
    /// </summary>
    private void OnCharacterSkinModified(Guid uid)
    {
        if (selectedCharacterNode == null)
            return;

        if (uid != selectedCharacterNode.GetGuid())
            return;

        SoundManager.ExecuteSoundEvent("OnCharacterEquipped");
        UpdateCharacterModel(Account.GetCharacterByGuid(uid));
    }

    private void OnCharacterPurchased()
    {
        RebuildBarracks();
    }
    
    private void OnEliteCharacterPurchaseAccepted()
    {
        if(!Account.PurchaseCharacter(selectedCharacterNode.GetId()))
            return;

        OnCharacterPurchased();
    }

    /// <summary>
    /// Callback for the early purchase modal; the grid is rebuilt only when
    /// Account.EarlyPurchaseCharacter reports success.
    /// </summary>
    private void OnEarlyCharacterPurchaseAccepted()
    {
        if(!Account.EarlyPurchaseCharacter(selectedCharacterNode.GetId()))
            return;

        OnCharacterPurchased();
    }

    /// <summary>
    /// Any item upgrade response redraws the shown character's panel; the response contents are not
    /// read.
    /// </summary>
    private void OnItemUpgradeResponseReceived(ItemUpgradeResponseModel response)
    {
        if(selectedCharacterNode == null)
            return;

        RebuildCharacterPanel(Account.GetCharacterByGuid(selectedCharacterNode.GetGuid()));
    }

    #endregion

    #region On Click Methods

    /// <summary>
    /// Ignored while a sequence runs or when the tapped node is already selected, so repeated taps
    /// do not reload the model.
    /// </summary>
    public void OnCharacterNodeTapped(GameObject source)
    {
        if(!isReady)
            return;

        if(selectedCharacterNode == source)
            return;

        SoundManager.ExecuteSoundEvent("MenuClick");
        CharacterNodeSelected(source);
    }

    /// <summary>
    /// Shows the ability tooltip scaled by character power. Unowned characters, or nodes with an
    /// empty guid, use the metadata power at the account's starting level, while owned ones use
    /// their current power. The equipment tap memory is cleared so the next slot tap counts as a
    /// first tap.
    /// </summary>
    public void OnAbilityNodeTapped(GameObject source)
    {
        if(!isReady)
            return;

        if(selectedCharacterNode == null)
            return;

        SoundManager.ExecuteSoundEvent("MenuClick");

        var character = GameMetadata.Characters[selectedCharacterNode.GetId()];
        if(character == null)
        {
            Debug.LogError("BarracksMenu.UpdateSelectedAbility : Failed to Set Selected Ability because no character node is selected.");
            return;
        }

        var characterGUID = selectedCharacterNode.GetGuid();
        var charPower = 0f;
        
        if(characterGUID == Guid.Empty || !Account.HasCharacter(characterGUID))
        {
            charPower = character.GetPower(Account.CharacterStartingLevel);
        }
        else
        {
            charPower = Account.GetCharacterByGuid(characterGUID).GetPower();
        }
        
        var ability = GameMetadata.Abilities[source.GetId()];
        Tooltip.ShowAbilityTooltip(ability.ID, charPower, source.transform.position);

        selectedEquipmentNode = null;
    }

    /// <summary>
    /// Two-tap flow for a filled slot: the first tap shows the item tooltip and remembers the node,
    /// and a second tap on the same slot, while it is within ItemSlots(), opens the equip modal. A
    /// slot beyond ItemSlots() shows a locked tooltip. An empty unlocked slot opens the modal on
    /// the first tap.
    /// </summary>
    public void OnEquipmentNodeTapped(GameObject source)
    {
        if(!isReady)
            return;

        if(selectedCharacterNode == null)
            return;

        SoundManager.ExecuteSoundEvent("MenuClick");

        var character = Account.GetCharacterByGuid(selectedCharacterNode.GetGuid());

        if(character == null)
            return;

        // Gives the character an empty list so the slot checks below and the equip modal have one
        // to work with.
        if(character.EQuippedItems == null)
            character.EQuippedItems = new List<ItemData>();

        var slot = source.GetId();

        if(character.EQuippedItems.Count > slot && character.EQuippedItems[slot] != null && GameMetadata.Items.ContainsKey(character.EQuippedItems[slot].ItemId))
        {
            if (selectedEquipmentNode != null && slot == selectedEquipmentNode.GetId() && slot < character.ItemSlots() && selectedCharacterNode != null)
            {
                ModalEquipCharacter.Show(character, slot);
            }
            else
            {
                Tooltip.Show(source.transform.position, character.EQuippedItems[slot].GetLocalizedDescription(), character.EQuippedItems[slot].GetLocalizedName(),
                String.Format("{0}\n{1}", Localization.GetString(GameMetadata.Items[character.EQuippedItems[slot].ItemId].KeywordId), character.EQuippedItems[slot].GetHeaderDisplayItemLevel()),
                Localization.GetString(190), false, false);
            }
        }
        else if(character.ItemSlots() <= slot)
        {
            // The slot is zero-based, so slot + 1 is passed to the strings; slot 2 is shown as the
            // third slot.
            Tooltip.Show(source.transform.position, Localization.GetString(191, slot + 1), Localization.GetString(192, slot + 1), Localization.GetString(Localization.CommonStrings.Locked), " ", false, false);
        }
        else
        {
            ModalEquipCharacter.Show(character, slot);
        }

        // Remembered in every branch, which is what lets the second tap on a filled slot open the
        // modal.
        selectedEquipmentNode = source;
    }
    
    public void OnShopAdTapped()
    {
        if(!isReady)
            return;
        SoundManager.ExecuteSoundEvent("MenuClick");
        ShopMenu_Bundles.Show();
    }
    
    public void OnCustomizeButtonTapped()
    {
        if (!isReady)
            return;

        if (selectedCharacterNode == null)
            return;

        SoundManager.ExecuteSoundEvent("MenuClick");
        ModalSkinSelector.Show(Account.GetCharacterByGuid(selectedCharacterNode.GetGuid()));
    }

    public void OnHomeButtonTapped()
    {
        if(!isReady)
            return;

        SoundManager.ExecuteSoundEvent("MenuClick");
        MainMenu.Show();
    }

    public void OnWorkshopTapped()
    {
        if(!isReady)
            return;

        SoundManager.ExecuteSoundEvent("MenuClick");
        WorkshopMenu.Show();
    }

    public void OnHelpTapped()
    {
        HelpOverlay_Barracks.Show();
    }

    /// <summary>
    /// Works with the node's character id, not its guid. Nothing happens when the account already
    /// owns that character; otherwise the early purchase modal opens with
    /// OnEarlyCharacterPurchaseAccepted as its callback.
    /// </summary>
    public void OnPurchaseButtonTapped()
    {
        if(!isReady)
            return;

        if(selectedCharacterNode == null)
            return;

        var characterId = selectedCharacterNode.GetId();

        if(Account.HasCharacter(characterId))
            return;
        
        SoundManager.ExecuteSoundEvent("MenuClick");
        ModalUnlockCharacter.ShowEarlyPurchaseModal(characterId, OnEarlyCharacterPurchaseAccepted);
    }

    /// <summary>
    /// Starts a revive through Account.TrainFighter; the training sound plays only when that call
    /// succeeds. The panel is redrawn by the Account events rather than here.
    /// </summary>
    public void OnReviveButtonTapped()
    {
        if(!isReady)
            return;

        if(selectedCharacterNode == null)
            return;

        var characterGUID = selectedCharacterNode.GetGuid();
        if(!Account.HasCharacter(characterGUID))
            return;

        if(!Account.TrainFighter(characterGUID))
            return;

        SoundManager.ExecuteSoundEvent("OnTrainingStarted");
    }

    /// <summary>
    /// Finishes a running revive, passing "Barracks" as the source argument.
    /// </summary>
    public void OnFinishReviveButtonTapped()
    {
        if(!isReady)
            return;

        if(selectedCharacterNode == null)
            return;

        var characterGUID = selectedCharacterNode.GetGuid();
        if(!Account.HasCharacter(characterGUID))
            return;

        SoundManager.ExecuteSoundEvent("MenuClick");
        Account.FinishTraining(characterGUID, "Barracks");
    }

    /// <summary>
    /// Starts a hold-to-boost session. Boost steps, the rim glow on every skinned mesh, and the
    /// particle stream run as separate coroutines that each stop once isBoosting is false, orbs
    /// reach zero, or the character reaches the level cap.
    /// </summary>
    public void OnBoostButtonPressed()
    {
        if(!isReady)
            return;

        if(selectedCharacterNode == null)
            return;

        if(Account.Orbs <= 0)
            return;

        if(!Account.HasCharacter(selectedCharacterNode.GetGuid()))
            return;

        // Must be set before the coroutines start, because each one tests it before its first
        // frame.
        isBoosting = true;
        var character = Account.GetCharacterByGuid(selectedCharacterNode.GetGuid());
        StartCoroutine(ApplyBoostRoutine(character));

        if(activeModel != null)
        {
            foreach(var rend in activeModel.GetComponentsInChildren<SkinnedMeshRenderer>())
            {
                StartCoroutine(ApplyBoostColor(rend.material, character));
            }
            
            StartCoroutine(PlayBoostParticles(character));
        }
    }

    /// <summary>
    /// Ends the boost session; the running coroutines notice on their next loop check.
    /// </summary>
    public void OnBoostButtonReleased()
    {
        isBoosting = false;
    }

    public void OnEvolveButtonTapped()
    {
        if(!isReady)
            return;

        if(selectedCharacterNode == null)
            return;

        var guid = selectedCharacterNode.GetGuid();
        if(!Account.HasCharacter(guid))
            return;

        SoundManager.ExecuteSoundEvent("MenuClick");
        ModalCharacterEvolution.Show(Account.GetCharacterByGuid(guid));
    }

    /// <summary>
    /// The standard, premium and elite crate handlers share one pattern: move the
    /// WorkshopMenu_ItemNode highlight onto their button, then switch the crate view with
    /// SelectCrate.
    /// </summary>
    public void OnFighterCrateTapped()
    {
        if(!isReady)
            return;
        
        SoundManager.ExecuteSoundEvent("MenuClick");

        if(selectedNode != null)
            selectedNode.GetComponent<WorkshopMenu_ItemNode>().SetSelected(false);

        selectedNode = StandardCratesButton;
        selectedNode.GetComponent<WorkshopMenu_ItemNode>().SetSelected(true);

        SelectCrate(CharacterCrateTypes.Standard);
    }

    public void OnPremiumFighterCrateTapped()
    {
        if(!isReady)
            return;

        SoundManager.ExecuteSoundEvent("MenuClick");

        if(selectedNode != null)
            selectedNode.GetComponent<WorkshopMenu_ItemNode>().SetSelected(false);

        selectedNode = PremiumCratesButton;
        selectedNode.GetComponent<WorkshopMenu_ItemNode>().SetSelected(true);

        SelectCrate(CharacterCrateTypes.Premium);
    }

    public void OnEliteFighterCrateTapped()
    {
        if(!isReady)
            return;

        SoundManager.ExecuteSoundEvent("MenuClick");

        if(selectedNode != null)
            selectedNode.GetComponent<WorkshopMenu_ItemNode>().SetSelected(false);

        selectedNode = EliteCratesButton;
        selectedNode.GetComponent<WorkshopMenu_ItemNode>().SetSelected(true);

        SelectCrate(CharacterCrateTypes.Elite);
    }

    public void OnViewAllTapped()
    {
        if(!isReady)
            return;

        ModalCharacterEncyclopedia.Show();
    }

    /// <summary>
    /// Shows name, flavor and rarity for a preview character, using evolution 1. Unlike most
    /// handlers it is not gated by isReady.
    /// </summary>
    public void OnPotentialCharacterNodeTapped(GameObject source)
    {
        var info = GameMetadata.Characters[source.GetId()];

        SoundManager.ExecuteSoundEvent("MenuClick");
        Tooltip.Show
        (
            source.transform.position, 
            Localization.GetString(info.GetFlavor(1)),
            Localization.GetString(info.GetName(1)),
            Localization.GetString(info.GetRarityDisplayString()),
            " ", 
            false, 
            false
        );
    }

    /// <summary>
    /// Buys or opens the active crate type through Account.PurchaseCharacterCrate. On failure the
    /// default crate view is reselected. On success the highlight is cleared, the counts redrawn,
    /// the crate panel slid out and input blocked; this method does not raise isReady again.
    /// </summary>
    public void OnPurchaseFighterCrateTapped()
    {
        if(!isReady)
            return;

        SoundManager.ExecuteSoundEvent("MenuClick");
        if(!Account.PurchaseCharacterCrate(activeCrateType))
        {
            SelectDefaultCrate();
            return;
        }

        if(selectedNode != null)
            selectedNode.GetComponent<WorkshopMenu_ItemNode>().SetSelected(false);
        
        UpdateCrateButtons();

        SetCratePanelState(false, true);
        
        isReady = false;
    }

    /// <summary>
    /// Opens the destroy confirmation for the shown owned character, with no callback; the result
    /// arrives through the CharacterDestroyed event.
    /// </summary>
    public void OnDeleteCharacterTapped()
    {
        if(!isReady)
            return;

        if(selectedCharacterNode == null)
            return;

        var guid = selectedCharacterNode.GetGuid();
        if(!Account.HasCharacter(guid))
            return;

        SoundManager.ExecuteSoundEvent("MenuClick");
        ModalDestroyCharacter.Show(Account.GetCharacterByGuid(guid), null);
    }

    #endregion

    #region UI Methods

    /// <summary>
    /// Level-up style popup lasting about 1.1 seconds. The burst and text grow from 1% scale and
    /// fade in over 0.1 seconds, the text punches, then after 0.5 seconds both fade out over 0.3
    /// seconds. The scales saved at the start are restored at the end so the next call starts from
    /// full size.
    /// </summary>
    private IEnumerator ShowPopupText(string text)
    {
        LevelUpText.SetText(text);

        // Copies the scale before it is shrunk, so the grow tween and the final reset have the
        // real size to return to.
        var burstScale = new Vector3(LevelUpBurst.transform.localScale.x, LevelUpBurst.transform.localScale.y, LevelUpBurst.transform.localScale.z);
        var textScale = new Vector3(LevelUpText.cachedTransform.localScale.x, LevelUpText.cachedTransform.localScale.y, LevelUpText.cachedTransform.localScale.z);

        LevelUpBurst.transform.localScale = burstScale * 0.01f;
        LevelUpText.cachedTransform.localScale = textScale * 0.01f;
        LevelUpBurst.SetAlpha(0f);
        LevelUpText.alpha = 0f;

        LeanTween.alpha(LevelUpBurst.gameObject, 1f, 0.1f);
        LeanTween.alpha(LevelUpText.gameObject, 1f, 0.1f);
        LeanTween.scale(LevelUpBurst.gameObject, burstScale, 0.1f);
        LeanTween.scale(LevelUpText.gameObject, textScale, 0.1f);

        yield return new WaitForSeconds(0.1f);

        LeanTween.punchScale(LevelUpText.gameObject, 0.2f, 0.3f);

        yield return new WaitForSeconds(0.5f);

        LeanTween.alpha(LevelUpBurst.gameObject, 0f, 0.3f);
        LeanTween.alpha(LevelUpText.gameObject, 0f, 0.3f);

        yield return new WaitForSeconds(0.5f);

        LevelUpBurst.transform.localScale = burstScale;
        LevelUpText.cachedTransform.localScale = textScale;
    }

    /// <summary>
    /// Same timing as ShowPopupText, applied to the sub text alone and without the burst image.
    /// </summary>
    private IEnumerator ShowPopupSubText(string text)
    {
        LevelUpSubText.SetText(text);

        var textScale = new Vector3(LevelUpSubText.cachedTransform.localScale.x, LevelUpSubText.cachedTransform.localScale.y, LevelUpSubText.cachedTransform.localScale.z);
        LevelUpSubText.cachedTransform.localScale = textScale * 0.01f;
        LevelUpSubText.alpha = 0f;

        LeanTween.alpha(LevelUpSubText.gameObject, 1f, 0.1f);
        LeanTween.scale(LevelUpSubText.gameObject, textScale, 0.1f);

        yield return new WaitForSeconds(0.1f);

        LeanTween.punchScale(LevelUpSubText.gameObject, 0.2f, 0.3f);

        yield return new WaitForSeconds(0.5f);

        LeanTween.alpha(LevelUpSubText.gameObject, 0f, 0.3f);

        yield return new WaitForSeconds(0.5f);

        LevelUpSubText.cachedTransform.localScale = textScale;
    }

    /// <summary>
    /// Sends boost amounts while the button is held. Each step eases the amount toward
    /// BoostToNextLevel with a lerp factor of deltaTime and never goes below 1. After a successful
    /// step the wait shrinks by 10% from 0.2 seconds toward a floor of 0.1. A failed step waits one
    /// second, resets the amount and the wait, and ends the session when orbs run out or the level
    /// cap is reached.
    /// </summary>
    private IEnumerator ApplyBoostRoutine(CharacterData characterData)
    {
        var delay = 0.2f;
        float amount = 0f;
        while(isBoosting && characterData != null)
        {
            // Example: amount 0, 100 needed, deltaTime 0.016 gives a lerp of 1.6, so 1 is sent
            // after truncation; starting the next step from 1.6, the lerp gives about 3.2, so 3 is
            // sent.
            amount = Mathf.Max(1f, Mathf.Lerp(amount, characterData.BoostToNextLevel, Time.deltaTime));
            
            if(Account.BoostCharacter(characterData.CharacterGuid, (int)amount))
            {
                yield return new WaitForSeconds(delay);
                SoundManager.ExecuteSoundEvent("OnBoost");

                // Successful steps wait 0.2, 0.18, 0.162 and so on; the seventh multiplication
                // gives about 0.096, and the next success pins the wait at 0.1.
                if(delay <= 0.1f)
                {
                    delay = 0.1f;
                }
                else
                {
                    delay *= 0.9f;
                }
            }
            else
            {
                yield return new WaitForSeconds(1f);
                delay = 0.2f;
                amount = 0f;

                if(Account.Orbs <= 0 || characterData.Level >= DataUtils.MaximumCharacterLevel)
                {
                    isBoosting = false;
                }
            }
        }
    }

    /// <summary>
    /// Drives the rim glow on one material while boosting. Each frame it moves _RimPower toward
    /// 0.85 for deployable characters or 0.5 for the others, with t equal to elapsed time over 0.5,
    /// so the target is reached within half a second. The quality argument selects the purple, red
    /// or default shader setter. On exit it restores the normal or ghosted look.
    /// </summary>
    private IEnumerator ApplyBoostColor(Material material, CharacterData characterData, int quality = 1)
    {
        var delta = 0f;

        if(ProgressBarParticle != null)
        {
            var emitter = ProgressBarParticle.emission;
            emitter.enabled = true;
            ProgressBarParticle.Play();
        }

        while(isBoosting && Account.Orbs > 0 && characterData.Level < DataUtils.MaximumCharacterLevel)
        {
            delta += Time.deltaTime;

            // Reads back the value written last frame, or 0 when the shader lacks the property, so
            // each lerp starts from the current glow.
            float cPower = material.HasProperty("_RimPower") ? material.GetFloat("_RimPower") : 0;
            if(characterData.IsDeployable)
            {
                cPower = Mathf.Lerp(cPower, 0.85f, delta / 0.5f);
            }
            else
            {
                cPower = Mathf.Lerp(cPower, 0.5f, delta / 0.5f);
            }

            switch(quality)
            {
                case 2:
                    CharacterShaderFunctions.SetBoosting_Purple(material, cPower);
                    break;
                case 3:
                    CharacterShaderFunctions.SetBoosting_Red(material, cPower);
                    break;
                default:
                    CharacterShaderFunctions.SetBoosting(material, cPower);
                    break;
            }

            yield return null;
        }

        // The progress bar particle started above is stopped after the loop, together with the
        // material reset.
        if(ProgressBarParticle != null)
        {
            var emitter = ProgressBarParticle.emission;
            emitter.enabled = false;
        }

        if(characterData.IsDeployable)
        {
            CharacterShaderFunctions.SetNormal(material, characterData.GetMetadata());
        }
        else
        {
            CharacterShaderFunctions.SetGhosted(material);
        }
    }

    /// <summary>
    /// Runs the boost particle stream for as long as the boost session lasts, using the same loop
    /// condition as ApplyBoostColor so both end together. The attractor target is placed above the
    /// model, adjusted by the model's "barracks" scale.
    /// </summary>
    private IEnumerator PlayBoostParticles(CharacterData characterData)
    {
        var delta = 0f;

        if(BoostParticleSystem != null)
        {
            var emitter = BoostParticleSystem.emission;
            emitter.enabled = true;
            BoostParticleSystem.Play();
        }

        if(BoostParticleTarget != null)
        {
            var transformOverride = activeModel.GetComponent<CharacterTransformOverride>();
            if(transformOverride != null)
            {
                // The offset is up times 3 divided by the barracks scale x, times 200; a scale x
                // of 1.5 puts the target 400 units up.
                BoostParticleTarget.anchoredPosition = 
                    (Vector3.up * 3f / transformOverride.Data.FirstOrDefault(d => d.Id == "barracks").Scale.x) * 200f;
            }
        }
        if(BoostParticleAttractor != null)
        {
            BoostParticleAttractor.target = BoostParticleTarget;
        }

        while(isBoosting && Account.Orbs > 0 && characterData.Level < DataUtils.MaximumCharacterLevel)
        {
            delta += Time.deltaTime;
            yield return null;
        }

        if(BoostParticleSystem != null)
        {
            var emitter = BoostParticleSystem.emission;
            emitter.enabled = false;
        }
    }

    /// <summary>
    /// Glow loop driven by isPowering that uses the same rim lerp as ApplyBoostColor and also
    /// pulses the evolve overlay. The ratio (sin(8t) + 1) / 2 stays between 0 and 1 and repeats
    /// about every 0.785 seconds.
    /// </summary>
    private IEnumerator ApplyAbsorbColor(Material material, CharacterData characterData, int quality = 1)
    {
        var delta = 0f;

        while(isPowering)
        {
            delta += Time.deltaTime;

            float cPower = material.HasProperty("_RimPower") ? material.GetFloat("_RimPower") : 0;
            if(characterData.IsDeployable)
            {
                cPower = Mathf.Lerp(cPower, 0.85f, delta / 0.5f);
            }
            else
            {
                cPower = Mathf.Lerp(cPower, 0.5f, delta / 0.5f);
            }

            switch(quality)
            {
                case 2:
                    CharacterShaderFunctions.SetBoosting_Purple(material, cPower);
                    break;
                case 3:
                    CharacterShaderFunctions.SetBoosting_Red(material, cPower);
                    break;
                default:
                    CharacterShaderFunctions.SetBoosting(material, cPower);
                    break;
            }

            // At a ratio of 1 the overlay is scaled 1.05 and tinted (0.4, 0.7, 1); at 0 it is
            // plain white at scale 1.
            var ratio = (Mathf.Sin(delta * 8f) + 1f) * 0.5f;
            EvolveButtonOverlay.transform.localScale = new Vector3(1f + ratio * 0.05f, 1f + ratio * 0.05f, 1f);
            EvolveButtonOverlay.color = new Color(1f - ratio * 0.6f, 1f - ratio * 0.3f, 1f);

            yield return null;
        }

        if(characterData.IsDeployable)
        {
            CharacterShaderFunctions.SetNormal(material, characterData.GetMetadata());
        }
        else
        {
            CharacterShaderFunctions.SetGhosted(material);
        }
    }
    
    #endregion

    #region Sequences

    /// <summary>
    /// Cross-fades the old model into the evolved one over about 3.8 seconds with input blocked.
    /// The old model is placed at z 500 and the new one at z 750, the new one starts faded out, and
    /// both get the "Evolve" trigger. After 2.6 seconds the opacities swap, and 1.2 seconds later
    /// the old model is destroyed and the new one becomes activeModel. It expects activeModel to
    /// exist when it starts.
    /// </summary>
    private IEnumerator PlayEvolutionSequence()
    {
        Debug.Log("Beginning Evolution Sequence");
        isReady = false;

        SoundManager.ExecuteSoundEvent("OnCharacterEvolved");

        var characterGuid = selectedCharacterNode.GetGuid();
        var characterData = Account.GetCharacterByGuid(characterGuid);
        var character = characterData.GetMetadata();
        var evolution = characterData.GetEvolution();
        // The path is built from the metadata asset id, the evolution asset id and the skin
        // package, with package 0 treated as 1.
        string path =
            $"Asset Bundles/Characters/C{character.AssetId}/prefabs/skins/c{character.AssetId}e{evolution.AssetId}s{(characterData.ActiveSkinPackage == 0 ? 1 : characterData.ActiveSkinPackage)}";

        var newModel = LoadModel(Resources.Load(path, typeof(GameObject)) as GameObject);

        var at = activeModel.transform;
        var nt = newModel.transform;

        at.localPosition = new Vector3(at.localPosition.x, at.localPosition.y, 500f);
        nt.localPosition = new Vector3(nt.localPosition.x, nt.localPosition.y, 750f);

        ActiveModelContainer.SetAlpha(1f);
        // SetModelOpacity with -1 writes 2 to _Fresnel_Trans_Intensity, and with 1 writes 0; the
        // same pair is swapped on the two models later.
        SetModelOpacity(newModel, -1f, character);

        activeModel.GetComponentInChildren<Animator>().SetTrigger("Evolve");
        newModel.GetComponentInChildren<Animator>().SetTrigger("Evolve");

        var cto = newModel.GetComponentInChildren<CharacterTransformOverride>();
        if (cto != null)
        {
            cto.Init("barracks");
        }
        
        yield return new WaitForSeconds(0.1f);

        DisplayUtils.AttachParticle("Char_Evo", activeModel.transform.parent).localPosition = Vector3.forward * 300;

        yield return new WaitForSeconds(2.5f);

        // The fade swap happens 2.6 seconds in: 0.1 before the particle plus 2.5 after it.
        SetModelOpacity(activeModel, -1f, character);
        SetModelOpacity(newModel, 1f, character);

        yield return new WaitForSeconds(1.2f);

        Destroy(activeModel);
        activeModel = newModel;
        UpdateActiveModelMaterial(characterData);

        isReady = true;
    }

    /// <summary>
    /// Plays the level-up popup, punch, trigger and particle, then redraws the stats 0.1 seconds
    /// later and unblocks input after a further 0.6 seconds. The evolve pulse is restarted because
    /// the new level may allow evolving.
    /// </summary>
    private IEnumerator PlayLevelUpSequence()
    {
        Debug.Log("Beginning Level Up Sequence");
        isReady = false;

        StartCoroutine(ShowPopupText(Localization.GetString(4805)));

        LeanTween.punchScale(StatsContainer, 0.2f, 1f);
        activeModel.GetComponentInChildren<Animator>().SetTrigger("levelup");
        DisplayUtils.AttachParticle("Char_LevelUp", activeModel.transform.parent);

        yield return new WaitForSeconds(0.1f);

        var character = Account.GetCharacterByGuid(selectedCharacterNode.GetGuid());

        UpdateCharacterPanel_Stats(character);
        UpdateCharacterPanel_Boost(character);
        UpdateCharacterPanel_Status(character);

        yield return new WaitForSeconds(0.6f);

        StartCoroutine(ReadyToEvolveSequence());
        isReady = true;
    }

    /// <summary>
    /// Replaces the shown model with the character's current skin and evolution. Skin buttons are
    /// shown first, even when the data is null. If the resource is missing, the method exits
    /// without touching isReady. Otherwise input is blocked, the old model fades out over 0.1
    /// seconds and is destroyed, and the new model fades in. HandleTutorials, started at the end,
    /// raises isReady again.
    /// </summary>
    private IEnumerator LoadNewModel(CharacterData characterData)
    {
        SkinsButtons.SetActive(true);
        if (characterData == null)
        {
            yield break;
        }
        var character = characterData.GetMetadata();
        var evolution = characterData.GetEvolution();

        // Example: asset id 12, evolution asset 2 and skin package 0 give
        // ".../C12/prefabs/skins/c12e2s1".
        string path =
            $"Asset Bundles/Characters/C{character.AssetId}/prefabs/skins/c{character.AssetId}e{evolution.AssetId}s{(characterData.ActiveSkinPackage == 0? 1 : characterData.ActiveSkinPackage)}";
        
        var resource = Resources.Load(path, typeof(GameObject)) as GameObject;
        if (resource == null)
        {
            yield break;
        }

        isReady = false;

        if(activeModel != null)
        {
            DisplayUtils.FadeUIObjectOpacity(ActiveModelContainer.gameObject, 0f, 0.1f, false);
            yield return new WaitForSeconds(0.1f);
            Destroy(activeModel);
        }

        activeModel = LoadModel(resource);
        // Only a model for a character just added from a crate skips the forced "Idle" state.
        if(!needsIntro)
        {
            activeModel.GetComponentInChildren<Animator>().Play("Idle");
        }

        needsIntro = false;

        UpdateActiveModelMaterial(characterData);

        yield return new WaitForSeconds(0.1f);

        DisplayUtils.FadeUIObjectOpacity(ActiveModelContainer.gameObject, 1f, 0.1f, false);

        yield return new WaitForSeconds(0.1f);

        StartCoroutine(HandleTutorials());
    }

    /// <summary>
    /// Shows the crate model for a type, using the standard prefab unless premium or elite is asked
    /// for. It blocks input from before its first yield until the fade-in finishes, which is what
    /// FirstTimeCrate_Routine waits on.
    /// </summary>
    private IEnumerator LoadCrateModel(CharacterCrateTypes type)
    {
        SkinsButtons.SetActive(false);
        string path = "UI/Prefabs/Assets/CharacterCrate_Standard";
        switch(type)
        {
            case CharacterCrateTypes.Premium:
                path = "UI/Prefabs/Assets/CharacterCrate_Premium";
                break;
            case CharacterCrateTypes.Elite:
                path = "UI/Prefabs/Assets/CharacterCrate_Elite";
                break;
        }

        var resource = Resources.Load(path, typeof(GameObject)) as GameObject;
        if(resource == null)
            yield break;

        isReady = false;

        if(activeModel != null)
        {
            DisplayUtils.FadeUIObjectOpacity(ActiveModelContainer.gameObject, 0f, 0.1f, false);
            yield return new WaitForSeconds(0.1f);
            Destroy(activeModel);
        }

        // Crates are instantiated directly rather than through LoadModel, so the camera is set to
        // perspective with a 1500 far plane, the crate is placed at z 1200 and tilted -15 and
        // turned 150 degrees, and the rotator auto-spins it.
        activeModel = Instantiate(resource);
        activeModelCamera = ActiveModelContainer.Render3D(activeModel, activeModelCamera, false, 2f);
        activeModelCamera.orthographic = false;
        activeModelCamera.farClipPlane = 1500f;

        var at = activeModel.transform;
        at.localPosition = new Vector3(at.localPosition.x, at.localPosition.y, 1200f);
        at.localEulerAngles += new Vector3(-15f, 150f, 0f);

        if (Rotator != null)
        {
            Rotator.DragTarget = at;
            Rotator.DragEnabled = true;
            Rotator.AutoSpin = true;
            Rotator.InertiaEnabled = true;
        }

        yield return new WaitForSeconds(0.1f);

        DisplayUtils.FadeUIObjectOpacity(ActiveModelContainer.gameObject, 1f, 0.1f, false);

        yield return new WaitForSeconds(0.1f);

        isReady = true;
    }

    /// <summary>
    /// Opens a crate handed in by RemoteOpenCharacterCrate. Crates holding a rarity above 1 shake.
    /// The rotator turns the crate to the face for the character's race over 3 seconds. After 3.7
    /// seconds the open clip for rarity 2, rarity 3 or any other rarity plays, with its particle
    /// and sound. The crate is then destroyed, and either the duplicate sequence runs or the new
    /// character is added.
    /// </summary>
    private IEnumerator OpenCrateSequence(CharacterCrateDataModel crate)
    {
        Debug.Log("Crate Open Sequence");
        isReady = false;

        if(OpenCrateButton.GetComponent<Scaler>() != null)
        {
            OpenCrateButton.gameObject.GetComponent<Scaler>().enabled = false;
        }

        var characterData = crate.Character;
        var character = characterData.GetMetadata();

        // Set before the animation so the rebuild at the end selects the character from the crate.
        DefaultCharacterTarget = characterData.CharacterGuid;

        if(character.Rarity > 1)
            LeanTween.shakePosition(activeModel, 1.5f, 1.3f);

        ActiveModelContainer.transform.localEulerAngles = Vector3.zero;

        // The rotator's own spin, inertia and drag are turned off so they do not fight the
        // scripted turn.
        Rotator.AutoSpin = false;
        Rotator.InertiaEnabled = false;
        Rotator.DragEnabled = false;
        Rotator.AnimateRotation(Quaternion.Euler(GetCrateAngleForRace(character.CharacterRace) + new Vector3(-10f, -2f, 10f)), 3f);

        activeModel.GetComponent<Animation>().Play("spin_01");

        switch(character.Rarity)
        {
            case 2:
                DisplayUtils.AttachParticle("CharCrate_Rare", activeModel.transform.parent);

                yield return new WaitForSeconds(3.7f);

                activeModel.GetComponent<Animation>().Play("open_02");

                yield return new WaitForSeconds(0.6f);

                LeanTween.scale(activeModel, activeModel.transform.localScale * 1f, 1f).setEase(LeanTweenType.easeOutQuad);

                yield return new WaitForSeconds(0.2f);

                SoundManager.ExecuteSoundEvent("CrateOpened_2");
                break;
            case 3:
                DisplayUtils.AttachParticle("CharCrate_Elite", activeModel.transform.parent);

                yield return new WaitForSeconds(3.7f);

                activeModel.GetComponent<Animation>().Play("open_03");

                yield return new WaitForSeconds(0.7f);

                LeanTween.scale(activeModel, activeModel.transform.localScale * 1f, 1f).setEase(LeanTweenType.easeOutQuad);

                yield return new WaitForSeconds(1f);

                SoundManager.ExecuteSoundEvent("CrateOpened_3");
                break;
            default:
                DisplayUtils.AttachParticle("CharCrate_Common", activeModel.transform.parent);

                yield return new WaitForSeconds(3.7f);

                activeModel.GetComponent<Animation>().Play("open_01");
                LeanTween.scale(activeModel, activeModel.transform.localScale * 1.1f, 0.3f).setEase(LeanTweenType.easeOutQuad);

                SoundManager.ExecuteSoundEvent("CrateOpened_1");
                break;
        }

        yield return new WaitForSeconds(0.5f);

        // A new character is detected by character id: when the account already owns one with the
        // same id, the duplicate path runs instead of AddCharacter.
        Destroy(activeModel);

        if(Account.HasCharacter(characterData.CharacterId))
        {
            StartCoroutine(DuplicateCharacterSequence(crate));
        }
        else
        {
            StartCoroutine(ShowPopupText(Localization.GetString(5193)));

            // The character is added before the rebuild, and needsIntro makes its first model load
            // play the intro instead of Idle.
            Account.AddCharacter(characterData);
            isReady = true;
            needsIntro = true;

            RebuildBarracks();
        }
    }

    /// <summary>
    /// Handles a crate character the account already owns by id. The first owned copy's model is
    /// loaded at z 750 and becomes activeModel. The sequence then branches on whether the crate
    /// copy is at the level cap. The branch runs as a nested coroutine, so this one ends when it
    /// does.
    /// </summary>
    private IEnumerator DuplicateCharacterSequence(CharacterCrateDataModel crate)
    {
        var duplicate = crate.Character;

        var existing = Account.GetCharactersById(duplicate.CharacterId)[0];
        var character = existing.GetMetadata();
        
        DefaultCharacterTarget = duplicate.CharacterGuid;

        string existingPath =
            $"Asset Bundles/Characters/C{character.AssetId}/prefabs/skins/c{character.AssetId}e{existing.GetEvolution().AssetId}s{(existing.ActiveSkinPackage == 0 ? 1 : existing.ActiveSkinPackage)}";
        var existingResource = Resources.Load(existingPath, typeof(GameObject)) as GameObject;
        if (existingResource == null)
        {
            Debug.LogErrorFormat("Unable to load model. Resource is null. [{0}]", existingPath);
            yield break;
        }
        
        var existingModel = LoadModel(existingResource);

        var at = activeModel.transform;
        var nt = existingModel.transform;

        at.localPosition = new Vector3(at.localPosition.x, at.localPosition.y, 500f);
        nt.localPosition = new Vector3(nt.localPosition.x, nt.localPosition.y, 750f);

        activeModel = existingModel;

        if(duplicate.Level == DataUtils.MaximumCharacterLevel)
        {
            yield return StartCoroutine(DuplicateCharacterSequence_Max(crate));
        }
        else
        {
            yield return StartCoroutine(DuplicateCharacterSequence_Progress(crate));
        }
    }

    /// <summary>
    /// A duplicate at the level cap only shows its popup, then unblocks input and rebuilds with the
    /// crate character's guid as the target.
    /// </summary>
    private IEnumerator DuplicateCharacterSequence_Max(CharacterCrateDataModel crate)
    {
        yield return StartCoroutine(ShowPopupText(Localization.GetString(5178)));

        DefaultCharacterTarget = crate.Character.CharacterGuid;
        
        isReady = true;
        RebuildBarracks();
    }

    /// <summary>
    /// Transfers levels from a duplicate onto the owned copy, one at a time. The owned node is
    /// selected by hand, the glow starts, and the bar fills to full over as many seconds as there
    /// are levels to gain. Each loop pass waits 0.8 seconds, plays the particle, waits 0.2, and
    /// raises the owned copy's Level by one. The node then takes the crate data and the bar
    /// animates to its ratio.
    /// </summary>
    private IEnumerator DuplicateCharacterSequence_Progress(CharacterCrateDataModel crate)
    {
        var existing = Account.GetCharactersById(crate.Character.CharacterId)[0];
        var node = GetCharacterNodeForBarracksId(existing.CharacterGuid).GetComponent<BarracksMenu_CharacterNode>();

        DefaultCharacterTarget = existing.CharacterGuid;
        activeCrateType = CharacterCrateTypes.None;

        if(selectedCharacterNode != null)
            selectedCharacterNode.GetComponent<BarracksMenu_CharacterNode>().SetSelected(false);
        selectedCharacterNode = GetCharacterNodeForBarracksId(DefaultCharacterTarget);
        selectedCharacterNode.GetComponent<BarracksMenu_CharacterNode>().SetSelected(true);
        selectedEquipmentNode = null;

        FocusOnCharacterNode(selectedCharacterNode);
        RebuildCharacterPanel(Account.GetCharacterByGuid(DefaultCharacterTarget));
        SetSelectionPanelState(true, true);

        yield return new WaitForSeconds(0.15f);

        // Raised so that ApplyBoostColor keeps glowing for the whole transfer; it is cleared again
        // near the end.
        isBoosting = true;
        foreach(var rend in activeModel.GetComponentsInChildren<SkinnedMeshRenderer>())
        {
            StartCoroutine(ApplyBoostColor(rend.material, existing));
        }

        // Example: owned level 3 and crate level 5 give a delta of 2, so the bar fills over 2
        // seconds while the loop below runs twice, about one second each.
        var levelDelta = (float)(crate.Character.Level - existing.Level);
        StartCoroutine(AnimateBoostBar(1f, levelDelta));

        var delay = 1f;
        while(existing.Level < crate.Character.Level)
        {
            yield return new WaitForSeconds(delay - 0.2f);

            DisplayUtils.AttachParticle("Char_LevelUp", activeModel.transform.parent);

            yield return new WaitForSeconds(0.2f);

            LeanTween.punchScale(Level.gameObject, 0.5f, delay);
            LeanTween.punchScale(StatsContainer, 0.5f, delay);

            // Writes the level onto the account's CharacterData object, so the panel and node show
            // each intermediate level.
            existing.Level++;
            UpdateCharacterPanel_Stats(existing);
            UpdateCharacterPanel_Boost(existing);
            UpdateCharacterPanel_Status(existing);
            node.Set(existing, false);
        }

        activeModel.GetComponentInChildren<Animator>().SetTrigger("levelup");
        StartCoroutine(ShowPopupText(Localization.GetString(4805)));
        
        yield return new WaitForSeconds(0.25f);

        SoundManager.ExecuteSoundEvent("CrateTwinkle");
        StartCoroutine(ShowPopupSubText("+" + levelDelta));
        
        StartCoroutine(ReadyToEvolveSequence());
        
        // From here on the node and bar reflect the crate's copy of the character, not the owned
        // one.
        existing = crate.Character;
        node.Set(existing, false);
        
        BoostProgress.value = 0;
        
        yield return StartCoroutine(AnimateBoostBar(existing.GetBoostRatioToNextLevel(), delay));

        isBoosting = false;

        EvolveButtonOverlay.SetAlpha(0f);
        isReady = true;
    }

    /// <summary>
    /// Moves the boost bar linearly from its current value to the target over the given seconds,
    /// then sets the exact target. With a time of 0 or less, the loop is skipped and the value
    /// jumps at once.
    /// </summary>
    private IEnumerator AnimateBoostBar(float target, float time = 1f)
    {
        var timer = 0f;
        var start = BoostProgress.value;

        while(timer < time)
        {
            BoostProgress.value = Mathf.Lerp(start, target, timer / time);
            timer += Time.deltaTime;
            yield return null;
        }

        BoostProgress.value = target;
    }

    /// <summary>
    /// Pulses the evolve overlay once per second for as long as the same node stays selected and
    /// its owned character can evolve at its current evolution and level. A change of selection
    /// ends the loop at its next check. The guard flag lets only one copy run at a time.
    /// </summary>
    private IEnumerator ReadyToEvolveSequence()
    {
        if(isReadyToEvolve)
            yield break;

        isReadyToEvolve = true;

        if(selectedCharacterNode == null)
            yield break;

        var node = selectedCharacterNode;

        var characterGuid = node.GetGuid();
        if(!Account.HasCharacter(characterGuid))
            yield break;

        var characterData = Account.GetCharacterByGuid(characterGuid);

        if(characterData == null)
            yield break;

        var character = characterData.GetMetadata();

        while(node == selectedCharacterNode && characterData != null && character.CanEvolve(characterData.Evolution, characterData.Level))
        {
            EvolveButtonOverlay.color = new Color(0.5f, 1f, 0.75f, 1f);
            LeanTween.alpha(EvolveButtonOverlay.gameObject, 0f, 0.5f);
            LeanTween.scale(EvolveButtonOverlay.gameObject, Vector3.one * 1.2f, 0.5f).setEase(LeanTweenType.easeOutQuad);

            yield return new WaitForSeconds(1f);

            EvolveButtonOverlay.transform.localScale = Vector3.one;
        }

        isReadyToEvolve = false;
    }

    /// <summary>
    /// Plays the discharge effect on the model's "b_Origin" child, hides the model after 0.25
    /// seconds, and rebuilds the grid after a further 0.75, blocking input for about 1.2 seconds.
    /// </summary>
    private IEnumerator PlayDestroySequence()
    {
        Debug.Log("Beginning Destroy Sequence");
        isReady = false;

        yield return new WaitForSeconds(0.2f);

        SoundManager.ExecuteSoundEvent("ItemRecycled");
        
        var fx = DisplayUtils.AttachParticle("Char_Discharge", activeModel.transform.Find("b_Origin"), false).gameObject;
        fx.transform.rotation = new Quaternion(0, 180, 0, 0);
        // The effect is moved up to the model's parent so it keeps playing after the model is
        // hidden.
        fx.transform.SetParent(activeModel.transform.parent);

        yield return new WaitForSeconds(0.25f);

        activeModel.SetActive(false);

        yield return new WaitForSeconds(0.75f);

        RebuildBarracks();

        isReady = true;
    }

    #endregion

    #region Remote Calls

    /// <summary>
    /// Selects a character from outside the menu without the isReady check. An unknown guid does
    /// nothing beyond the warning logged by the lookup.
    /// </summary>
    public void RemoteSelectCharacterNode(Guid characterGuid)
    {
        var characterNode = GetCharacterNodeForBarracksId(characterGuid);

        if(characterNode == null)
            return;

        FocusOnCharacterNode(characterNode);
        CharacterNodeSelected(characterNode);
    }

    public void RemoteOpenCharacterCrate(CharacterCrateDataModel crate)
    {
        StartCoroutine(OpenCrateSequence(crate));
    }

    /// <summary>
    /// Shows a skin on the model without changing the account. The skin is set on a new
    /// CharacterData built from the selected one, and only when the character's metadata lists that
    /// skin id; otherwise the current skin is reloaded.
    /// </summary>
    public void RemotePreviewSkin(int skinId)
    {
        if (selectedCharacterNode == null)
        {
            return;
        }
        var character = Account.GetCharacterByGuid(selectedCharacterNode.GetGuid());
        if (character == null)
        {
            return;
        }

        if (!GameMetadata.Characters.ContainsKey(character.CharacterId))
        {
            return;
        }
            
        var meta = GameMetadata.Characters[character.CharacterId];
        var temp = new CharacterData(character);
        if (meta.Skins.ContainsKey(skinId))
        {
            temp.ActiveSkinPackage = skinId;
        }

        UpdateCharacterModel(temp);
    }

    #endregion

    #region Helper Methods
    
    /// <summary>
    /// Scrolls the list so the node sits near the top, deferred 0.1 seconds through AlertManager.
    /// The normalized position is 1 minus (sibling index minus 2) over the parent's child count, so
    /// index 7 of 20 children gives 1 - 5/20 = 0.75. The null check covers a node destroyed before
    /// the callback fires.
    /// </summary>
    private void FocusOnCharacterNode(GameObject node)
    {
        AlertManager.RegisterEvent(0.1f, (o) =>
        {
            if(node != null)
            {
                var characterTransform = node.transform;
                CharacterScrollPanel.verticalNormalizedPosition = 1f - (characterTransform.GetSiblingIndex() - 2f) / characterTransform.parent.childCount;
            }
        }); 
    }

    /// <summary>
    /// Consumes isEvolving: the first model update after an evolution event plays the evolution
    /// sequence, and any other update loads the model normally.
    /// </summary>
    private void UpdateCharacterModel(CharacterData characterData)
    {
        if(isEvolving)
        {
            isEvolving = false;
            StartCoroutine(PlayEvolutionSequence());
        }
        else
        {
            StartCoroutine(LoadNewModel(characterData));
        }
    }

    /// <summary>
    /// Sets every skinned mesh's material from the character's state. Owned and not deployable
    /// means ghosted, owned and deployable means normal, and not owned means locked. Missing data
    /// or a missing model does nothing.
    /// </summary>
    private void UpdateActiveModelMaterial(CharacterData characterData)
    {
        if(characterData == null)
            return;

        if(activeModel == null)
            return;

        if(Account.HasCharacter(characterData.CharacterGuid))
        {
            foreach(var rend in activeModel.GetComponentsInChildren<SkinnedMeshRenderer>())
            {
                if(!characterData.IsDeployable)
                {
                    CharacterShaderFunctions.SetGhosted(rend.material);
                }
                else
                {
                    CharacterShaderFunctions.SetNormal(rend.material, characterData.GetMetadata());
                }
            }
        }
        else
        {
            foreach(var rend in activeModel.GetComponentsInChildren<SkinnedMeshRenderer>())
            {
                CharacterShaderFunctions.SetLocked(rend.material);
            }
        }
    }

    /// <summary>
    /// Resets each skinned mesh to the normal look, then writes 1 minus value to
    /// _Fresnel_Trans_Intensity where the shader has it; a value of 1 writes 0 and -1 writes 2.
    /// </summary>
    private void SetModelOpacity(GameObject obj, float value, Character character)
    {
        if(obj == null)
            return;

        foreach(var mesh in obj.GetComponentsInChildren<SkinnedMeshRenderer>())
        {
            var material = mesh.material;
            CharacterShaderFunctions.SetNormal(material, character);

            if(mesh.material.HasProperty("_Fresnel_Trans_Intensity"))
            {
                mesh.material.SetFloat("_Fresnel_Trans_Intensity", 1f - value);
            }
        }
    }

    /// <summary>
    /// Linear search of the character grid's direct children by guid tag. It returns null and logs
    /// a warning when nothing matches.
    /// </summary>
    private GameObject GetCharacterNodeForBarracksId(Guid cid)
    {
        foreach(var t in CharacterGrid.GetImmediateChildren(false))
        {
            if(t != null)
            {
                if (t.gameObject.GetGuid() == cid)
                    return t.gameObject;
            }
        }

        Debug.LogWarningFormat("Did not find a Character Node for Barracks ID [{0}].", cid);
        return null;
    }

    /// <summary>
    /// Instantiates a character prefab and renders it into the model container with an orthographic
    /// camera. Its focus controller is disabled, its "barracks" transform override applied, and the
    /// rotator drag pointed at it without auto-spin. Callers assign the result to activeModel
    /// themselves.
    /// </summary>
    private GameObject LoadModel(GameObject resource)
    {
        var target = Instantiate(resource);
        activeModelCamera = ActiveModelContainer.Render3D(target, activeModelCamera, false, 2f);
        activeModelCamera.orthographic = true;

        var focusController = target.GetComponentInChildren<CharacterFocusController>();
        if(focusController != null)
            focusController.enabled = false;

        var transformOverride = target.GetComponentInChildren<CharacterTransformOverride>();
        if(transformOverride != null)
            transformOverride.Init("barracks");
        
        if (Rotator != null)
        {
            Rotator.DragTarget = target.transform;
            Rotator.DragEnabled = true;
            Rotator.AutoSpin = false;
            Rotator.InertiaEnabled = true;
        }
        
        return target;
    }

    /// <summary>
    /// An x of 0 shows the panel and 600 moves it aside, either at once or with a 0.3 second
    /// ease-out tween.
    /// </summary>
    private void SetSelectionPanelState(bool isActive, bool animate = false)
    {
        if (animate)
        {
            LeanTween.moveLocal(SelectionPanel, new Vector3(isActive ? 0f : 600f, 0f, 0f), 0.3f).setEase(LeanTweenType.easeOutQuad);
        }
        else
        {
            SelectionPanel.transform.localPosition = new Vector3(isActive ? 0f : 600f, 0f, 0f);
        }
    }

    private void SetCratePanelState(bool isActive, bool animate = false)
    {
        if (animate)
        {
            LeanTween.moveLocal(CratePanel, new Vector3(isActive ? 0f : 600f, 0f, 0f), 0.3f).setEase(LeanTweenType.easeOutQuad);
        }
        else
        {
            CratePanel.transform.localPosition = new Vector3(isActive ? 0f : 600f, 0f, 0f);
        }
    }

    /// <summary>
    /// Tints the selection panel from the shown character. Elite characters get the red tint
    /// whatever their evolution, and other characters are tinted by evolution 1, 2 or 3. The
    /// background uses the border's color at half alpha. Any other evolution value leaves the
    /// previous colors in place.
    /// </summary>
    private void SetPanelBorders()
    {
        var characterData = Account.GetCharacterByGuid(selectedCharacterNode.GetGuid());
        var character = GameMetadata.Characters[characterData.CharacterId];

        if(character.IsElite)
        {
            SelectedPanelBG.color = new Color(0.6f, 0.37f, 0.37f, 0.5f);
            SelectedPanelBorder.color = new Color(0.6f, 0.37f, 0.37f, 1f);
            return;
        }

        switch(characterData.Evolution)
        {
            case 1:
                SelectedPanelBG.color = new Color(0.37f, 0.51f, 0.61f, 0.5f);
                SelectedPanelBorder.color = new Color(0.37f, 0.51f, 0.61f, 1f);
                break;
            case 2:
                SelectedPanelBG.color = new Color(0.54f, 0.37f, 0.61f, 0.5f);
                SelectedPanelBorder.color = new Color(0.54f, 0.37f, 0.61f, 1f);
                break;
            case 3:
                SelectedPanelBG.color = new Color(0.6f, 0.37f, 0.37f, 0.5f);
                SelectedPanelBorder.color = new Color(0.6f, 0.37f, 0.37f, 1f);
                break;
        }
    }

    /// <summary>
    /// Finds an equipment node by its slot tag, or null when that slot has no node.
    /// </summary>
    private GameObject GetEquipmentSlotNode(int slot)
    {
        foreach(var t in EquipmentGrid.GetImmediateChildren(false))
        {
            if(t.gameObject.GetId() == slot)
                return t.gameObject;
        }

        return null;
    }

    /// <summary>
    /// Crate rotation that brings the face for a race toward the camera: three yaw angles and two
    /// pitch angles, and zero for races not listed. OpenCrateSequence adds (-10, -2, 10) on top.
    /// </summary>
    private Vector3 GetCrateAngleForRace(CharacterRaces race)
    {
        switch(race)
        {
            case CharacterRaces.Human:
                return new Vector3(0f, 90f, 0f);
            case CharacterRaces.Undead:
                return new Vector3(0f, 180f, 0f);
            case CharacterRaces.ELF:
                return new Vector3(0f, 270f, 0f);
            case CharacterRaces.GOBLIN:
                return new Vector3(90f, 0f, 0f);
            case CharacterRaces.Orc:
                return new Vector3(-90f, 0f, 0f);
        }

        return Vector3.zero;
    }

    /// <summary>
    /// Runs at most one contextual tutorial after a model load, then raises isReady. Boosting comes
    /// first, when it is unfinished, the orbs cover the next level and the character is below the
    /// cap. Otherwise equipping is shown when it is unfinished, fewer items with a non-empty guid
    /// are equipped than there are slots, and the inventory is not empty.
    /// </summary>
    private IEnumerator HandleTutorials()
    {
        if(selectedCharacterNode == null)
            yield break;

        if(!Account.HasCharacter(selectedCharacterNode.GetGuid()))
            yield break;

        var characterData = Account.GetCharacterByGuid(selectedCharacterNode.GetGuid());

        if(!Account.ContextualTutorialHasCompleted(ContextualTutorials.Barracks_Boosting) && characterData.BoostToNextLevel <= Account.Orbs && characterData.Level < DataUtils.MaximumCharacterLevel)
        {
            Tutorial_Boosting();
        }
        else if(!Account.ContextualTutorialHasCompleted(ContextualTutorials.Barracks_Equipping))
        {
            // Counts only entries that are non-null and have a non-empty ItemGuid, so null
            // placeholders in the list count as free slots.
            if(characterData.EQuippedItems == null || characterData.EQuippedItems.Where(e => e != null && e.ItemGuid != Guid.Empty).Count() < characterData.ItemSlots())
            {
                if(Account.account.ITems != null && Account.account.ITems.Count > 0)
                {
                    Tutorial_Equipping();
                }
            }
        }

        // This is where the input block set by LoadNewModel ends after a normal selection.
        isReady = true;
    }

    /// <summary>
    /// Marks the boosting tutorial complete before showing it, then shows one textbox, one arrow
    /// and a hitbox named "boost" over the boost button, with no completion callback.
    /// </summary>
    private void Tutorial_Boosting()
    {
        Account.ContextualTutorialCompleted(ContextualTutorials.Barracks_Boosting);

        var textbox = new ModalTutorialOverlay.TutorialTextbox();
        textbox.Anchor = Anchor.Bottom;
        textbox.Position = new Vector2(195, 30);
        textbox.Title = Localization.GetString(217);
        textbox.Info = Localization.GetString(195);

        var arrow = new ModalTutorialOverlay.TutorialArrow();
        arrow.Anchor = Anchor.Right;
        arrow.Position = new Vector2(-334, -255);

        var hitbox = new ModalTutorialOverlay.TutorialHitbox();
        hitbox.Anchor = Anchor.Right;
        hitbox.Position = new Vector2(-283, -266);
        hitbox.Size = new Vector2(180, 90);
        hitbox.Name = "boost";

        var input = new ModalTutorialOverlay.TutorialOverlayInput();
        input.Textboxes = new ModalTutorialOverlay.TutorialTextbox[] {textbox};
        input.Arrows = new ModalTutorialOverlay.TutorialArrow[] {arrow};
        input.Hitboxes = new ModalTutorialOverlay.TutorialHitbox[] {hitbox};
        input.OnCompletedCallback = null;

        ModalTutorialOverlay.Show(input);
    }

    private void Tutorial_Boosting_2(ModalTutorialOverlay.TutorialOverlayOutput output)
    {
        Account.ContextualTutorialCompleted(ContextualTutorials.Barracks_Boosting);
    }

    /// <summary>
    /// Shows the equipping overlay over the equipment slots, using the same hitbox name, and marks
    /// the tutorial complete right after showing it. Its completion callback opens the equip modal
    /// for slot 0.
    /// </summary>
    private void Tutorial_Equipping()
    {
        var textbox = new ModalTutorialOverlay.TutorialTextbox();
        textbox.Anchor = Anchor.Bottom;
        textbox.Position = new Vector2(195, 30);
        textbox.Title = Localization.GetString(196);
        textbox.Info = Localization.GetString(197);

        var arrow = new ModalTutorialOverlay.TutorialArrow();
        arrow.Anchor = Anchor.Right;
        arrow.Position = new Vector2(-348, -153);

        var hitbox = new ModalTutorialOverlay.TutorialHitbox();
        hitbox.Anchor = Anchor.Right;
        hitbox.Position = new Vector2(-297, -157);
        hitbox.Size = new Vector2(100, 100);
        hitbox.Name = "boost";

        var input = new ModalTutorialOverlay.TutorialOverlayInput();
        input.Textboxes = new ModalTutorialOverlay.TutorialTextbox[] {textbox};
        input.Arrows = new ModalTutorialOverlay.TutorialArrow[] {arrow};
        input.Hitboxes = new ModalTutorialOverlay.TutorialHitbox[] {hitbox};
        input.OnCompletedCallback = Tutorial_Equipping_2;

        ModalTutorialOverlay.Show(input);

        Account.ContextualTutorialCompleted(ContextualTutorials.Barracks_Equipping);
    }

    /// <summary>
    /// Opens the equip modal for slot 0 once the overlay completes, remembering the slot 0 node as
    /// the tapped equipment node and giving the character an empty item list if it has none.
    /// </summary>
    private void Tutorial_Equipping_2(ModalTutorialOverlay.TutorialOverlayOutput output)
    {
        if(selectedCharacterNode == null)
            return;

        var character = Account.GetCharacterByGuid(selectedCharacterNode.GetGuid());

        if(character == null)
            return;

        if(character.EQuippedItems == null)
            character.EQuippedItems = new List<ItemData>();

        selectedEquipmentNode = GetEquipmentSlotNode(0);

        ModalEquipCharacter.Show(character, 0);
    }

    private void FirstTimeCrate()
    {
        Debug.Log("Barracks - First Fighter Crate - Showing dialogue");
        StartCoroutine(FirstTimeCrate_Routine());
    }

    /// <summary>
    /// Guided first crate. It waits for input to be unblocked, taps the first owned crate type with
    /// standard before premium before elite, and then waits again. The second wait lasts until
    /// LoadCrateModel finishes, because that coroutine clears isReady before its first yield. Then
    /// the open button gets a pulse of (1.1, 3) and the dialogue shows, and the dialogue's
    /// completion marks the tutorial done.
    /// </summary>
    private IEnumerator FirstTimeCrate_Routine()
    {
        while(!isReady)
        {
            yield return null;
        }

        if(Account.account.StandardCharacterCrates > 0)
        {
            OnFighterCrateTapped();
        }
        else if(Account.account.PremiumCharacterCrates > 0)
        {
            OnPremiumFighterCrateTapped();
        }
        else if(Account.account.EliteCharacterCrates > 0)
        {
            OnEliteFighterCrateTapped();
        }

        while(!isReady)
        {
            yield return null;
        }

        // The pulse is added only once; later runs leave an existing Scaler as it is.
        if(OpenCrateButton.GetComponent<Scaler>() == null)
        {
            OpenCrateButton.gameObject.AddComponent<Scaler>().Set(1.1f, 3f);
        }

        ModalCharacterDialogue.Show(new CharacterDialogue[] {new CharacterDialogue(DialogueCharacters.Priestess, new string[] {Localization.GetString(5455), Localization.GetString(5456)}, Alignment.LEFT)}, FirstTimeCrate_Complete, false);
    }

    /// <summary>
    /// Marking this tutorial complete stops RebuildBarracks and SelectDefaultCrate from forcing the
    /// guided crate flow again.
    /// </summary>
    private void FirstTimeCrate_Complete()
    {
        Account.ContextualTutorialCompleted(ContextualTutorials.FIRST_FIGHTER_CRATE);
    }

    #endregion
}
