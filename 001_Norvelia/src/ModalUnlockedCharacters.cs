using TorlaNex.MightAndMayhem.Client;
using TorlaNex.MightAndMayhem.Client.Data;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// Shows each newly unlocked character in turn, waiting for a tap between them, then runs the
/// completion callback and closes.
/// </summary>
public class ModalUnlockedCharacters : UI_Menu
{
    public LocalizedText Header;
    public LocalizedText CharacterName;
    public LocalizedText TapToContinue;

    public Image Burst;
    public Image Modal;

    public RawImage CharacterContainer;

    #region Private Fields

    [NonSerialized]
    public static ModalUnlockedCharacters ActiveInstance;

    private static List<int> unlockedCharacters;
    private static System.Action cachedCompletionCallback;

    private bool isReady;
    private Transform ActiveCharacterModel;

    #endregion
    #region Static Methods

    /// <summary>
    /// Sets the list of unlocked characters to the given list of int and displays the modal
    /// </summary>
    public static void Show(List<int> characters, System.Action completionCallback = null)
    {
        // Destroy the current modal
        if (ActiveInstance != null)
            Destroy(ActiveInstance.gameObject);

        // The list is copied because the reveal loop removes entries as it goes, so the caller's
        // list stays untouched.
        unlockedCharacters = characters.ToList();
        // Static so the instance created by Display can pick it up in Awake; a later Show replaces
        // it before the earlier one fires.
        cachedCompletionCallback = completionCallback;

        // Display the modal
        Display("ModalUnlockedCharacters");
    }

    /// <summary>
    /// Hides the currently active instance
    /// </summary>
    public static void Hide()
    {
        // Hide the result modal if we currently have it active
        if (ActiveInstance == null)
            return;

        ActiveInstance.Close();
    }

    #endregion
    #region Lifecycle Methods

    protected override void Awake()
    {
        base.Awake();

        ActiveInstance = this;
        isReady = false;

        // Show must have set unlockedCharacters before Display creates this object, or the loop
        // reads a null list.
        StartCoroutine(UnlockCharacters());
    }
    private IEnumerator UnlockCharacters()
    {
        DisplayUtils.SetAlpha(Burst, 0f);
        Header.alpha = 0f;
        CharacterName.alpha = 0f;
        TapToContinue.alpha = 0f;
        DisplayUtils.SetAlpha(CharacterContainer, 0f);

        // Wait for the castle upgrade to open up
        yield return new WaitForSeconds(1f);

        // Display the modal
        DisplayUtils.SetAlpha(Modal, 0f);
        LeanTween.alpha(Modal.gameObject, 0.95f, 0.2f);

        // An empty list skips straight to the callback and Close after the one second intro wait.
        while (unlockedCharacters.Count > 0)
        {
            // Prepare the modal
            Header.alpha = 0f;
            CharacterName.alpha = 0f;
            TapToContinue.alpha = 0f;

            // Wait for the header ot fade out
            yield return new WaitForSeconds(0.1f);

            // The first entry is always the one on screen; it is removed only after the player
            // taps and the fade out finishes.
            Character character = GameMetadata.Characters[unlockedCharacters[0]];
            // Index 1 of Evolutions is the form shown here and passed as 1 to LoadUICharacter.
            Evolution evolution = character.Evolutions[1];

            // Set the Character Name
            CharacterName.SetText(evolution.NameId);

            // Spawn the Character Model
            ActiveCharacterModel = DisplayUtils.LoadUICharacter(CharacterContainer, character.CharacterID, 1, 1, 2f, false, "modal");

            // Reveal the Burst / Character
            DisplayUtils.SetAlpha(Burst, 0f);
            LeanTween.alpha(Burst.gameObject, 0.25f, 0.5f);
            LeanTween.alpha(CharacterContainer.gameObject, 1f, 0.5f);

            yield return new WaitForSeconds(0.1f);

            // Reveal the character info
            Header.alpha = 0f;
            LeanTween.alpha(Header.gameObject, 1f, 0.1f);
            CharacterName.alpha = 0f;
            LeanTween.alpha(CharacterName.gameObject, 1f, 0.2f);

            // Wait for the character to finish moving
            yield return new WaitForSeconds(0.6f);

            // Get the Character's animator
            Animator Anim = ActiveCharacterModel.GetComponentInChildren<Animator>();

            // If the character has animations
            if (Anim != null)
            {
                // Wait a frame
                yield return null; // For the UI camera to render the model correctly

                // Skipped when the model has no Animator, so the timing below still runs without
                // the level up animation.
                Anim.SetTrigger("levelup");
            }

            // Wait for the star to fade out and reveal the 'Tap to continue' topic
            yield return new WaitForSeconds(0.7f);

            // Reveal 'Tap to continue'
            TapToContinue.alpha = 0f;
            LeanTween.alpha(TapToContinue.gameObject, 1f, 0.1f);

            // Wait a bit
            yield return new WaitForSeconds(0.2f);

            // Allow tapping to happen
            isReady = true;
            // OnTapped clears the flag; taps before this point only clear a flag that is already
            // false and have no effect.
            while (isReady)
                yield return null;

            // Hide the header / content for the next character
            LeanTween.alpha(Header.gameObject, 0f, 0.1f);
            LeanTween.alpha(CharacterName.gameObject, 0f, 0.2f);
            LeanTween.alpha(TapToContinue.gameObject, 0f, 0.1f);
            LeanTween.alpha(Burst.gameObject, 0f, 0.5f);
            LeanTween.alpha(CharacterContainer.gameObject, 0f, 0.3f);

            // Matches the longest fade above except the burst, which is still fading when the next
            // character starts.
            yield return new WaitForSeconds(0.3f);

            // Destroy the active character model
            if (ActiveCharacterModel != null)
                Destroy(ActiveCharacterModel.gameObject);

            // Remove the unlocked character
            unlockedCharacters.RemoveAt(0);
        }

        // Hide the modal since our queue is complete
        if (cachedCompletionCallback != null)
            cachedCompletionCallback();

        Close();
    }

    #endregion
    #region Input Events

    /// <summary>
    /// Hooked to the modal's tap; it only releases the wait in the reveal loop.
    /// </summary>
    public void OnTapped()
    {
        isReady = false;
    }

    #endregion
}
