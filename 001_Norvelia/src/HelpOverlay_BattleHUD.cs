/*
 * Shows a help overlay on top of the battle HUD and turns on explanation panels only for the HUD
 * parts that are visible at the moment. Show replaces any open overlay and opens a new one by name
 * through UI_Menu.Display. Awake stores the instance, hides every panel, runs UpdateHUD once and
 * subscribes it to turn, battle-end, ability and caster events, which OnDestroy removes again.
 * UpdateHUD reads BattleHUD.ActiveInstance each time instead of keeping battle state, and Update
 * closes the overlay once that HUD is gone.
 */
using UnityEngine;
using System.Linq;

public class HelpOverlay_BattleHUD : UI_Menu
{
    public GameObject PlayerPanel;
    public GameObject OpponentPanel;

    public GameObject StatusEffectPanel_Player;
    public GameObject StatusEffectPanel_Opponent;
    public GameObject BattleBoostPanel;
    public GameObject AbilityPanel;
    public GameObject NoAbilityPanel;
    public GameObject AutoPanel;

    /// <summary>
    /// Set in Awake so that the static Show and Hide can reach the overlay that is open.
    /// </summary>
    private static HelpOverlay_BattleHUD ActiveInstance;

    /// <summary>
    /// Destroying the old overlay first means a repeated Show rebuilds the panels through a fresh
    /// Awake instead of reusing their current state.
    /// </summary>
    public static void Show()
    {
        if (ActiveInstance != null)
            Destroy(ActiveInstance.gameObject);

        UI_Menu.Display("HelpOverlay_BattleHUD", false);
    }
    public static void Hide()
    {
        if (ActiveInstance == null)
           return;

        ActiveInstance.Close();
    }
    protected override void Awake()
    {
        base.Awake();

        ActiveInstance = this;

        // Panels start hidden because UpdateHUD does not set all of them on every path, for
        // example the boost and ability panels on the opponent's turn.
        PlayerPanel.SetActive(false);
        OpponentPanel.SetActive(false);
        StatusEffectPanel_Player.SetActive(false);
        StatusEffectPanel_Opponent.SetActive(false);
        BattleBoostPanel.SetActive(false);
        AbilityPanel.SetActive(false);
        NoAbilityPanel.SetActive(false);
        AutoPanel.SetActive(false);

        UpdateHUD();

        // These subscriptions must match the removals in OnDestroy, or UpdateHUD would keep firing
        // after the overlay is destroyed.
        BattleEvents.OnTurnStartIn += UpdateHUD;
        BattleEvents.OnTurnEndOut += UpdateHUD;
        BattleEvents.OnBattleEndIn += UpdateHUD;

        BattleEvents.OnAbilitySelected += OnAbilitySelected;
        BattleEvents.OnAbilityActivated += OnAbilityActivated;
        BattleEvents.OnCasterSelected += OnCasterSelected;
        BattleEvents.OnCinematicAbilityActivate += OnCinematicAbilityActivate;
    }
    protected override void OnDestroy()
    {
        base.OnDestroy();

        BattleEvents.OnTurnStartIn -= UpdateHUD;
        BattleEvents.OnTurnEndOut -= UpdateHUD;
        BattleEvents.OnBattleEndIn -= UpdateHUD;

        BattleEvents.OnAbilitySelected -= OnAbilitySelected;
        BattleEvents.OnAbilityActivated -= OnAbilityActivated;
        BattleEvents.OnCasterSelected -= OnCasterSelected;
        BattleEvents.OnCinematicAbilityActivate -= OnCinematicAbilityActivate;
    }
    protected override void Update()
    {
        base.Update();

        // Checked every frame, so the overlay closes as soon as the battle HUD it explains no
        // longer exists.
        if (BattleHUD.ActiveInstance == null)
            this.Close();
    }
    /// <summary>
    /// The event arguments are ignored; each handler only recomputes the whole overlay from the
    /// HUD.
    /// </summary>
    private void OnAbilitySelected(BattleAbility ability)
    {
        UpdateHUD();
    }
    private void OnAbilityActivated(BattleAbility ability, CharacterManager target, ref bool value)
    {
        UpdateHUD();
    }
    private void OnCinematicAbilityActivate(BattleAbility ability)
    {
        UpdateHUD();
    }
    private void OnCasterSelected(CharacterManager caster)
    {
        UpdateHUD();
    }
    private void UpdateHUD()
    {
        if (BattleHUD.ActiveInstance != null)
        {
            // It is the player's turn when the active team id equals this account's id. The boost
            // panel then copies the boost button's visibility, and the ability panel shows if any
            // immediate child of the ability grid is active.
            if (BattleSystem.CurrentBattle.BattleData.ActiveTeamId == Account.AccountID)
            {
                PlayerPanel.SetActive(true);
                OpponentPanel.SetActive(false);

                BattleBoostPanel.SetActive(BattleHUD.ActiveInstance.BattleBoostButton.gameObject.activeInHierarchy);
                AbilityPanel.SetActive(BattleHUD.ActiveInstance.AbilityGrid.GetImmediateChildren(false).Where(c => c != null && c.gameObject.activeInHierarchy).Count() > 0);
                NoAbilityPanel.SetActive(false);
            }
            else
            {
                PlayerPanel.SetActive(false);
                OpponentPanel.SetActive(true);
            }

            //Status Effect Display
            BattleStatusEffectNode statusEffect = null;

            //For Player's Active Team
            foreach (BattleCharacterNode character in BattleHUD.ActiveInstance.PlayerTeamGrid.GetComponentsInChildren<BattleCharacterNode>())
            {
                // Only the first node of each character is taken, and the search stops at the
                // first player character that has any status effect.
                foreach (BattleStatusEffectNode node in character.StatusEffectGrid.GetComponentsInChildren<BattleStatusEffectNode>())
                {
                    statusEffect = node;
                    break;
                }

                // statusEffect stays set after the inner break, so this break ends the outer loop
                // as well.
                if (statusEffect != null)
                    break;
            }

            if (statusEffect != null)
            {
                StatusEffectPanel_Player.SetActive(true);
                StatusEffectPanel_Opponent.SetActive(false);

                // The help panel is moved to the world position of the node it explains.
                StatusEffectPanel_Player.transform.position = statusEffect.transform.position;
            }
            else
            {
                // The opponent team is searched only when no player character has a status effect,
                // so at most one of the two status panels is shown.
                StatusEffectPanel_Player.SetActive(false);

                //For Opponent's Active Team
                foreach (BattleCharacterNode character in BattleHUD.ActiveInstance.OpponentTeamGrid.GetComponentsInChildren<BattleCharacterNode>())
                {
                    foreach (BattleStatusEffectNode node in character.StatusEffectGrid.GetComponentsInChildren<BattleStatusEffectNode>())
                    {
                        statusEffect = node;
                        break;
                    }

                    if (statusEffect != null)
                        break;
                }

                // Example: if no player character has an effect and the second opponent has one,
                // only StatusEffectPanel_Opponent shows, placed on that opponent's node.
                if (statusEffect != null)
                {
                    StatusEffectPanel_Opponent.SetActive(true);

                    StatusEffectPanel_Opponent.transform.position = statusEffect.transform.position;
                }
                else
                {
                    StatusEffectPanel_Opponent.SetActive(false);
                }
            }

            //Autoplayer button exists. Display
            AutoPanel.SetActive(BattleHUD.ActiveInstance.BotToggle.activeInHierarchy);
        }
        else
        {
            // Without a battle HUD only these four panels are hidden; the boost, ability,
            // no-ability and auto panels keep their last state.
            PlayerPanel.SetActive(false);
            OpponentPanel.SetActive(false);
            StatusEffectPanel_Player.SetActive(false);
            StatusEffectPanel_Opponent.SetActive(false);
        }
    }
    public void OnCloseTapped()
    {
        Close();
    }
}
