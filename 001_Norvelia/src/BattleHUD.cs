/*
 * Runs the battle screen's heads-up display by turning BattleEvents into UI changes: team
 * portraits with health and charge bars, the AP counter, ability buttons, turn and round
 * indicators, shot clocks, emotes and floating or popup text. Awake subscribes the handlers, hides
 * every template and queues each player's team for a rebuild, which Update performs on the next
 * frame. OnDestroy removes the same subscriptions. Static helpers reach the live HUD through
 * ActiveInstance. Text requests either start at once or wait in a pending list until a matching
 * battle event releases them. BattleStartOutSequence stages the opening dialogues and intros
 * before it calls BattleManager.BeginRound.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using Client = TorlaNex.MightAndMayhem.Client;
using SystemModels = TorlaNex.MightAndMayhem.Client.Models.BattleSystem;
using TorlaNex.MightAndMayhem.Client.Models;
using TorlaNex.MightAndMayhem.Client.Data;

public class BattleHUD : UI_Menu
{
    /// <summary>
    /// Set in Awake. Show does nothing while it is non-null, and ShowTextTransition silently drops
    /// requests while it is null, so text sent before the HUD exists is lost rather than queued.
    /// </summary>
    public static BattleHUD ActiveInstance = null;

    /// <summary>
    /// One request for a floating, popup or static label. Trigger decides whether LoadFloatingText
    /// starts at once or the request waits in PendingFloatingTextObjects. Transition picks the
    /// controller that animates it. A positive Delay replaces the automatic stagger.
    /// </summary>
    public class TextTransitionData
    {
        public CharacterManager Target;
        public Color Color;
        public string Text;
		public string Icon;
		public string Source;
		public int SourceLanguageId;
        public float Delay;
        public float Duration;
        public Vector3 Offset;
        public QueuedTextTriggers Trigger;
        public QueuedTextTransitions Transition;

		/// <summary>
		/// The parameter order differs from the field order: icon comes before text, and transition
		/// comes before trigger. Callers must follow the parameter order, because the swapped pairs
		/// have the same types and would compile silently.
		/// </summary>
		public TextTransitionData(CharacterManager target, string icon, string text, string source, int sourceLanguageId, Color color, float delay, float duration, Vector3 offset, QueuedTextTransitions transition, QueuedTextTriggers trigger)
        {
            Target = target;
            Text = text;
            Color = color;
			Icon = icon;
			Source = source;
			SourceLanguageId = sourceLanguageId;
            Delay = delay;
            Duration = duration;
            Offset = offset;
            Trigger = trigger;
            Transition = transition;
        }
    }

	#region Declarations
	/// <summary>
	/// Activated only in BattleStartOutSequence, after the loading and wait screens have been
	/// hidden.
	/// </summary>
	public GameObject Content;

	/// <summary>
	/// The template objects stay inactive. Each copy is instantiated under the template's own
	/// parent with the template's local position, scale and rotation, so a template's place in the
	/// hierarchy decides where its copies appear.
	/// </summary>
	public GameObject PlayerCharacterTemplate;
	public GameObject OpponentCharacterTemplate;
	public GameObject HealthBarTemplate;
	public GameObject ChargeBarTemplate;
	public GameObject FloatingTextTemplate;

	/// <summary>
	/// Cloned once per banner by ShowAndFadeText_routine. The clone is expected to hold
	/// LocalizedText children named "title" and "subtitle".
	/// </summary>
	public GameObject BattleStateTextContainer;

	public GameObject ChatButton;
	public GameObject EmoteButton;
    public GameObject HelpButton;

	public GameObject PlayerButtonsContainer;
	public GameObject APContainer;
	public GameObject AbilityContainer;
    public GameObject ShotClockContainer;

    public GameObject ForfeitButton;

    public GameObject EndTurnButton;

	public GameObject SuddenDeath_Container;
    public GameObject SelectBattleBoostButton;

    public GameObject BattleBoostButtonTitle;
    public GameObject BattleBoostButtonAPCost;

    public GameObject PlayerAllianceFlag;
    public GameObject OpponentAllianceFlag;
    public RawImage PlayerAllianceFlag_Primary;
    public RawImage PlayerAllianceFlag_Secondary;
    public RawImage PlayerAllianceFlag_Tertiary;
    public RawImage OpponentAllianceFlag_Primary;
    public RawImage OpponentAllianceFlag_Secondary;
    public RawImage OpponentAllianceFlag_Tertiary;

    public Transform PlayerEmote;
	public Transform OpponentEmote;

	public GameObject PlayerTeamGrid;
	public GameObject OpponentTeamGrid;

    public LocalizedText DebugText;

	public LocalizedText PlayerName;
	public LocalizedText OpponentName;
	public LocalizedText PlayerHorde;
	public LocalizedText OpponentHorde;
    public LocalizedText RoundText;
    public LocalizedText ShotclockText;
    public LocalizedText APDiff;
    public LocalizedText APPoints;
	public LocalizedText SuddenDeath_Multiplier;

    public RawImage PlayerTitle;
    public RawImage OpponentTitle;
    public Image OpponentDisconnectedFlag;

	public Image TeamIndicatorOpponent;
    public Image TeamIndicatorPlayer;
    public Image APBackground;

	/// <summary>
	/// Init is called with the loaded boost, or with null for the empty "choose a boost" state, in
	/// UpdateBattleBoostButton.
	/// </summary>
	public BattleAbilityNode BattleBoostButton;
	public GameObject AbilityGrid;
    public GameObject AbilityTemplate;

    public GameObject DebugButtons;

    public LocalizedText TimeMultipler;
	public Image TimeScaleGlow;
    public Image DebugBotToggle_Play;
    public Image DebugBotToggle_Pause;

    public GameObject BotToggle;
    public Image BotToggle_Play;
    public Image BotToggle_Pause;
    /// <summary>
    /// Captured in Awake before any Scaler is added. SetAutoplayMode restores it so a pulse left
    /// mid-scale does not become the new resting size.
    /// </summary>
    private Vector3 BT_PauseScale;

    /// <summary>
    /// Static, so it is shared across HUD instances. This class sets it to true when an ability is
    /// confirmed and when the shot clock runs out on the local turn.
    /// </summary>
    public static bool IgnorePlayerInputs;

    /// <summary>
    /// Kept across turns so OnTurnStartOut can select the same caster again as long as the AI still
    /// allows that character.
    /// </summary>
    private CharacterManager LastSelectedCaster = null;
    /// <summary>
    /// Polled by BattleStartOutSequence while an intro modal or dialogue is open. NextSequence
    /// clears it when the modal reports completion.
    /// </summary>
    private bool isWaitingOnSequence = false;
    private bool isRebuildingAbilities = false;
    /// <summary>
    /// Allows one ShowAndFadeText_routine banner at a time. It is released after the hold, before
    /// the fade-out, so the next banner can start while the previous one fades.
    /// </summary>
    private bool readyToShowQueuedText = true;
    private bool skipFirstCasterSelection = false;

    /// <summary>
    /// Holds requests whose trigger is not Immediate. Each waits here until
    /// OnAbilityAnimationComplete, OnVisualImpact, OnTurnEndIn or OnRoundEndOut starts it, and
    /// LoadFloatingText removes it when it starts.
    /// </summary>
    private List<TextTransitionData> PendingFloatingTextObjects = new List<TextTransitionData>();
    /// <summary>
    /// Counts untargeted texts currently on screen. LoadFloatingText staggers the nth one by (n -
    /// 1) * 0.5 seconds and decrements the count when the text's duration ends.
    /// </summary>
    private int floatingObjects = 0;

    /// <summary>
    /// Cycles 1, 2, 10, 50, 0.1, 0.5 and back to 1 in OnTimescaleTapped. The exact float
    /// comparisons there work because the field is only ever assigned these same literals.
    /// </summary>
    private float DebugTimeMultiplier = 1.0f;

	#endregion

	#region Initialization
	/// <summary>
	/// Asks for the BattleHUD menu only when no instance has registered yet, so calls made after
	/// Awake has run do not request another.
	/// </summary>
	public static void Show()
	{
		if (ActiveInstance != null)
			return;

		Display("BattleHUD", false);
	}

	protected override void Awake()
    {
        base.Awake();

        // Registered before the subscriptions and team queueing below, so static text helpers
        // fired during the rest of Awake already find this instance.
        ActiveInstance = this;

        // Every subscription here is mirrored in OnDestroy. Adding a handler in one place without
        // the other leaves a destroyed HUD attached to the static events.
        BattleManager.OnRNG += BattleManager_OnRNG;

        BattleEvents.OnCharacterAddedToTeam += OnCharacterAddedToTeam;
        BattleEvents.OnCharacterLoaded += OnCharacterLoaded;
        BattleEvents.OnBattleStartOut += OnBattleStartOut;
        BattleEvents.OnBattleEndIn += OnBattleEndIn;
		BattleEvents.OnRoundStartIn += OnRoundStartIn;
		BattleEvents.OnRoundStartOut += OnRoundStartOut;
        BattleEvents.OnTurnStartOut += OnTurnStartOut;
        BattleEvents.OnAPModified += OnAPModified;
        BattleEvents.OnCharacterSelected += OnCharacterSelected;
        BattleEvents.OnCasterSelected += OnCasterSelected;
        BattleEvents.OnTargetSelected += OnTargetSelected;
        BattleEvents.OnAbilitySelected += OnAbilitySelected;
        BattleEvents.OnAbilityConfirmed += OnAbilityConfirmed;
        BattleEvents.OnAbilityActivated += OnAbilityActivated;
        BattleEvents.OnForfeit += OnForfeit;

        BattleEvents.OnPlayerDisconnected += OnPlayerDisconnected;
        BattleEvents.OnPlayerReconnected += OnPlayerReconnected;

        BattleEvents.OnDisplayEmote += OnDisplayEmote;

        BattleEvents.OnAbilityAnimationComplete += OnAbilityAnimationComplete;
		BattleEvents.OnVisualImpact += OnVisualImpact;
		BattleEvents.OnTurnEndIn += OnTurnEndIn;
		BattleEvents.OnRoundEndIn += OnRoundEndIn;
		BattleEvents.OnRoundEndOut += OnRoundEndOut;

		// Templates and all turn-dependent controls start hidden. The round, turn and battle-start
		// handlers switch them on once the battle state calls for them.
		DebugButtons.SetActive(false);
		PlayerCharacterTemplate.SetActive(false);
		OpponentCharacterTemplate.SetActive(false);
		HealthBarTemplate.SetActive(false);
		ChargeBarTemplate.SetActive(false);
		PlayerButtonsContainer.SetActive(false);
		AbilityContainer.SetActive(false);
        BattleBoostButton.gameObject.SetActive(false);
		ShotClockContainer.SetActive(false);
		BattleStateTextContainer.gameObject.SetActive(false);
		APContainer.gameObject.SetActive(false);
        BotToggle.SetActive(false);
		EmoteButton.SetActive(false);
		ChatButton.SetActive(false);
        HelpButton.SetActive(false);
		AbilityTemplate.SetActive(false);
		SuddenDeath_Container.SetActive(false);
        FloatingTextTemplate.SetActive(false);
		EndTurnButton.SetActive(false);
		ForfeitButton.SetActive(false);
		readyToShowQueuedText = true;

        APDiff.gameObject.SetActive(false);
        OpponentDisconnectedFlag.enabled = false;

        // Read before anything can attach a Scaler to the pause icon, so the stored value is the
        // designed size.
        BT_PauseScale = BotToggle_Pause.transform.localScale;

		// Queues each player's team instead of building it here. The grids are filled by Update on
		// the first frame, and TeamNeedsRebuilding ignores repeated ids.
		foreach (var id in BattleSystem.CurrentBattle.BattleData.Players.Keys)
			TeamNeedsRebuilding(id);

		// Raid and Horde battles with an alliance show the player's alliance flag and hide the
		// player's battle flag icon. The opponent still gets a battle flag icon in OpponentTitle.
		// Other battles show battle flag icons on both sides.
		if ((BattleSystem.CurrentBattle.BattleData.BattleType == SystemModels.BattleTypes.Raid
			|| BattleSystem.CurrentBattle.BattleData.BattleType == SystemModels.BattleTypes.Horde)
			&& Account.Alliance != null)
        {
            PlayerAllianceFlag.SetActive(true);
            OpponentAllianceFlag.SetActive(false);

            PlayerTitle.enabled = false;
            DisplayUtils.SetBattleFlagIcon(BattleSystem.CurrentBattle.BattleData.GetOpponentAccount().BattleFlagID, OpponentTitle);

            DisplayUtils.SetAllianceFlag(Account.Alliance.FlagData, PlayerAllianceFlag_Primary, PlayerAllianceFlag_Secondary, PlayerAllianceFlag_Tertiary);
        }
        else
        {
            PlayerAllianceFlag.SetActive(false);
            OpponentAllianceFlag.SetActive(false);

            PlayerTitle.enabled = true;
            OpponentTitle.enabled = true;

            DisplayUtils.SetBattleFlagIcon(BattleSystem.CurrentBattle.BattleData.GetPlayerAccount().BattleFlagID, PlayerTitle);
            DisplayUtils.SetBattleFlagIcon(BattleSystem.CurrentBattle.BattleData.GetOpponentAccount().BattleFlagID, OpponentTitle);
        }

		// Both turn indicators stay off until OnRoundStartIn knows whose turn it is.
		TeamIndicatorOpponent.enabled = false;
		TeamIndicatorPlayer.enabled = false;

		OpponentName.SetText(BattleSystem.CurrentBattle.BattleData.GetOpponentAccount().Name, BattleSystem.CurrentBattle.BattleData.GetOpponentAccount().NameLanguageId);
		PlayerName.SetText(BattleSystem.CurrentBattle.BattleData.GetPlayerAccount().Name, BattleSystem.CurrentBattle.BattleData.GetPlayerAccount().NameLanguageId);

		// battle music!
		GameObject music = null;

		// Horde and Raid each have their own package. Every other type formats a number from
		// MathUtils.GetRandomInt(1, 4) into the path, so a result of 2 loads combatmusic2.
		if (BattleSystem.CurrentBattle.BattleData.BattleType == SystemModels.BattleTypes.Horde)
		{
			music = (GameObject)Resources.Load("Audio/SoundPackages/hordemusic", typeof(GameObject));
		}
		else if (BattleSystem.CurrentBattle.BattleData.BattleType == SystemModels.BattleTypes.Raid)
		{
			music = (GameObject)Resources.Load("Audio/SoundPackages/bossmusic", typeof(GameObject));
		}
		else
		{
			int randomTrack = MathUtils.GetRandomInt(1, 4);
			music = (GameObject)Resources.Load(string.Format("Audio/SoundPackages/combatmusic{0}", randomTrack), typeof(GameObject));
		}

		// Resources.Load returns null for a missing package, in which case the battle simply has
		// no music. The instance is parented to the HUD, so Unity destroys it along with the HUD.
		if (music != null)
		{
			var obj = Instantiate(music);
			var t = obj.transform;
			t.SetParent(this.gameObject.transform);
			t.localPosition = Vector3.zero;
			t.localScale = Vector3.one;
			t.localRotation = Quaternion.identity;
		}

		// Placeholder text until the first pass of UpdateHordeCounters replaces it.
		PlayerHorde.SetText(" ");
		OpponentHorde.SetText(" ");

        TimeScaleGlow.enabled = false;
        TimeMultipler.SetText("1");

		// Runs once a second for the life of the HUD. It stops only when PlayerHorde compares
		// equal to null after destruction.
		StartCoroutine(UpdateHordeCounters());
		// Set last, after the subscriptions, team queueing and labels are in place.
		BattleManager.Instance.BattleHUDInitialized = true;
	}

	void BattleManager_OnRNG(float obj)
	{
	}

	protected override void OnDestroy()
    {
        base.OnDestroy();

        // The autoplay and speed controls change the global timescale, so it is put back to normal
        // speed before the HUD goes away.
        TimeManager.SetTimescale(1.0f);

        BattleManager.OnRNG -= BattleManager_OnRNG;

		BattleEvents.OnCharacterAddedToTeam -= OnCharacterAddedToTeam;
		BattleEvents.OnCharacterLoaded -= OnCharacterLoaded;
        BattleEvents.OnBattleStartOut -= OnBattleStartOut;
		BattleEvents.OnBattleEndIn -= OnBattleEndIn;
		BattleEvents.OnRoundStartIn -= OnRoundStartIn;
        BattleEvents.OnRoundStartOut -= OnRoundStartOut;
        BattleEvents.OnTurnStartOut -= OnTurnStartOut;
        BattleEvents.OnAPModified -= OnAPModified;
        BattleEvents.OnCharacterSelected -= OnCharacterSelected;
        BattleEvents.OnCasterSelected -= OnCasterSelected;
        BattleEvents.OnTargetSelected -= OnTargetSelected;
        BattleEvents.OnAbilitySelected -= OnAbilitySelected;
        BattleEvents.OnAbilityConfirmed -= OnAbilityConfirmed;
        BattleEvents.OnAbilityActivated -= OnAbilityActivated;
        BattleEvents.OnForfeit -= OnForfeit;
        BattleEvents.OnPlayerDisconnected -= OnPlayerDisconnected;
        BattleEvents.OnPlayerReconnected -= OnPlayerReconnected;

        BattleEvents.OnDisplayEmote -= OnDisplayEmote;

        BattleEvents.OnAbilityAnimationComplete -= OnAbilityAnimationComplete;
		BattleEvents.OnVisualImpact -= OnVisualImpact;
		BattleEvents.OnTurnEndIn -= OnTurnEndIn;
		BattleEvents.OnRoundEndIn -= OnRoundEndIn;
		BattleEvents.OnRoundEndOut -= OnRoundEndOut;

        // Outstanding asset and bundle loads are cancelled once the HUD is gone.
        AssetManager.CancelAllAssetLoads();
        AssetManager.CancelAllBundleLoads();
    }
	#endregion

	#region Updates
	/// <summary>
	/// Teams queued since the last frame are rebuilt once each. The queue is then emptied, so later
	/// frames do no work until another character is added.
	/// </summary>
	protected override void Update()
	{
		base.Update();

		if (teamsToRebuild.Count > 0)
		{
			foreach (var teamId in teamsToRebuild)
				RebuildTeam(teamId);

			teamsToRebuild.Clear();
		}

        // While the local account is in bot mode, NetworkManager.KeepAlive is called every frame.
        if (BattleSystem.CurrentBattle.BattleData.GetPlayerAccount().IsBot)
            NetworkManager.KeepAlive();
	}
	#endregion

	#region Inputs
	/// <summary>
	/// Character click states are cleared before the modal opens. The match is forfeited only
	/// through ForfeitConfirmed, when the player confirms.
	/// </summary>
	public void OnForfeitTapped()
	{
        ClickableCharacter.ClickAllOff();
        ModalForfeitMatch.Show(ForfeitConfirmed);
	}

	public void OnEndTurnTapped()
	{
        ClickableCharacter.ClickAllOff();

        // Confirmation is asked only when no AP has been spent yet. With TotalAP 5 and AP 5 the
        // modal appears; after spending 2 (AP 3), the round ends at once.
        if (BattleManager.Instance.TotalAP == BattleManager.Instance.AP)
        { 
            ModalEndTurn.Show(BattleManager.RequestEndRound);
        }
        else
        { 
            BattleManager.RequestEndRound();
        }
	}

	public void OnEmoteTapped()
	{
		EmoteMenu.Show();
	}

    public void OnHelpTapped()
    {
        HelpOverlay_BattleHUD.Show();
    }

    /// <summary>
    /// The node comes from the UI callback. The tooltip is anchored at the node's world position,
    /// cast to Vector2.
    /// </summary>
    public void OnStatusEffectTapped(GameObject node)
    {
        BattleStatusEffectNode seController = node.GetComponent<BattleStatusEffectNode>();

        if (seController != null)
            Tooltip.ShowStatusEffectTooltip(seController, (Vector2)node.transform.position);
        else
            Debug.Log("Didn't properly get component of StatusEffectIcon");
    }

    public void OnChatTapped()
	{
		ChatMenu.Show();
	}

    /// <summary>
    /// Each step first resets the timescale to 1 and then multiplies, so factors never compound.
    /// Tapping at 10 gives SetTimescale(1) and then times 50, which is 50, not 500. The glow shows
    /// for every speed except 1.
    /// </summary>
    public void OnTimescaleTapped()
    {
        if (DebugTimeMultiplier == 1.0f)
        {
            DebugTimeMultiplier = 2.0f;
            TimeMultipler.SetText("2");

            TimeScaleGlow.enabled = true;

            TimeManager.SetTimescale(1);
            TimeManager.MultiplyTimescale(2);

        }
        else if (DebugTimeMultiplier == 2.0f)
        {
            DebugTimeMultiplier = 10.0f;
            TimeMultipler.SetText("10");

            TimeScaleGlow.enabled = true;

            TimeManager.SetTimescale(1);
            TimeManager.MultiplyTimescale(10);
        }
        else if (DebugTimeMultiplier == 10.0f)
        {
            DebugTimeMultiplier = 50.0f;
            TimeMultipler.SetText("50");

            TimeScaleGlow.enabled = true;

            TimeManager.SetTimescale(1);
            TimeManager.MultiplyTimescale(50);
        }
        else if (DebugTimeMultiplier == 50.0f)
        {
            DebugTimeMultiplier = 0.1f;
            TimeMultipler.SetText("0.1");

            TimeScaleGlow.enabled = true;

            TimeManager.SetTimescale(1);
            TimeManager.MultiplyTimescale(0.1f);
        }
        else if (DebugTimeMultiplier == 0.1f)
        {
            DebugTimeMultiplier = 0.5f;
            TimeMultipler.SetText("0.5");

            TimeScaleGlow.enabled = true;

            TimeManager.SetTimescale(1);
            TimeManager.MultiplyTimescale(0.5f);
        }
        else if (DebugTimeMultiplier == 0.5f)
        {
            DebugTimeMultiplier = 1.0f;
            TimeMultipler.SetText("1");

            TimeScaleGlow.enabled = false;

            TimeManager.SetTimescale(1);
        }
    }

    /// <summary>
    /// Flips the local account's current IsBot state.
    /// </summary>
    public void OnToggleAITapped()
    {
        bool isActive = !BattleSystem.CurrentBattle.BattleData.GetPlayerAccount().IsBot;

        SetAutoplayMode(isActive);
    }

    public void OnSetBattleBoostTapped()
    {
        var account = BattleSystem.CurrentBattle.BattleData.GetPlayerAccount();

		// Draft battles offer the drafted boosts. Other types offer the owned boosts the account
		// has not yet consumed. The third argument is true for every type except Draft. The fourth
		// is true only for types other than Draft, Ranked and Casual.
		ModalSelectBattleBoost.Show((BattleSystem.CurrentBattle.BattleData.BattleType == SystemModels.BattleTypes.Draft) ? Account.DraftedBattleBoosts : Account.BattleBoosts.Keys.Where(b => !account.BattleBoostsConsumed.Contains(b)).ToList(),
            new Action<int>(
                        (int id) =>
                        {
                            Debug.LogFormat("Selected boost [{0}]", id);

                            // A positive id selects that boost, and the boost is loaded only when
                            // it differs from the current one. An id of zero or below clears the
                            // selection without loading anything.
                            if (id > 0)
                            {
                                if (account.BattleBoostID != id)
                                {
                                    account.BattleBoostID = id;
                                    BattleManager.Instance.LoadBattleBoost(account);
                                }
                            }
                            else
                            {
                                account.BattleBoostID = 0;
                            }

                            // refresh ally viewpoint for new ability - hacky hacky hacky
                            AI.Player.GenerateOptions();
                            AI.Player.ProcessOptions();

                            // The button is refreshed last, after the AI has regenerated its
                            // options, so its usability check sees the new boost.
                            UpdateBattleBoostButton();
                        }
            ),
            (BattleSystem.CurrentBattle.BattleData.BattleType != SystemModels.BattleTypes.Draft),
            (BattleSystem.CurrentBattle.BattleData.BattleType != SystemModels.BattleTypes.Draft && BattleSystem.CurrentBattle.BattleData.BattleType != SystemModels.BattleTypes.Ranked && BattleSystem.CurrentBattle.BattleData.BattleType != SystemModels.BattleTypes.Casual)
            );
    }
    #endregion

    #region Event Listeners
	/// <summary>
	/// Null characters are ignored. Repeated additions to one team in the same frame collapse into
	/// a single rebuild.
	/// </summary>
	private void OnCharacterAddedToTeam(CharacterManager character)
    {
        if (character == null)
			return;

		TeamNeedsRebuilding(character.TeamId);
	}

	private void OnCharacterLoaded(CharacterManager character)
    {
        if (character == null)
			return;
	}

	private void OnTurnStartOut()
    {
		// Returns before touching any UI if the battle, its data, the manager or the active team
		// is not ready yet.
		if (BattleSystem.CurrentBattle == null || BattleSystem.CurrentBattle.BattleData == null || BattleManager.Instance == null || BattleManager.Instance.ActiveTeam == null)
            return;

        // Re-evaluates the autoplay toggle at every turn start, because the conditions it checks
        // can change between battles.
        UpdateBotToggleDisplay(true);

        // On a bot opponent's turn only the hidden 10-second phantom clock runs. The method
        // returns before any player controls, the boost button or caster selection are set up.
        // Every other case takes the else branch below.
        if (BattleSystem.CurrentBattle.BattleData.ActiveTeamId != Account.AccountID && BattleSystem.CurrentBattle.BattleData.GetOpponentAccount().IsBot)
        {
            StartCoroutine(RunPhantomShotClock(10));
            return;
        }
		else
        {
            // Training battles never show the End Turn or Forfeit buttons.
            if (BattleSystem.CurrentBattle.BattleData.BattleType != SystemModels.BattleTypes.Training)
            {
                EndTurnButton.SetActive(true);

                // In difficulty-1 Tutorial battles the listed mission ids hide Forfeit. Every
                // other mission or battle type shows it.
                if ((BattleSystem.CurrentBattle.BattleData.BattleType == SystemModels.BattleTypes.Tutorial) && (BattleSystem.CurrentBattle.BattleData.Difficulty == 1))
                {
                    if (BattleSystem.CurrentBattle.BattleData.MissionID == 1 || BattleSystem.CurrentBattle.BattleData.MissionID == 2 || BattleSystem.CurrentBattle.BattleData.MissionID == 3
						|| BattleSystem.CurrentBattle.BattleData.MissionID == 6 || BattleSystem.CurrentBattle.BattleData.MissionID == 8 || BattleSystem.CurrentBattle.BattleData.MissionID == 9)
                    {
                        ForfeitButton.SetActive(false);
                    }
                    else
                    {
                        ForfeitButton.SetActive(true);
                    }
                }
                else
                {
                    ForfeitButton.SetActive(true);
                }
            }

            UpdateBattleBoostButton();
			
			// The visible clock runs for 30 seconds, and only when the battle data enables a shot
			// clock.
			if (BattleSystem.CurrentBattle.BattleData.HasShotClock)
        		StartCoroutine(RunShotClock(30));
        }

        // Reselects a caster through the local account's AI. The previous caster is kept if it is
        // still usable; otherwise the AI's default character is used. Without an AI for the
        // account, no caster is selected.
        var ai = AI.GetAIForAccount(Account.AccountID);

		if (ai == null)
			return;

		if (LastSelectedCaster == null || !ai.CanUseCharacter(LastSelectedCaster))
			LastSelectedCaster = BattleManager.GetCharacterManager(ai.GetDefaultCharacter());

		BattleManager.SelectCaster(LastSelectedCaster);
    }

    private void OnCharacterSelected(CharacterManager selected)
    {
    }

    /// <summary>
    /// Provoke highlights are cleared on every character before anything else, so a new selection
    /// never inherits the old ones. Only a caster from the local team, during the local turn,
    /// rebuilds the ability bar. A null caster hides the bar.
    /// </summary>
    private void OnCasterSelected(CharacterManager character)
    {
        foreach (CharacterManager iCharMan in BattleManager.Instance.CharacterManagers)
        {
            CharacterShaderSwap.Remove(iCharMan, ShaderSwapTypes.Provoke);
        }

        if (BattleManager.Instance.ActiveTeamId != Account.AccountID)
            return;

        if (character == null)
        {
            HideAbilityUI();
            return;
        }

        if (character.TeamId != Account.AccountID)
            return;

        LastSelectedCaster = character;

        CheckForProvokeTargets(character);

        // A rebuild is already in progress, so this selection is dropped. The flag is cleared when
        // ActivateAbilityUI exits early, or two frames after the last button is added.
        if (!isRebuildingAbilities)
        {
            isRebuildingAbilities = true;
            StartCoroutine(ActivateAbilityUI(character));
        }
    }

    private void OnTargetSelected(CharacterManager character)
    {

    }

    /// <summary>
    /// Any running AP pulse is cancelled first, even for a null ability. The provoke highlight is
    /// refreshed before the battle-started and turn checks. The pulse restarts only if the AI says
    /// the ability is usable, scaling between 1 and 1.2 every 0.3 seconds with no loop limit until
    /// the next selection cancels it.
    /// </summary>
    private void OnAbilitySelected(BattleAbility ability)
    {
        LeanTween.cancel(APPoints.gameObject);
        if (ability == null)
            return;

        CheckForProvokeTargets(ability.SourceCharacter);


        if (!BattleSystem.CurrentBattle.BattleStarted)
            return;

        // just in case!
        if (BattleSystem.CurrentBattle.BattleData.ActiveTeamId != Account.AccountID)
            return;

        var ai = AI.GetAIForAccount(ability.TeamId);

		if (!ai.CanUseAbility(ability))
			return;

		APPoints.transform.localScale = new Vector3(1f, 1f, 1f);
		LeanTween.scale(APPoints.gameObject, new Vector3(1.2f, 1.2f, 1f), 0.3f).setLoopPingPong().setLoopCount(-1);
	}

    /// <summary>
    /// Confirming hides the turn controls and blocks input. When the ability costs AP, a localized
    /// cost string is flashed through ShowAPDiff.
    /// </summary>
    private void OnAbilityConfirmed(BattleAbility ability)
    {
        if (ability == null)
            return;

        HidePlayerUIButtons();
        IgnorePlayerInputs = true;

        if (ability.APCost > 0f)
        {
            ShowAPDiff(Localization.GetString(255, ability.APCost));
        }

    }

    private void OnBattleStartOut()
    {
        StartCoroutine(BattleStartOutSequence());
    }

	private void OnBattleEndIn()
	{
        HidePlayerUIButtons();
	}

    /// <summary>
    /// Only other players mark the disconnect. The flag replaces the opponent's title icon and
    /// gives it a small punch so the change is noticed.
    /// </summary>
    private void OnPlayerDisconnected(int accountId)
    {
        if (accountId == Account.AccountID)
            return;

        OpponentDisconnectedFlag.enabled = true;
        OpponentTitle.enabled = false;

        LeanTween.punchScale(OpponentDisconnectedFlag.gameObject, 0.05f, 1);
    }

    /// <summary>
    /// Reverses OnPlayerDisconnected: the title icon returns, and the punch is applied to the title
    /// instead.
    /// </summary>
    private void OnPlayerReconnected(int accountId)
    {
        if (accountId == Account.AccountID)
            return;

        OpponentDisconnectedFlag.enabled = false;
        OpponentTitle.enabled = true;

        LeanTween.punchScale(OpponentTitle.gameObject, 0.05f, 1);
    }

    private void OnAPModified(int newAP)
	{
		APPoints.SetText(newAP.ToString());
	}

	/// <summary>
	/// Only battle boosts produce a popup. Other abilities pass through untouched, and
	/// ignoreEffects is never written.
	/// </summary>
	private void OnAbilityActivated(BattleAbility ability, CharacterManager target, ref bool ignoreEffects)
	{
		if (!ability.IsBattleBoost)
			return;

		ShowPopupText(Localization.GetString(4816));
	}

	/// <summary>
	/// The popup overloads share these defaults: no target or icon, white text, zero offset, no
	/// delay, Immediate trigger. Only this one fixes the duration at 1.2 seconds.
	/// </summary>
	public static void ShowPopupText(string text)
	{
		ShowTextTransition(new TextTransitionData(null, string.Empty, text, string.Empty, 0, Color.white, 0f, 1.2f, Vector3.zero, QueuedTextTransitions.Popup, QueuedTextTriggers.Immediate));
	}

	public static void ShowPopupText(string text, Vector3 offset)
	{
		ShowTextTransition(new TextTransitionData(null, string.Empty, text, string.Empty, 0, Color.white, 0f, 1.2f, offset, QueuedTextTransitions.Popup, QueuedTextTriggers.Immediate));
	}

	public static void ShowPopupText(string text, Vector3 offset, float duration)
	{
		ShowTextTransition(new TextTransitionData(null, string.Empty, text, string.Empty, 0, Color.white, 0f, duration, offset, QueuedTextTransitions.Popup, QueuedTextTriggers.Immediate));
	}

	/// <summary>
	/// The floating helpers place the text 60 units above the container's default position for 1
	/// second. The trigger defaults to Immediate but can defer the text until a battle event.
	/// </summary>
	public static void ShowFloatingIcon(CharacterManager c, string icon, QueuedTextTriggers trigger = QueuedTextTriggers.Immediate)
	{
		ShowTextTransition(new TextTransitionData(c, icon, string.Empty, string.Empty, 0, Color.white, 0f, 1f, new Vector3(0f, 60f, 0f), QueuedTextTransitions.Floating, trigger));
	}

	public static void ShowFloatingText(CharacterManager c, string text, QueuedTextTriggers trigger = QueuedTextTriggers.Immediate)
	{
		ShowTextTransition(new TextTransitionData(c, string.Empty, text, string.Empty, 0, Color.white, 0f, 1f, new Vector3(0f, 60f, 0f), QueuedTextTransitions.Floating, trigger));
	}

	public static void ShowFloatingTextAndSource(CharacterManager c, string text, string source, int sourceLanguageId, Color color, string icon = "", QueuedTextTriggers trigger = QueuedTextTriggers.Immediate)
	{
		ShowTextTransition(new TextTransitionData(c, icon, text, source, sourceLanguageId, color, 0f, 1f, new Vector3(0f, 60f, 0f), QueuedTextTransitions.Floating, trigger));
	}

    /// <summary>
    /// With no live HUD the request is dropped. Immediate requests start their coroutine on the HUD
    /// now. Every other trigger waits in the pending list until its event handler starts it.
    /// </summary>
    public static void ShowTextTransition(TextTransitionData data)
    {
        if (ActiveInstance == null)
            return;

        if (data.Trigger == QueuedTextTriggers.Immediate)
            ActiveInstance.StartCoroutine(ActiveInstance.LoadFloatingText(data));
        else
            ActiveInstance.PendingFloatingTextObjects.Add(data);
    }

    private void OnRoundStartIn(int AccountRefID)
	{
        // This is verified. Just getting set too late
        if (!BattleSystem.CurrentBattle.BattleStarted)
            return;

		// The AP container appears only once the battle has started, on the first valid round
		// start.
		APContainer.gameObject.SetActive(true);

        // show whose turn it is
        if (AccountRefID == Account.AccountID)
        {
            TeamIndicatorPlayer.enabled = true;
            TeamIndicatorOpponent.enabled = false;

            PlayerButtonsContainer.SetActive(true);
			APBackground.sprite = SpriteMap.GetSprite("AP_Button");
        }
        else
        {
            TeamIndicatorPlayer.enabled = false;
            TeamIndicatorOpponent.enabled = true;

            PlayerButtonsContainer.SetActive(false);
			APBackground.sprite = SpriteMap.GetSprite("AP_Button_Opponent");
        }

        LeanTween.punchScale(APBackground.gameObject, 0.05f, 1);

        // The round number is shown for every type except Training, Horde and Raid.
        if (BattleSystem.CurrentBattle.BattleData.BattleType != SystemModels.BattleTypes.Training && BattleSystem.CurrentBattle.BattleData.BattleType != SystemModels.BattleTypes.Horde && BattleSystem.CurrentBattle.BattleData.BattleType != SystemModels.BattleTypes.Raid)
		{
			RoundText.gameObject.SetActive(true);
			RoundText.SetText(256, 0, BattleSystem.CurrentBattle.BattleData.CurrentRoundNumber);
		}
		else
		{
			RoundText.gameObject.SetActive(false);
		}

		// A multiplier above 1 shows the sudden-death banner. For 1.25, Mathf.Round(125) fills the
		// {0} slot, giving a display of ^125%. A multiplier of 1 or below hides the banner.
		float multiplier = BattleManager.GetSuddenDeathMultiplier(BattleSystem.CurrentBattle.BattleData.CurrentRoundNumber, BattleSystem.CurrentBattle.BattleData.BattleType);

		// sudden death
		if (multiplier > 1.0f)
		{
			SuddenDeath_Container.SetActive(true);
			SuddenDeath_Multiplier.SetText("^{0}%", Mathf.Round(multiplier * 100));
		}
		else
		{
			SuddenDeath_Container.SetActive(false);
		}
	}

	/// <summary>
	/// Reacts only to the local player's round, flagging the first caster selection and playing the
	/// turn sound.
	/// </summary>
	private void OnRoundStartOut(int AccountRefID)
	{
		if (Account.AccountID != AccountRefID)
			return;

        skipFirstCasterSelection = true;

        SoundManager.ExecuteSoundEvent("PlayerTurn");
	}

    private void OnForfeit()
    {
        ModalEndTurn.Hide();
        EndTurnButton.SetActive(false);
        ForfeitButton.SetActive(false);
    }

    /// <summary>
    /// Emotes that arrive after the battle ends are ignored. A local emote also locks the emote
    /// button for five seconds through StartEmoteDelay.
    /// </summary>
    private void OnDisplayEmote(int sourceId, int packageId, int emoteId)
    {
		if (BattleSystem.CurrentBattle == null || BattleSystem.CurrentBattle.BattleEnded)
			return;

        if (sourceId == Account.AccountID)
        {
            DisplayUtils.LoadEmote(PlayerEmote, packageId, emoteId);
            StartCoroutine(StartEmoteDelay());
        }
        else
        {
            DisplayUtils.LoadEmote(OpponentEmote, packageId, emoteId);
        }
    }

    /// <summary>
    /// Iterates over a ToList copy because StartCoroutine runs LoadFloatingText up to its first
    /// yield right away, and that first step removes the item from PendingFloatingTextObjects.
    /// </summary>
    private void OnAbilityAnimationComplete(BattleAbility ability)
    {
        foreach (var text in PendingFloatingTextObjects.ToList())
        {
            if (text.Trigger != QueuedTextTriggers.OnAbilityComplete)
                continue;

            StartCoroutine(LoadFloatingText(text));
        }
    }

	/// <summary>
	/// Same release pattern as OnAbilityAnimationComplete, for texts timed to the visual impact of
	/// an ability.
	/// </summary>
	private void OnVisualImpact(BattleAbility ability, CharacterManager target)
	{
		foreach (var text in PendingFloatingTextObjects.ToList())
		{
			if (text.Trigger != QueuedTextTriggers.OnVisualImpact)
				continue;

			StartCoroutine(LoadFloatingText(text));
		}
    }

    /// <summary>
    /// Releases texts queued with the OnRoundEnd trigger when a turn ends.
    /// </summary>
    private void OnTurnEndIn()
    {
        foreach (var text in PendingFloatingTextObjects.ToList())
        {
            if (text.Trigger != QueuedTextTriggers.OnRoundEnd)
                continue;

            StartCoroutine(LoadFloatingText(text));
        }
    }

    private void OnRoundEndIn(int round)
    {
        HidePlayerUIButtons();
    }

    /// <summary>
    /// Releases every text still pending, whatever its trigger, so nothing queued carries into the
    /// next round.
    /// </summary>
    private void OnRoundEndOut(int round)
    {
        foreach (var text in PendingFloatingTextObjects.ToList())
			StartCoroutine(LoadFloatingText(text));
	}

	/// <summary>
	/// Shows the account name as the header, using its own language id, with a localized subtitle.
	/// </summary>
	private void OnRemotePlayerEnteredBattle(SystemModels.RemoteAccountStatusModel data)
	{
		ShowAndFadeText(data.AccountData.Name, data.AccountData.NameLanguageId, Localization.GetString(256), 0);
	}
    
    private void OnRemotePlayerLeftBattle(SystemModels.RemoteAccountStatusModel data)
	{
		ShowAndFadeText(data.AccountData.Name, data.AccountData.NameLanguageId, Localization.GetString(258), 0);
	}
    #endregion

    #region UI
    /// <summary>
    /// In Ranked, Draft and Casual a consumed boost hides the button. Otherwise the button shows
    /// either the loaded boost or the empty selection state. The boost is looked up under the local
    /// account id, even though the id check uses the active team.
    /// </summary>
    public void UpdateBattleBoostButton()
    {
        //tutorial 2 scuffed
        if (Account.CurrentMission <= 1 && Account.account.CampaignDifficulty == 1 && !Account.ContextualTutorialHasCompleted(ContextualTutorials.Battle_FirstBattle_EnterAuto))
        {
            BotToggle.SetActive(false);
            return;
        }
        //end of scuffing

        if (BattleManager.Instance.ActiveTeam.BattleBoostConsumed && (BattleSystem.CurrentBattle.BattleData.BattleType == SystemModels.BattleTypes.Ranked || BattleSystem.CurrentBattle.BattleData.BattleType == SystemModels.BattleTypes.Draft || BattleSystem.CurrentBattle.BattleData.BattleType == SystemModels.BattleTypes.Casual))
        {
            BattleBoostButton.gameObject.SetActive(false);
        }
        else
        {
            BattleBoostButton.gameObject.SetActive(true);

            bool boostButtonIsAssigned = false;
            // A boost counts as assigned only when the team has a positive boost id and the
            // manager holds a non-null ability for this account. Each shortfall falls through to
            // the unassigned state below.
            if (BattleManager.Instance.ActiveTeam.BattleBoostID > 0 && BattleManager.Instance.BattleBoosts.ContainsKey(Account.AccountID))
            {
                var boost = BattleManager.Instance.BattleBoosts[Account.AccountID];

                if (boost != null)
                {
                    boostButtonIsAssigned = true;
                    BattleBoostButtonTitle.SetActive(false);
                    BattleBoostButtonAPCost.SetActive(true);
                    SelectBattleBoostButton.SetActive(true);

                    BattleBoostButton.Init(boost);

                    // A usable boost is selected right away, which also triggers the AP pulse in
                    // OnAbilitySelected.
                    if (AI.Player.CanUseAbility(boost))
                        BattleManager.SelectAbility(boost);
                }
            }

            if (boostButtonIsAssigned == false)
            {
                BattleBoostButtonTitle.SetActive(true);
                BattleBoostButtonAPCost.SetActive(false);
                SelectBattleBoostButton.SetActive(false);

                BattleBoostButton.Init(null);
            }
        }

    }
    #endregion

    #region HUD Rebuilds
    /// <summary>
    /// Behaves as a set, because TeamNeedsRebuilding checks Contains before adding. Update drains
    /// it every frame.
    /// </summary>
    private List<int> teamsToRebuild = new List<int>();

	private void TeamNeedsRebuilding(int teamId)
	{
		if (teamsToRebuild.Contains(teamId))
			return;

		teamsToRebuild.Add(teamId);
	}

	/// <summary>
	/// The grid is cleared before the index checks, so a failed lookup leaves an empty grid. The
	/// sort is descending by PositionalIndex and the opponent's list is then reversed. Positions 0,
	/// 1 and 2 therefore appear as 2, 1, 0 for the player and 0, 1, 2 for the opponent.
	/// </summary>
	public void RebuildTeam(int teamId)
	{
		DestroyImmediateChildren(teamId == Account.AccountID ? PlayerTeamGrid : OpponentTeamGrid, false);

		if (BattleManager.Instance == null || BattleManager.Instance.CharacterPositionsIndex == null)
			return;

		// Asks the manager to build the index for a team it does not know yet, then checks again
		// and logs an error if the key is still missing.
		if (!BattleManager.Instance.CharacterPositionsIndex.ContainsKey(teamId))
			BattleManager.Instance.InitializeTeamIndex(teamId);

		if (!BattleManager.Instance.CharacterPositionsIndex.ContainsKey(teamId))
		{
			Debug.LogError("Failed to rebuild positions index due to an invalid key.");
			return;
		}

        var team = BattleManager.Instance.CharacterPositionsIndex[teamId].Values.ToList();

        team.Sort((CharacterManager x, CharacterManager y) => { return y.PositionalIndex.CompareTo(x.PositionalIndex); });

		if (teamId != Account.AccountID)
			team.Reverse();

		// The node, health bar and charge bar are instantiated in that order for each character,
		// so their positions in the hierarchy follow the sorted team order.
		foreach (var c in team)
		{
			if (c == null)
				continue;

			AddBattleCharacter(c);
			LoadHealthBar(c);
			LoadChargeBar(c);
		}
	}

    /// <summary>
    /// The template is chosen by the character's cached account, not by the team id used in
    /// RebuildTeam. The clone takes the template's parent and local transform before the node is
    /// initialised.
    /// </summary>
    private Transform AddBattleCharacter(CharacterManager character)
    {
		var template = character.CachedAccount.ID == Account.AccountID ? PlayerCharacterTemplate : OpponentCharacterTemplate;
        var c = Instantiate(template);
		c.SetActive(true);
        var t = c.transform;
        t.SetParent(template.transform.parent);
        t.localPosition = template.transform.localPosition;
        t.localScale = template.transform.localScale;
        t.localRotation = template.transform.localRotation;
        c.GetComponent<BattleCharacterNode>().Init(character);
        return t;
    }

    /// <summary>
    /// Runs as a coroutine behind the isRebuildingAbilities guard. The grid is cleared with
    /// AbilityTemplate passed in the exclusion list. The container is shown and one frame passes
    /// before the buttons are added. Two more frames pass before the guard is released.
    /// </summary>
    private IEnumerator ActivateAbilityUI(CharacterManager character)
    {
        DestroyImmediateChildren(AbilityGrid, new List<GameObject>() { AbilityTemplate }, true);

        if (character == null || character.ActiveAbilities == null)
        {
            isRebuildingAbilities = false;
            yield break;
        }

		if (BattleSystem.CurrentBattle == null || BattleSystem.CurrentBattle.BattleEnded)
        {
            isRebuildingAbilities = false;
            yield break;
        }
		
		AbilityContainer.SetActive(true);

        yield return null;

        var counter = 0f;

        // The first pass takes Active-type abilities from AllAbilities in list order. Abilities
        // with a non-empty ItemGuid are skipped.
        foreach (var ability in character.AllAbilities)
        {
            if (ability.Type != AbilityTypes.Active)
                continue;

			if (ability.ItemGuid != Guid.Empty)
				continue;

			AddBattleAbility(ability, counter++);
        }

		// The second pass takes every non-Active, non-item ability from ActiveAbilities and sorts
		// it by BaseAPCost, most expensive first, so costs 1, 3, 2 become 3, 2, 1. The counter
		// continues from the first pass, so the slide-in stagger continues too.
		var abilities = new List<BattleAbility>();

		foreach (var ability in character.ActiveAbilities)
        {
            if (ability.Type == AbilityTypes.Active)
                continue;

            if (ability.ItemGuid != Guid.Empty)
                continue;

			abilities.Add(ability);
        } 

		abilities.Sort((BattleAbility x, BattleAbility y) => { return y.BaseAPCost.CompareTo(x.BaseAPCost); });

		foreach (var a in abilities)
			AddBattleAbility(a, counter++);

        yield return null;

        yield return null;

        isRebuildingAbilities = false;
    }

    /// <summary>
    /// The counter sets how long each button's slide-in lasts: 0.1 + 0.05 * counter seconds. The
    /// first button takes 0.1 s and the fifth (counter 4) takes 0.3 s, so later buttons settle
    /// later.
    /// </summary>
    private Transform AddBattleAbility(BattleAbility ability, float counter)
    {
        GameObject a = Instantiate(AbilityTemplate);
		a.SetActive(true);
		Transform t = a.transform;
        Transform template = AbilityTemplate.transform;
        t.SetParent(template.parent);
        t.localPosition = template.localPosition;
        t.localScale = template.localScale;
        t.localRotation = template.localRotation;
		a.GetComponent<BattleAbilityNode>().Init(ability);

		// Only the first child named "Container" is animated. It eases out from 200 units below
		// the template's position up to its own local position.
		foreach (var ct in a.GetComponentsInChildren<Transform>())
		{
			if (ct.name != "Container")
				continue;

			LeanTween.moveLocal(ct.gameObject, ct.localPosition, 0.1f + 0.05f * counter).setFrom(new Vector3(template.localPosition.x, template.localPosition.y - 200f, template.localPosition.z)).setEase(LeanTweenType.easeOutQuad);

			break;
		}

        return t;
    }

    private void HideAbilityUI()
    {
        AbilityContainer.SetActive(false);
    }
    #endregion

    #region Paper Thin UI
    /// <summary>
    /// The AP counter is hidden while the difference text grows from 0.01 to 2 times its size and
    /// fades from alpha 1 to 0 over 0.5 seconds. ShowAPDiffComplete swaps the counter back in.
    /// </summary>
    private void ShowAPDiff(string diff)
    {
        APDiff.SetText(diff.ToString());

        Color userColor = Color.white;
        userColor.a = 0f;

        APDiff.transform.localScale = new Vector3(0.01f, 0.01f, 1f);
        APPoints.gameObject.SetActive(false);
        APDiff.gameObject.SetActive(true);

        LeanTween.value(APDiff.gameObject, APDiffColorUpdate, 1f, 0f, 0.5f).setOnComplete(ShowAPDiffComplete);
        LeanTween.scale(APDiff.gameObject, new Vector3(2f, 2f, 1f), 0.5f);
    }

    /// <summary>
    /// Snaps the difference label back onto the AP counter's position before hiding it, ready for
    /// the next flash.
    /// </summary>
    private void ShowAPDiffComplete()
    {
        APDiff.transform.position = APPoints.transform.position;
        APDiff.gameObject.SetActive(false);
        APPoints.gameObject.SetActive(true);
    }

    /// <summary>
    /// Callback for the LeanTween value tween, which feeds it alpha values from 1 down to 0.
    /// </summary>
    private void APDiffColorUpdate(float alpha)
    {
        APDiff.alpha = alpha;
    }

    #endregion

    #region provoke
    /// <summary>
    /// Applies only when the selected character is provoked and belongs to the active team. For
    /// each provoke effect, every living enemy except the effect's source gets the Provoke shader.
    /// With enemies A (the source), B and C alive, B and C are highlighted and A is not.
    /// </summary>
    private void CheckForProvokeTargets(CharacterManager selected)
    {
        if (selected == null)
            return;

        if (selected.CachedCharacter.HasStatusEffect(EffectTypes.Provoke) && (selected.CachedAccount.ID == BattleManager.Instance.ActiveTeamId))
        {
            foreach (SystemModels.BattleStatusEffectModel provokestatus in selected.CachedCharacter.StatusEffects)
            {
                if (provokestatus.Type == EffectTypes.Provoke)
                {
                    foreach (CharacterManager potTargetCharMan in BattleManager.Instance.CharacterManagers)
                    {
                        if (potTargetCharMan.CachedCharacter.IsDead == true)
                            continue;

                            if (potTargetCharMan.TeamId == selected.TeamId)
                            continue;

                        if (potTargetCharMan.CachedCharacter == null)
                            continue;

                        if (provokestatus.Source == potTargetCharMan.CachedCharacter.BattleCharacterGuid)
                                continue;

                            CharacterShaderSwap.Set(potTargetCharMan, ShaderSwapTypes.Provoke);
                        
                    }

                }
            }
        }
    }
    #endregion

    #region Misc
    /// <summary>
    /// Controls are hidden before the forfeit request is sent, so the player cannot act while the
    /// request is in flight.
    /// </summary>
    private void ForfeitConfirmed()
    {
        HidePlayerUIButtons();
        GameOperations.RequestForfeitMatch();
    }

    /// <summary>
    /// The bar is assigned to the character before Init, so code running inside Init already finds
    /// it on the character. It is then placed under the template's parent with the template's local
    /// transform.
    /// </summary>
    private void LoadHealthBar(CharacterManager character)
	{
		var hold = Instantiate(HealthBarTemplate);

        var obj = HealthBarTemplate.transform;

        hold.SetActive(true);

		var bar = hold.GetComponent<FloatingHealthBar>();

		character.HealthBar = bar;
		bar.Init(character);

		var t = hold.transform;
		t.SetParent(obj.parent);
		t.localPosition = obj.localPosition;
		t.localScale = obj.localScale;
		t.localRotation = obj.localRotation;
	}

    /// <summary>
    /// Mirrors LoadHealthBar for the charge bar, using ChargeBarTemplate and setting
    /// character.ChargeBar.
    /// </summary>
    private void LoadChargeBar(CharacterManager character)
    {
        var hold = Instantiate(ChargeBarTemplate);

        var obj = ChargeBarTemplate.transform;

        hold.SetActive(true);

        var bar = hold.GetComponent<FloatingChargeBar>();

        character.ChargeBar = bar;
        bar.Init(character);

        var t = hold.transform;
        t.SetParent(obj.parent);
        t.localPosition = obj.localPosition;
        t.localScale = obj.localScale;
        t.localRotation = obj.localRotation;
    }

    /// <summary>
    /// Keeps both the player and debug toggles showing the opposite icon of the current mode,
    /// applies the mode, and stores it under the key lapm plus the battle type's integer value. A
    /// type whose value is 3 gives lapm3.
    /// </summary>
    private void SetAutoplayMode(bool isActive)
    {
        BotToggle_Play.enabled = !isActive;
        BotToggle_Pause.enabled = isActive;

        DebugBotToggle_Play.enabled = !isActive;
        DebugBotToggle_Pause.enabled = isActive;

        // refresh defaults after enabling a toggle. Scaler animation prevention from refreshing!
        if (BotToggle_Pause.isActiveAndEnabled)
        {
            BotToggle_Pause.transform.localScale = BT_PauseScale;
            if (BotToggle_Pause.GetComponent<Scaler>() == null)
                BotToggle_Pause.gameObject.AddComponent<Scaler>().Set(1.2f, 2f);
        }

		BattleManager.SetBotModeForAccount(Account.AccountID, isActive);
		Debug.LogFormat("Setting Bot Mode [{0}]", isActive);

        PlayerPrefs.SetInt("lapm" + ((int)BattleSystem.CurrentBattle.BattleData.BattleType).ToString(), isActive ? 1 : 0);

        // IsBot is read after SetBotModeForAccount, so the speed follows whatever state that call
        // leaves. Bot mode runs at twice normal speed; manual play returns to 1.
        if (BattleSystem.CurrentBattle.BattleData.GetPlayerAccount().IsBot)
        {
            DebugTimeMultiplier = 2.0f;
            TimeMultipler.SetText("2");

            TimeScaleGlow.enabled = true;

            TimeManager.SetTimescale(1);
            TimeManager.MultiplyTimescale(2);
        }
        else
        {
            DebugTimeMultiplier = 1.0f;
            TimeMultipler.SetText("1");

            TimeScaleGlow.enabled = false;

            TimeManager.SetTimescale(1);
        }
    }

    /// <summary>
    /// Called with true at each turn start. Tutorial, Horde, Raid, Quest and Arena battles show the
    /// toggle and seed its stored key with 0 when the key is missing. Every other type forces
    /// autoplay off and hides the toggle.
    /// </summary>
    private void UpdateBotToggleDisplay(bool enabled)
    {
        if (!enabled)
        {
            BotToggle.SetActive(false);
            return;
        }

        // early adopter tutorial skip
        if (Account.CurrentMission <= 2 && Account.account.CampaignDifficulty == 1 && !Account.ContextualTutorialHasCompleted(ContextualTutorials.Battle_EarlyAdopter_Advanced_Auto))
        {
            BotToggle.SetActive(false);
            return;
        }

        if (BattleSystem.CurrentBattle.BattleData.BattleType == SystemModels.BattleTypes.Tutorial || BattleSystem.CurrentBattle.BattleData.BattleType == SystemModels.BattleTypes.Horde
            || BattleSystem.CurrentBattle.BattleData.BattleType == SystemModels.BattleTypes.Raid || BattleSystem.CurrentBattle.BattleData.BattleType == SystemModels.BattleTypes.Quest
			|| BattleSystem.CurrentBattle.BattleData.BattleType == SystemModels.BattleTypes.Arena)
        {
            string AutoplayModeKey = "lapm" + ((int)BattleSystem.CurrentBattle.BattleData.BattleType).ToString();
            if (!PlayerPrefs.HasKey(AutoplayModeKey))
            {
                PlayerPrefs.SetInt(AutoplayModeKey, 0);
            }
            BotToggle.SetActive(true);
        }
        else
        {
            SetAutoplayMode(false);
            BotToggle.SetActive(false);
        }
    }

    /// <summary>
    /// Clears provoke highlights and hides the shot clock, the End Turn modal and button, Forfeit,
    /// the ability bar and the boost button in one call. It is used whenever control leaves the
    /// player.
    /// </summary>
    public void HidePlayerUIButtons()
    {
        ShotClockContainer.SetActive(false);

        foreach (CharacterManager iCharMan in BattleManager.Instance.CharacterManagers)
        {
            CharacterShaderSwap.Remove(iCharMan, ShaderSwapTypes.Provoke);
        }

        ModalEndTurn.Hide();
        EndTurnButton.SetActive(false);

        ForfeitButton.SetActive(false);
        AbilityContainer.SetActive(false);

        BattleBoostButton.gameObject.SetActive(false);
    }

    /// <summary>
    /// Refreshes both side labels once a second. For the player, Horde shows the opponent's
    /// defeated count; otherwise the player's horde counter, then the account level, then a blank,
    /// in that order of preference.
    /// </summary>
    private IEnumerator UpdateHordeCounters()
	{
		while (true)
		{
			if (PlayerHorde == null)
				break;
			
			var playeraccount = BattleSystem.CurrentBattle.BattleData.GetPlayerAccount();
			var opponentaccount = BattleSystem.CurrentBattle.BattleData.GetOpponentAccount();

			var player = playeraccount.Team;
			var opponent = opponentaccount.Team;

			if (BattleSystem.CurrentBattle.BattleData.BattleType == SystemModels.BattleTypes.Horde)
			{
				PlayerHorde.SetText(259, 0, opponent.Characters.Count(i=>i.DefeatedThisBattle));
			}
			else if (player.HordeCounter > 0)
			{
				PlayerHorde.SetText(260, 0, player.HordeCounter);
			}
            else if (playeraccount.AccountLevel > 0)
            {
                PlayerHorde.SetText(3896, 0, playeraccount.AccountLevel);
            }
			else
			{
				PlayerHorde.SetText(" ");
			}

			// In Horde with an active raid encounter, the opponent label shows what remains: a
			// horde size of 20 with a counter of 5 shows 15 of 20.
			if (BattleSystem.CurrentBattle.BattleData.BattleType == SystemModels.BattleTypes.Horde && Account.Alliance != null && Account.Alliance.ActiveRaid != null && Account.Alliance.ActiveRaid.ActiveEncounter != null)
			{
				var hordeSize = GameMetadata.AllianceRaidEncounters[Account.Alliance.ActiveRaid.ActiveEncounter.Id].HordeSize;

				OpponentHorde.SetText(261, 0, hordeSize - opponent.HordeCounter, hordeSize);
			}
			else if (BattleSystem.CurrentBattle.BattleData.BattleType == SystemModels.BattleTypes.Arena)
			{
				// The Arena stage is the ceiling of (1 + dead opponents) / 3, clamped to 1 to 5.
				// With 0 or 2 dead it shows 1. With 3 dead, 4 / 3 rounds up to 2. With 14 or more
				// dead it stays at 5.
				var turnProgress = 1f;

				foreach (var c in opponent.Characters)
				{
					if (c.IsDead)
						turnProgress += 1f;
				}

				var opponentTurn = (int)Math.Min(5, Math.Max(1, Math.Ceiling(turnProgress / 3f)));

				OpponentHorde.SetText("{0} {1} / {2}", Localization.GetString(5338), opponentTurn, 5);
			}
			else if (opponent.HordeCounter > 0 && BattleSystem.CurrentBattle.BattleData.BattleType != SystemModels.BattleTypes.Raid && BattleSystem.CurrentBattle.BattleData.BattleType != SystemModels.BattleTypes.Training)
			{
				OpponentHorde.SetText(262, 0, opponent.HordeCounter);
			}
			else if(opponentaccount.AccountLevel > 0 && Account.account.TutorialProgress > 4)
            {
                OpponentHorde.SetText(3896, 0, opponentaccount.AccountLevel);
            }
			else
			{
				OpponentHorde.SetText(" ");
			}

			yield return new WaitForSeconds(1);
		}
	}

    /// <summary>
    /// Counts down one tick per second and stops early if the container is hidden or the turn
    /// number changes. With duration 30 the label shows 30 down to 1, never 0, because the loop
    /// ends when elapsed reaches 30.
    /// </summary>
    private IEnumerator RunShotClock(int duration)
    {
        ShotclockText.transform.localScale = Vector3.one;
        ShotclockText.SetText(":" + duration);
        ShotclockText.color = new Color(1.0f, 0.93f, 0.88f);

        ShotClockContainer.SetActive(true);

        int turn = BattleSystem.CurrentBattle.BattleData.CurrentTurnNumber;
        int elapsed = 0;

        while (elapsed < duration)
        {
            if (ShotClockContainer == null || !ShotClockContainer.activeInHierarchy)
                break;
            if (turn != BattleSystem.CurrentBattle.BattleData.CurrentTurnNumber)
                break;

            int internalDuration = duration - elapsed;

            // Above 9 seconds the label is plain. From 9 to 4 it gains a leading zero and a 1.7x
            // pop. From 3 down it turns red with a 2.5x pop.
            if (internalDuration > 9)
            {
                ShotclockText.cachedTransform.localScale = Vector3.one;
                ShotclockText.color = new Color(1.0f, 0.93f, 0.88f);
                ShotclockText.SetText(":" + internalDuration.ToString());
            }
            else if (internalDuration <= 9 && internalDuration > 3)
            {
                ShotclockText.color = new Color(1.0f, 0.93f, 0.88f);
                LeanTween.scale(ShotclockText.gameObject, ShotclockText.cachedTransform.localScale, 0.75f).setFrom(ShotclockText.cachedTransform.localScale * 1.7f);
                ShotclockText.SetText(":0" + internalDuration.ToString());
            }
            else if (internalDuration <= 3 && internalDuration >= 0)
            {
                ShotclockText.color = Color.red;
                LeanTween.scale(ShotclockText.gameObject, ShotclockText.cachedTransform.localScale, 0.75f).setFrom(ShotclockText.cachedTransform.localScale * 2.5f);
                ShotclockText.SetText(":0" + internalDuration.ToString());
            }

            // The warning sound plays once, on the tick that shows 5 seconds left, which is
            // elapsed 25 for a 30-second clock.
            if (internalDuration == 5)
                SoundManager.ExecuteSoundEvent("TimeWarning");

            yield return new WaitForSeconds(1);

            elapsed++;

            // Expiry is handled only if the turn has not changed during the final wait. If the
            // local team is still active, input is blocked, the controls are hidden and the local
            // AI plays the turn.
            if (elapsed == duration && turn == BattleSystem.CurrentBattle.BattleData.CurrentTurnNumber)
			{
				SoundManager.ExecuteSoundEvent("TimeWarningStop");

				if (ShotClockContainer != null)
					ShotClockContainer.SetActive(false);

                if (BattleSystem.CurrentBattle.BattleData.ActiveTeamId == Account.AccountID)
                {
                    var ai = AI.GetAIForAccount(BattleSystem.CurrentBattle.BattleData.ActiveTeamId);

                    if (ai != null)
                    {
                        IgnorePlayerInputs = true;

                        HidePlayerUIButtons();

                        ai.PerformLogic();
                    }
                }
			}
        }
    }

    /// <summary>
    /// Shows no UI. It ends early if the turn number or RNGCounter changes. If neither has changed
    /// after the full duration and another team is still active, that team's AI is asked to act.
    /// </summary>
    private IEnumerator RunPhantomShotClock(int duration)
    {
        int preRNGCounter = BattleSystem.CurrentBattle.BattleData.RNGCounter;
        int turn = BattleSystem.CurrentBattle.BattleData.CurrentTurnNumber;
        int elapsed = 0;

        while (elapsed < duration)
        {
            if (turn != BattleSystem.CurrentBattle.BattleData.CurrentTurnNumber || preRNGCounter != BattleSystem.CurrentBattle.BattleData.RNGCounter)
                break;

            yield return new WaitForSeconds(1);

            elapsed++;

            if (elapsed == duration && turn == BattleSystem.CurrentBattle.BattleData.CurrentTurnNumber)
            {
                if (preRNGCounter == BattleSystem.CurrentBattle.BattleData.RNGCounter && BattleSystem.CurrentBattle.BattleData.ActiveTeamId != Account.AccountID)
                {
                    AI ai = AI.GetAIForAccount(BattleSystem.CurrentBattle.BattleData.ActiveTeamId);

                    if (ai != null)
                    {
                        ai.PerformLogic();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Hides the emote button for five seconds after a local emote, then brings it back with a
    /// punch so the player sees it is available again.
    /// </summary>
    private IEnumerator StartEmoteDelay()
    {
        EmoteButton.SetActive(false);
        yield return new WaitForSeconds(5f);
        EmoteButton.SetActive(true);
        LeanTween.punchScale(EmoteButton, 0.05f, 1);
    }
    #endregion

    #region Battle Start
    /// <summary>
    /// Waits two seconds, then hides characters so their intros can reveal them. Arena, Tutorial,
    /// Ranked, Draft and Casual hide every character, except that in Arena the player's own team
    /// stays visible, and on the listed Tutorial missions elite enemies stay visible.
    /// </summary>
    private IEnumerator BattleStartOutSequence()
    {
        yield return new WaitForSeconds(2f);

        // hide characters until their intros play
        if (BattleSystem.CurrentBattle.BattleData.BattleType == SystemModels.BattleTypes.Arena
           || BattleSystem.CurrentBattle.BattleData.BattleType == SystemModels.BattleTypes.Tutorial
           || BattleSystem.CurrentBattle.BattleData.BattleType == SystemModels.BattleTypes.Ranked
           || BattleSystem.CurrentBattle.BattleData.BattleType == SystemModels.BattleTypes.Draft
           || BattleSystem.CurrentBattle.BattleData.BattleType == SystemModels.BattleTypes.Casual)
        {
            foreach (CharacterManager cm in BattleManager.Instance.CharacterManagers)
            {
                if (cm == null)
                    continue;

                if (BattleSystem.CurrentBattle.BattleData.BattleType == SystemModels.BattleTypes.Tutorial && cm.TeamId != Account.AccountID && cm.CachedCharacter.IsElite())
                {
                    switch (BattleSystem.CurrentBattle.BattleData.MissionID)
                    {
                        case 9:
                        case 18:
                        case 55:
                        case 34:
                        case 43:
                        case 52:
                            continue;
                        default:
                            break;
                    }
                }

                if (BattleSystem.CurrentBattle.BattleData.BattleType == SystemModels.BattleTypes.Arena && cm.TeamId == Account.AccountID)
                    continue;

                GameObject wo = cm.GetWorldObject();

                if (wo == null)
                    continue;

                wo.SetActive(false);
                
                // shadow!
                if (cm.CharacterBlobShadow != null)
                    cm.CharacterBlobShadow.gameObject.SetActive(false);
            }
        }

		// The loading screen is hidden, autoplay is forced off and the HUD content is shown. The
		// sequence then waits until the loading screen has actually unregistered before any
		// dialogue starts.
		BattleLoadingScreen.Hide();
        ModalWaitScreen.Hide();
		SetAutoplayMode(false);

		Content.SetActive(true);

        while (BattleLoadingScreen.ActiveInstance != null)
            yield return null;

		// Round 0 means a fresh battle, which plays the introductions. Any later round skips them
		// and puts characters straight into their default states.
		if (BattleSystem.CurrentBattle.BattleData.CurrentRoundNumber == 0)
		{
            if (BattleSystem.CurrentBattle.BattleData.BattleType == SystemModels.BattleTypes.Arena || BattleSystem.CurrentBattle.BattleData.BattleType == SystemModels.BattleTypes.Tutorial)
            {
                // Modal New Enemy
                // World Event Dialogue
                // Dialogue
                foreach (CharacterManager cm in BattleManager.Instance.CharacterManagers)
                {
                    // One new-enemy modal per character on another account, shown one at a time.
                    // Each waits until NextSequence clears the flag.
                    if (cm.CachedAccount.ID != Account.AccountID)
                    {
                        isWaitingOnSequence = true;

                        ModalNewEnemy.Show(cm, NextSequence);
                        while (isWaitingOnSequence)
                        {
                            yield return null;
                        }
                    }
                }
                if (BattleSystem.CurrentBattle.BattleData.BattleType == SystemModels.BattleTypes.Arena)
                {
                    yield return new WaitForSeconds(1f);
                    // The dialogue call returns whether it showed anything. A false result leaves
                    // the flag cleared, so the loop below does not wait.
                    isWaitingOnSequence = Account.ShowWorldEventBattleStartedDialogue(NextSequence);
                    while (isWaitingOnSequence)
                    {
                        yield return null;
                    }
                }
                if (BattleSystem.CurrentBattle.BattleData.BattleType == SystemModels.BattleTypes.Tutorial)
                {
                    yield return new WaitForSeconds(1f);
                    isWaitingOnSequence = true;

                    // Each listed Tutorial mission has its own start dialogue. Any other mission
                    // clears the flag so the sequence continues without waiting.
                    if (BattleSystem.CurrentBattle.BattleData.MissionID == 9)
                        Account.ShowDialogue(Account.Dialogues.LordBot_2_BattleStart, NextSequence);
                    else if (BattleSystem.CurrentBattle.BattleData.MissionID == 18)
                        Account.ShowDialogue(Account.Dialogues.Big_Chief_2_BattleStart, NextSequence);
                    else if (BattleSystem.CurrentBattle.BattleData.MissionID == 55)
                        Account.ShowDialogue(Account.Dialogues.Urmuk_2_BattleStart, NextSequence);
                    else if (BattleSystem.CurrentBattle.BattleData.MissionID == 34)
                        Account.ShowDialogue(Account.Dialogues.Banditron_2_BattleStart, NextSequence);
                    else if (BattleSystem.CurrentBattle.BattleData.MissionID == 43)
                        Account.ShowDialogue(Account.Dialogues.Faceless_Knight_2_BattleStart, NextSequence);
                    else if (BattleSystem.CurrentBattle.BattleData.MissionID == 52)
                        Account.ShowDialogue(Account.Dialogues.KingDragon_2_BattleStart, NextSequence);
                    else
                        isWaitingOnSequence = false;

                    while (isWaitingOnSequence)
                    {
                        yield return null;
                    }
                }
            }

			if (BattleSystem.CurrentBattle.BattleData.BattleType == SystemModels.BattleTypes.Ranked)
			{
				// Only the opponent account returned for -1 with the matching UniqueBotId gets
				// this extra exchange. Holding at least betAmount gems leads to a betting modal
				// whose three outcome callbacks each show a follow-up dialogue. Fewer gems leads
				// to a single dialogue.
				var AIOpponent = BattleSystem.CurrentBattle.BattleData.GetAccountModel(-1);
				
				if (AIOpponent != null && AIOpponent.UniqueBotId == 2)
				{
                    // A local flag captured by every closing dialogue callback. Whichever path
                    // finishes clears it and lets the loop below continue.
                    bool waitingOnGambles = true;
					int betAmount = 100;

					if (Account.Gems >= betAmount)
					{
						ModalCharacterDialogue.Show(new CharacterDialogue[] { new CharacterDialogue(DialogueCharacters.Gambles, new string[] { string.Format("{0} {1}", Localization.GetString(5434), Localization.GetString(5435)), Localization.GetString(5432), Localization.GetString(5433) }, Alignment.LEFT) },
							() => {
								ModalBettingDialogue.Show(betAmount,
									() => {
										ModalCharacterDialogue.Show(new CharacterDialogue[] { new CharacterDialogue(DialogueCharacters.Gambles, new string[] { Localization.GetString(5437), Localization.GetString(5438) }, Alignment.LEFT) }, () => { waitingOnGambles = false; }, true);
									},
									() => {
										ModalCharacterDialogue.Show(new CharacterDialogue[] { new CharacterDialogue(DialogueCharacters.Gambles, new string[] { Localization.GetString(5439), Localization.GetString(5440) }, Alignment.LEFT) }, () => { waitingOnGambles = false; }, true);
									},
									() => {
										ModalCharacterDialogue.Show(new CharacterDialogue[] { new CharacterDialogue(DialogueCharacters.Gambles, new string[] { Localization.GetString(5441), Localization.GetString(5442), Localization.GetString(5443) }, Alignment.LEFT) }, () => { waitingOnGambles = false; }, true);
									});
							}, true);
					}
					else
					{
						ModalCharacterDialogue.Show(new CharacterDialogue[] { new CharacterDialogue(DialogueCharacters.Gambles, new string[] { Localization.GetString(5444), Localization.GetString(5445) }, Alignment.LEFT) }, () => { waitingOnGambles = false; }, true);
					}

                    Debug.LogFormat("Waiting for gambles dialogue");
					while (waitingOnGambles)
					{
						yield return null;
					}

                    Debug.LogFormat("Gambles dialogue completed");
				}
			}

			if (BattleSystem.CurrentBattle.BattleData.BattleType == SystemModels.BattleTypes.Raid || BattleSystem.CurrentBattle.BattleData.BattleType == SystemModels.BattleTypes.Horde)
			{
				// An encounter's first-start dialogue is tried first. If that returns false, a
				// random start dialogue is tried. If neither shows, the sequence continues at
				// once.
				if (Account.Alliance != null && Account.Alliance.ActiveRaid != null && Account.Alliance.ActiveRaid.ActiveEncounter != null)
				{
                    yield return new WaitForSeconds(1f);
                    isWaitingOnSequence = Account.ShowEncounterFirstStartDialogue(Account.Alliance.ActiveRaid.ActiveEncounter.Id, NextSequence);

					if (!isWaitingOnSequence)
						isWaitingOnSequence = Account.ShowEncounterStartRandomDialogue(Account.Alliance.ActiveRaid.ActiveEncounter.Id, NextSequence);

					while (isWaitingOnSequence)
					{
						yield return null;
					}
				}
			}

            Debug.LogFormat("Waiting for fade text");

            // The intros finish before the opening banner is shown, and both finish before
            // BeginRound below.
            yield return StartCoroutine(PlayTeamCharacterIntros());
            
            yield return StartCoroutine(ShowAndFadeText_routine(Localization.GetString(263), 0, string.Empty, 0));

		}
		else
		{
			SetCharacterDefaultStates();
		}

        // Emotes are offered only in Ranked, Casual and Draft. Chat depends on the account being
        // registered, and help on the type not being Training.
        if (BattleSystem.CurrentBattle.BattleData.BattleType == SystemModels.BattleTypes.Ranked || BattleSystem.CurrentBattle.BattleData.BattleType == SystemModels.BattleTypes.Casual || BattleSystem.CurrentBattle.BattleData.BattleType == SystemModels.BattleTypes.Draft)
            EmoteButton.SetActive(true);

        ChatButton.SetActive(AuthManager.IsRegistered);
		HelpButton.SetActive(BattleSystem.CurrentBattle.BattleData.BattleType != SystemModels.BattleTypes.Training);
		
		// Each button shifts 40 units sideways only when the other one is visible, so a lone
		// button stays centred.
		var t = EmoteButton.transform;
		t.localPosition = new Vector3(ChatButton.activeInHierarchy ? 40 : 0, t.localPosition.y, t.localPosition.z);
        var ct = ChatButton.transform;
        ct.localPosition = new Vector3(EmoteButton.activeInHierarchy ? -40 : 0, ct.localPosition.y, ct.localPosition.z);

        Debug.LogFormat("Beginning round");
		// Starts the round for the active team and round number stored in the battle data, after
		// every intro step has finished.
		BattleManager.BeginRound(BattleSystem.CurrentBattle.BattleData.ActiveTeamId, BattleSystem.CurrentBattle.BattleData.CurrentRoundNumber);
    }

	/// <summary>
	/// Only characters still inactive are revealed, so those left visible at battle start are
	/// skipped. Dead characters jump to Death. Living ones play Intro on round 1 or earlier if the
	/// state exists, and otherwise Idle. Intros run one after another, each followed by its delay.
	/// </summary>
	private IEnumerator PlayTeamCharacterIntros()
    {
        //delay needed because cats were cross fading with idle state. i really dont know why caching a ' yield return null' doesnt work here
        yield return null;

		foreach (CharacterManager cm in BattleManager.Instance.CharacterManagers)
        {
			if (cm == null)
				continue;

			GameObject wo = cm.GetWorldObject();

			if (wo == null)
				continue;

			if (wo.activeInHierarchy)
				continue;

			wo.SetActive(true);

			// activate shadow!
			if (cm.CharacterBlobShadow != null)
				cm.CharacterBlobShadow.gameObject.SetActive(true);

			Animator anim = wo.GetComponentInChildren<Animator>();

			if (anim == null)
				continue;

			if (cm.CachedCharacter.IsDead)
			{
				anim.Play("Death");
                yield return null; //again dunno why but lets pause for a frame to break the current animation
                anim.CrossFade("Death", 0.1f);
			}
			else if (BattleSystem.CurrentBattle.BattleData.CurrentRoundNumber <= 1 && anim.HasState(0, Animator.StringToHash("Intro")))
			{
				anim.Play("Intro");

				// The speed is saved because one mission case doubles it, and it is restored after
				// the wait so the character's later animations are unaffected.
				float oldSpeed = anim.speed;
				float delay = 0.25f;

				// Enemy delays depend on the mission and, for the grouped missions, on the
				// character id. Player characters and missions not listed keep the 0.25-second
				// default.
				if (cm.TeamId != Account.AccountID)
				{
					switch (BattleSystem.CurrentBattle.BattleData.MissionID)
					{
						case 55: // urmuk
							delay = 5;
							anim.speed = 2;
							break;
						case 52: // king dragon
							delay = 8;
							break;
						case 9:
                        case 18:
						case 34:
						case 43:
							if (cm.CachedCharacter.CharacterID == 23 || cm.CachedCharacter.CharacterID == 43 || cm.CachedCharacter.CharacterID == 24 || cm.CachedCharacter.CharacterID == 34)
								delay = 3;
							else
								delay = 0.1f;
							break;
						default:
							break;
					}
				}

				yield return new WaitForSeconds(delay);

				anim.speed = oldSpeed;
			}
			else
			{
				anim.Play("Idle");
			}
		}
    }

    /// <summary>
    /// The resumed-battle counterpart of the intros, with no waits. Hidden characters are revealed
    /// and dead ones go straight to Death.
    /// </summary>
    private void SetCharacterDefaultStates()
    {
		foreach (CharacterManager cm in BattleManager.Instance.CharacterManagers)
		{
			if (cm == null)
				continue;

			GameObject wo = cm.GetWorldObject();

			if (wo == null)
				continue;

			if (wo.activeInHierarchy)
				continue;

			wo.SetActive(true);

			// activate shadow!
			if (cm.CharacterBlobShadow != null)
				cm.CharacterBlobShadow.gameObject.SetActive(true);
			
			Animator anim = wo.GetComponentInChildren<Animator>();

			if (anim == null)
				continue;

			if (cm.CachedCharacter.IsDead)
			{
				anim.Play("Death");
				anim.SetTarget(AvatarTarget.Root, 1);
			}
			else
			{
				anim.Play("Idle");
			}
		}
    }

	/// <summary>
	/// Starts the banner coroutine on this HUD without waiting for it. Callers that must wait yield
	/// on ShowAndFadeText_routine instead.
	/// </summary>
	public void ShowAndFadeText(string header, int headerLanguageOverride, string subtitle, int subtitleLanguageOverride, float scaleOverride = 1f, Action completionHandler = null)
	{
		StartCoroutine(ShowAndFadeText_routine(header, headerLanguageOverride, subtitle, subtitleLanguageOverride, scaleOverride, completionHandler));
	}
	
	/// <summary>
	/// Waits for the previous banner to release the flag. The banner then grows from 0.1 to
	/// scaleOverride in 0.4 s, fades in after 0.1 s, holds about 1 s, fades out and is destroyed
	/// 0.4 s later. The completion handler runs only when the banner reaches Destroy.
	/// </summary>
	public IEnumerator ShowAndFadeText_routine(string header, int headerLanguageOverride, string subtitle, int subtitleLanguageOverride, float scaleOverride = 1f, Action completionHandler = null)
    {
		while (!readyToShowQueuedText)
			yield return null;

		readyToShowQueuedText = false;

        GameObject container = Instantiate(BattleStateTextContainer);
        container.SetActive(true);
        Transform ct = BattleStateTextContainer.transform;
		Transform t = container.transform;
		t.SetParent(ct.parent);
		t.localPosition = ct.localPosition;
        t.localScale = ct.localScale * scaleOverride;

        LocalizedText headerText = null;
        LocalizedText subText = null;

		// The labels are found by name, so the container must keep children called "title" and
		// "subtitle".
		foreach (LocalizedText l in container.GetComponentsInChildren<LocalizedText>())
        {
			if (l.name == "title")
				headerText = l;
			else if (l.name == "subtitle")
                subText = l;
        }

		headerText.SetText(header, headerLanguageOverride);
		subText.SetText(subtitle, subtitleLanguageOverride);
		headerText.alpha = 0f;
		subText.alpha = 0f;

		t.localScale = new Vector3(0.1f, 0.1f, 1f);

		LeanTween.scale(container, Vector3.one * scaleOverride, 0.4f);

		yield return new WaitForSeconds(0.1f);

		if (container == null)
			yield break;

		LeanTween.alpha(headerText.gameObject, 1f, 0.6f);
		LeanTween.alpha(subText.gameObject, 1f, 0.8f);

		yield return new WaitForSeconds(1f);

		// Released before the fade-out, so a queued banner can start its own scale-in while this
		// one fades.
		readyToShowQueuedText = true;

		if (container == null)
			yield break;
		
        LeanTween.alpha(headerText.gameObject, 0f, 0.4f);
        LeanTween.alpha(subText.gameObject, 0f, 0.3f);

		yield return new WaitForSeconds(0.4f);

		if (container == null)
			yield break;

        Destroy(container);

		if (completionHandler != null)
			completionHandler();
    }

	/// <summary>
	/// Removes the request from the pending list, then staggers it. A positive Delay waits that
	/// long. A targeted text waits (n - 1) * 0.2 s for the nth text on that character, so the third
	/// waits 0.4 s. Untargeted texts wait in 0.5-second steps.
	/// </summary>
	public IEnumerator LoadFloatingText(TextTransitionData data)
    {
        if (PendingFloatingTextObjects.Contains(data))
        {
            PendingFloatingTextObjects.Remove(data);
        }

        if (data.Delay > 0f)
        {
            yield return new WaitForSeconds(data.Delay);
        }
        else if (data.Target != null)
        {
            data.Target.floatingObjects++;
            yield return new WaitForSeconds((data.Target.floatingObjects - 1f) * 0.2f);
        }
        else
        {
            floatingObjects++;
            yield return new WaitForSeconds((floatingObjects - 1) * 0.5f);
        }

        GameObject obj = Instantiate(FloatingTextTemplate);
        Transform t1 = obj.transform;
        Transform t2 = FloatingTextTemplate.transform;
        t1.SetParent(t2.parent);
        t1.position = t2.position;
        t1.localScale = t2.localScale;
        t1.rotation = t2.rotation;

		// move container up a little (z fights with certain sprites)
		foreach (var t in obj.GetImmediateChildren(true))
		{
			if (t.name == "Container")
				t.localPosition += data.Offset;
		}

		// For a targeted text, a UnitHUD is given the character's world transform. If the
		// character has no world object, the coroutine ends before the label is filled or shown.
		if (data.Target != null)
		{
			var C = data.Target.GetWorldObject();

			if (C == null)
				yield break;

			var hover = C.transform;

			obj.AddComponent<UnitHUD>();

			var bill = obj.AddComponent<UnitHUD>();

			bill.SetTarget(hover);
		}

        // Every image in the prefab shows the icon at native size when one is given. Otherwise all
        // images are hidden.
        foreach (Image I in obj.GetComponentsInChildren<Image>(true))
        {
            if (data.Icon.Length > 0)
            {
                I.enabled = true;
                DisplayUtils.SetBattleTextSprite(data.Icon, I);
                I.SetNativeSize();
            }
            else
            {
                I.enabled = false;
            }
        }

        // Labels named "Text" and "Source" get the text and the source. An empty string becomes a
        // single space. Any other label name is only logged.
        foreach (LocalizedText T in obj.GetComponentsInChildren<LocalizedText>(true))
        {
			T.MakePixelPerfect();
			T.color = data.Color;

			switch (T.name)
			{
				case "Text":
				T.SetText(data.Text.Length > 0 ? data.Text : " ");
				break;
				case "Source":
				T.SetText(data.Source.Length > 0 ? data.Source : " ", data.SourceLanguageId);
				break;
				default:
				Debug.Log(string.Format("Unrecognized label name for floating text [{0}]", T.name));
				break;
			}
        }

        obj.SetActive(true);

        // The transition picks which controller type is initialised with the duration. The object
        // is destroyed after that duration whatever the controller does.
        switch (data.Transition)
        {
            case QueuedTextTransitions.Floating:
                foreach (FloatingTextController F in obj.GetComponentsInChildren<FloatingTextController>(true))
                    F.Init(data.Duration);
                break;
            case QueuedTextTransitions.Popup:
                foreach (PopupTextController F in obj.GetComponentsInChildren<PopupTextController>(true))
                    F.Init(data.Duration);
                break;
            case QueuedTextTransitions.Static:
                foreach (StaticTextController F in obj.GetComponentsInChildren<StaticTextController>(true))
                    F.Init(data.Duration);
                break;
        }

        yield return new WaitForSeconds(data.Duration);

        // The matching counter is decremented but never below zero, which frees a stagger slot for
        // the next text.
        if (data.Target != null)
        {
            if (data.Target.floatingObjects > 0)
            {
                data.Target.floatingObjects -= 1;
            }
        }
        else
        {
            if (floatingObjects > 0)
            {
                floatingObjects -= 1;
            }
        }

        if (obj != null)
            Destroy(obj);
    }

    /// <summary>
    /// Completion callback passed to the intro modals and dialogues. Clearing the flag lets the
    /// waiting loop in BattleStartOutSequence advance on its next frame.
    /// </summary>
    private void NextSequence()
    {
        Debug.LogFormat("Next Sequence");
        isWaitingOnSequence = false;
    }
    #endregion
}
