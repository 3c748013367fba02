using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using TorlaNex.MightAndMayhem.Client.Data;
using System.Collections.Generic;
using System.Linq;

public class ModalCharacterEvolution : UI_Menu
{
    #region Variables

    public GameObject Background;
    public GameObject Content;
    public GameObject LastButton;
    public GameObject NextButton;
    public GameObject UpgradeButton;
    public GameObject AbilityButton;
    public GameObject SaleTag;
    public GameObject CostContainer;
    public GameObject SubInfo;

    public RawImage ModelContainer;
    public RawImage AbilityIcon;
    public RawImage RaceIcon;

    public LocalizedText Name;
    public LocalizedText Cost;
    public LocalizedText Info;
    public LocalizedText AbilityName;
    public LocalizedText BonusSummary;

    GameObject ActiveModel;
    /// <summary>
    /// Static so Show can store the character before the modal instance exists; Awake reads it
    /// through SetupModal.
    /// </summary>
    static CharacterData CurrentCharacter;
    public static ModalCharacterEvolution ActiveInstance;
    private bool isReady = false;
    #endregion

    #region Public Methods

    // Shows the menu
    public static void Show (CharacterData c)
    {
        // Cannot show unless hidden
        if (ActiveInstance != null)
            return;

        CurrentCharacter = c;

        UI_Menu.Display("ModalCharacterEvolution", false);
    }

    // Hides the menu
    public static void Hide ()
    {
        if (ActiveInstance == null)
            return;

        ActiveInstance.Close();
    }

    #endregion

    #region Private Methods

    protected override void Awake()
    {
        base.Awake();
        ActiveInstance = this;

        // Register for evolutions events
        Account.CharacterEvolutionModified += OnCharacterEvolutionModified;

        // If our tutorial steps are not completed, disable navigation
        if (Account.ContextualTutorialHasCompleted(ContextualTutorials.NewEvolutionModal) == false ||
            Account.ContextualTutorialHasCompleted(ContextualTutorials.NewEvolutionAbilities) == false ||
            Account.ContextualTutorialHasCompleted(ContextualTutorials.NewEvolutionCost) == false ||
            Account.ContextualTutorialHasCompleted(ContextualTutorials.NewEvolutionUpgradeButton) == false)
        {
            LastButton.SetActive(false);
            NextButton.SetActive(false);
        }

        // Set up the screen
        DisplayUtils.SetUIObjectOpacity(Background, 0f);
        Content.transform.localPosition = Vector3.up * Screen.height * 2;

        // Set up the modal
        SetupModal();

        // Run the open sequence
        StartCoroutine(OpenSequence());
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        Account.CharacterEvolutionModified -= OnCharacterEvolutionModified;
    }

    // Sets up the modal with the selected character
    void SetupModal ()
    {
        // Without a character the modal closes at once and the open sequence still starts on the
        // closing object.
        if (CurrentCharacter == null)
        {
            Debug.LogError("ModalCharacterEvolution.Init : Character is null.");
            Close();
            return;
        }

        Character current = CurrentCharacter.GetMetadata();
        Ability[] abilities = CurrentCharacter.GetAbilities();
        // Shows the next evolution, not the current one; filtering in the navigation keeps only
        // characters that have one.
        Evolution next = current.GetNextEvolution(CurrentCharacter.Evolution);
        Name.SetText(next.NameId);
        // Text id 3923 is shown unchanged for every character.
        BonusSummary.SetText(3923);

        if (current.CanEvolve(CurrentCharacter.Evolution, CurrentCharacter.Level))
        {
            UpgradeButton.SetActive(true);
            SubInfo.SetActive(false);
            SaleTag.SetActive(true);
            CostContainer.SetActive(true);
            Info.SetText(5232);

            // Check if there is a sale for evolutions
            SaleTag.SetActive(GameMetadata.GetSaleForSaleType(SaleTypes.CHARACTER_EVOLVE) != null);
            int price = current.GetEvolutionCost(CurrentCharacter.Evolution);

            // Applies the cost reduction if a sale is active
            price = GameMetadata.GetCostAdjustmentForSaleType(SaleTypes.CHARACTER_EVOLVE, price);
            Cost.SetText(price.ToString());
        }
        else
        {
            UpgradeButton.SetActive(false);
            SubInfo.SetActive(true);
            SaleTag.SetActive(false);
            CostContainer.SetActive(false);
            // Tells the player the level needed to reach the next evolution, instead of showing a
            // cost.
            Info.SetText(5233, 0, current.GetNextEvolutionLevel(CurrentCharacter.Evolution));
        }

        // Set the model
        if (ActiveModel != null)
        {
            Destroy(ActiveModel);
        }

        Transform model = DisplayUtils.LoadUICharacter(
            ModelContainer,
            CurrentCharacter.CharacterId,
            next.EvolutionNumber,
            skinPackage: 1, 
            uniformScale: 1f,
            showEvolution: false,
            evolveAnimation: "unlock",
            overrideScale: null );
        // Halves whatever scale the loader applied, so the preview fits the container.
        model.localScale *= .5f;

        DisplayUtils.SetCharacterRaceIcon(CurrentCharacter.CharacterId, RaceIcon);

        ActiveModel = model.gameObject;

        // Set the new ability
        for (int i = 0; i < abilities.Length; i++)
        {
            // Assumes the next evolution has at least as many ability slots as the current
            // character.
            if (abilities[i].NameId != next.Abilities[i].NameId)
            {
                Ability ability = next.Abilities[i];
                AbilityName.SetText(ability.NameId);
                AbilityButton.SetId(ability.ID);
                DisplayUtils.SetAbilityIcon(ability, AbilityIcon, false, false);
                break;
            }
        }
    }

    // Animates the modal opening and then allow the player to interact
    IEnumerator OpenSequence ()
    {
        isReady = false;
        LeanTween.alpha(Background.gameObject, .75f, .25f);
        yield return new WaitForSeconds(.2f);
        LeanTween.moveLocal(Content, Vector3.zero, .3f).setEase(LeanTweenType.easeOutElastic);
        yield return new WaitForSeconds(.3f);
        isReady = true;
    }

    // Animates the modal closing and then destroys this
    IEnumerator CloseSequence ()
    {
        // Blocks further taps for the rest of the modal's life.
        isReady = false;

        // Hide the nav buttons
        DisplayUtils.FadeUIObjectOpacity(LastButton, 0f, .1f);
        DisplayUtils.FadeUIObjectOpacity(NextButton, 0f, .1f);

        // Tween out
        LeanTween.moveLocal(Content, Vector3.up * Screen.height * -2, .3f).setEase(LeanTweenType.easeInQuint);
        yield return new WaitForSeconds(.2f);
        LeanTween.alpha(Background.gameObject, 0f, .25f);
        yield return new WaitForSeconds(.3f);
        Close();
    }

    // Goes to the next character if possible
    IEnumerator GotoNextCharacter()
    {
        // Taps are blocked until the slide finishes so two navigations cannot overlap.
        isReady = false;

        // Get a list of sorted characters, filter only ones that can be evolved
        var options = Account.GetSortedCharacters();
        // Only characters with a next evolution can be browsed, so the modal never shows one that
        // cannot be previewed.
        var sortedCharacters = options
            .Where(c => c.GetMetadata().GetNextEvolution(c.Evolution) != null)
            .ToList();
        
        // Locate our current character
        int nextCharacter = 0;
        for (int i=0; i<sortedCharacters.Count; i++)
        {
            if (sortedCharacters[i].CharacterGuid == CurrentCharacter.CharacterGuid)
            {
                // One past the current index; if the current character is not in the list the
                // value stays 0, which selects the first.
                nextCharacter = i + 1;
                break;
            }
        }
        // Wraps around, e.g. with 5 options the index after position 4 becomes 0.
        if (nextCharacter > (sortedCharacters.Count-1))
            nextCharacter = 0; // Go to first if last

        CurrentCharacter = sortedCharacters[nextCharacter];

        // Hide buttons during transition
        DisplayUtils.FadeUIObjectOpacity(LastButton, 0f, .1f);
        DisplayUtils.FadeUIObjectOpacity(NextButton, 0f, .1f);

        // Tween between the menus
        yield return new WaitForSeconds(.1f);
        // Slides the old content off to the left; the new content then enters from the right.
        LeanTween.moveLocal(Content, Vector3.left * Screen.width * 2, .3f).setFrom(Vector3.zero);
        yield return new WaitForSeconds(.3f);
        if (BarracksMenu.ActiveInstance != null)
        {
            // Keeps the barracks selection in step with the character shown here.
            BarracksMenu.ActiveInstance.RemoteSelectCharacterNode(CurrentCharacter.CharacterGuid);
        }
        // Rebuilt while the content is off screen, so the swap is hidden.
        SetupModal();
        LeanTween.moveLocal(Content, Vector3.zero, .3f).setFrom(Vector3.right * Screen.width * 2);
        yield return new WaitForSeconds(.1f);
        DisplayUtils.FadeUIObjectOpacity(LastButton, 1f, .1f);
        DisplayUtils.FadeUIObjectOpacity(NextButton, 1f, .1f);

        isReady = true;
    }

    // Goes to the previous character if posisble
    IEnumerator GotoPreviousCharacter()
    {
        isReady = false;

        // Get a list of sorted characters, filter only ones that can be evolved
        var options = Account.GetSortedCharacters();
        var sortedCharacters = options
            .Where(c => c.GetMetadata().GetNextEvolution(c.Evolution) != null)
            .ToList();

        // Locate our current character
        int nextCharacter = 0;
        for (int i = 0; i < sortedCharacters.Count; i++)
        {
            if (sortedCharacters[i].CharacterGuid == CurrentCharacter.CharacterGuid)
            {
                // If the current character is not found, this stays 0 and selects the first entry.
                nextCharacter = i - 1;
                break;
            }
        }
        // Wraps to the last entry, e.g. from index 0 with 5 options to index 4.
        if (nextCharacter < 0)
            nextCharacter = sortedCharacters.Count - 1; // Go to last if first

        CurrentCharacter = sortedCharacters[nextCharacter];

        // Hide buttons during transition
        DisplayUtils.FadeUIObjectOpacity(LastButton, 0f, .1f);
        DisplayUtils.FadeUIObjectOpacity(NextButton, 0f, .1f);

        // Tween between the menus
        yield return new WaitForSeconds(.1f);
        // The mirror of the next-character slide: out to the right, in from the left.
        LeanTween.moveLocal(Content, Vector3.right * Screen.width * 2, .3f).setFrom(Vector3.zero);
        yield return new WaitForSeconds(.3f);
        if (BarracksMenu.ActiveInstance != null)
        {
            BarracksMenu.ActiveInstance.RemoteSelectCharacterNode(CurrentCharacter.CharacterGuid);
        }
        SetupModal();
        LeanTween.moveLocal(Content, Vector3.zero, .3f).setFrom(Vector3.left * Screen.width * 2);
        yield return new WaitForSeconds(.1f);
        DisplayUtils.FadeUIObjectOpacity(LastButton, 1f, .1f);
        DisplayUtils.FadeUIObjectOpacity(NextButton, 1f, .1f);

        isReady = true;
    }

    #endregion

    #region Delegate Methods

    /// <summary>
    /// Any evolution change for any character closes the modal, not only a change to the one shown.
    /// </summary>
    void OnCharacterEvolutionModified(System.Guid characterGuid)
    {
        // Play the puchase sound and close this
        SoundManager.ExecuteSoundEvent("OnPurchase");

        // Upon evolving, close this
        StartCoroutine(CloseSequence());
    }

    #endregion

    #region Event Listeners

    // Display tooltip for this ability
    public void OnAbilityTapped (GameObject obj)
    {
        if (isReady == false)
            return;

        Character c = CurrentCharacter.GetMetadata();
        Evolution next = c.GetNextEvolution(CurrentCharacter.Evolution);

        // Create a fake character data for the next evolution
        CharacterData cData = new CharacterData(next.CharacterID, CurrentCharacter.Level, next.EvolutionNumber);

        // Calculate the power of the next evolution
        int power = cData.GetPower();

        // Show the tooltip for the next evolution
        Tooltip.ShowAbilityTooltip(obj.GetId(), power, obj.transform.position);
    }

    public void OnEvolveTapped()
    {
        if (isReady == false)
            return;

        if (CurrentCharacter == null)
            return;

        // Check if we can evolve
        Character meta = CurrentCharacter.GetMetadata();
        // Checked again on tap because level or evolution may have changed since the modal was
        // built.
        if (!meta.CanEvolve(CurrentCharacter.Evolution, CurrentCharacter.Level))
            return;

        // Perform evolve
        Account.UpgradeCharacter(CurrentCharacter.CharacterGuid);
    }

    // Next character
    public void OnNextCharacterTapped ()
    {
        if (isReady == false)
            return;

        // Fire UI sound
        SoundManager.ExecuteSoundEvent("ModalMenuClick");

        // Goto the next character
        StartCoroutine(GotoNextCharacter());
    }

    // Previous character
    public void OnPreviousCharacterTapped()
    {
        if (isReady == false)
            return;

        // Fire UI sound
        SoundManager.ExecuteSoundEvent("ModalMenuClick");

        // Goto the previous character
        StartCoroutine(GotoPreviousCharacter());
    }

    // Cancel evolution
    public void OnCloseTapped()
    {
        // Fire UI sound
        SoundManager.ExecuteSoundEvent("ModalMenuClick");

        // Just close this by sliding it down and fading the background away
        StartCoroutine(CloseSequence());
    }

    #endregion
}
