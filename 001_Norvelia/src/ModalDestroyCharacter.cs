using TorlaNex.MightAndMayhem.Client.Data;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Handles the Character Shatter Modal Box
/// </summary>
public class ModalDestroyCharacter : UI_Menu
{
    // ----- Members -----------------------------------------------------------------------
    // object references
    public GameObject Background;       // Background Object
    public GameObject Content;          // Content Object
    public LocalizedText CharacterName;      // Character Name
    public LocalizedText CharacterLevel; // Character Level
    public LocalizedText DestroyValue;   // Destroy value
    public LocalizedText DestroyButtonValue;   // Destroy value on the button
    public RawImage CharacterIcon;           // Character Icon

    // static instance
    public static ModalDestroyCharacter ActiveInstance = null;
    static private Action cachedCompletionCallback;

    // local data
    static CharacterData CurrentCharacter;

    // state    
    bool isReady = false;

    // ----- Utility/Management Methods ----------------------------------------------------
    /// <summary>
    /// Begin a Character Destroy
    /// </summary>
    static public void Show(CharacterData characterData, Action completionHandler = null)
    {
        if (ActiveInstance != null)
            return;

        CurrentCharacter = characterData;
        cachedCompletionCallback = completionHandler;

        UI_Menu.Display("ModalDestroyCharacter", false);
    }

    /// <summary>
    /// Manually Hide the Modal
    /// </summary>
    static public void Hide()
    {
        if (ActiveInstance == null)
            return;

        ActiveInstance.Close();
    }

    // ----- Setup and Initialization ------------------------------------------------------

    /// <summary>
    /// Awake event
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        ActiveInstance = this;

        if (CurrentCharacter == null)
            Debug.LogError("ModalDestroyCharacter.Init: Character is null.");
        // These checks only log; a null or unknown character still fails on the lookups below.
        if (!GameMetadata.Characters.ContainsKey(CurrentCharacter.CharacterId))
            Debug.LogError("ModalDestroyCharacter.Init: Invalid Character");
        if (!Account.HasCharacter(CurrentCharacter.CharacterGuid))
            Debug.LogError("ModalDestroyCharacter.Init: Account does not contain Character");

        // set event
        Account.CharacterDestroyed += OnCharacterDestroyed;

        // initialize state
        Background.SetUIObjectOpacity(0.0f);
        Content.transform.localPosition = (Vector3.up * Screen.height * 2);

        // display information
        Character glass = GameMetadata.Characters[CurrentCharacter.CharacterId];
        CharacterName.SetText(CurrentCharacter.GetName() + "?");
        CharacterLevel.SetText(CurrentCharacter.Level.ToString());
        // The same destroy value for the current level is shown in the body and on the button.
        DestroyValue.SetText("+" + glass.GetDestroyValue(CurrentCharacter.Level).ToString());
        DestroyButtonValue.SetText("+" + glass.GetDestroyValue(CurrentCharacter.Level).ToString());
        DisplayUtils.SetCharacterIcon(CurrentCharacter.CharacterId, CurrentCharacter.Evolution, CharacterIcon, false, false);

        // start animating
        StartCoroutine(OpenSequence());
    }

    /// <summary>
    /// Free allocated resources
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();

        Account.CharacterDestroyed -= OnCharacterDestroyed;
    }

    // ----- Animation Methods - Opening and Closing ---------------------------------------
    /// <summary>
    /// Open modal sequence
    /// </summary>
    IEnumerator OpenSequence()
    {
        isReady = false;

        // fade in
        LeanTween.alpha(Background.gameObject, 0.5f, 0.25f);
        yield return new WaitForSeconds(0.2f);

        // open
        LeanTween.moveLocal(Content, Vector3.zero, 0.3f).setEase(LeanTweenType.easeOutQuad);
        yield return new WaitForSeconds(0.3f);

        isReady = true;
    }

    /// <summary>
    /// Close the modal sequence
    /// </summary>
    IEnumerator CloseSequence()
    {
        isReady = false;

        // move down
        LeanTween.moveLocal(Content, Vector3.up * Screen.height * -2, 0.3f).setEase(LeanTweenType.easeInQuad);
        yield return new WaitForSeconds(0.2f);

        // fade
        LeanTween.alpha(Background.gameObject, 0.0f, 0.25f);
        yield return new WaitForSeconds(0.3f);

        // remove
        Close();
    }

    // ----- Event Handlers ----------------------------------------------------------------
    /// <summary>
    /// Character was destroyed
    /// </summary>
    private void OnCharacterDestroyed(Guid characterGuid)
    {
        // Called for any destroyed character guid, not only the one shown here.
        if(cachedCompletionCallback != null)
        {
            cachedCompletionCallback();
        }
        StartCoroutine(CloseSequence());
    }

    // ----- Button Events -----------------------------------------------------------------
    /// <summary>
    /// BANISH THEM!
    /// </summary>
    public void OnDestroyTapped()
    {
        if (!isReady)
            return;

        // play standard click sfx
        SoundManager.ExecuteSoundEvent("ModalMenuClick");

        // destroy character
        Account.DestroyCharacter(CurrentCharacter.CharacterGuid);
    }

    /// <summary>
    /// Close the modal
    /// </summary>
    public void OnCloseTapped()
    {
        if (!isReady)
            return;

        // Cleared right away so a second tap cannot start another close.
        isReady = false;

        StartCoroutine(CloseSequence());

        // play standard click sfx
        SoundManager.ExecuteSoundEvent("ModalMenuClick");
    }
    
}
