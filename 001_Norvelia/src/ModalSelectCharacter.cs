/*
 * Shows a modal that lets the player pick one character from a list passed in by the caller, then
 * reports the pick back through a callback. Show stores the list and callback in static fields,
 * and Awake and the later methods read them. Awake builds one node per character, deployable ones
 * first, and selects the first. Tapping a node fills the detail panel and its ability and item
 * icons. Tapping the already selected deployable node, or the select button, confirms it. The
 * panel then slides out and the callback runs with the chosen character.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TorlaNex.MightAndMayhem.Client.Data;
using UnityEngine;

public class ModalSelectCharacter : UI_Menu {
    public static ModalSelectCharacter ActiveInstance;

    public GameObject Background;
    public GameObject Content;
    public LocalizedText Name;
    public LocalizedText Level;
    public LocalizedText Health;
    public LocalizedText Power;
    public LocalizedText TrainingCost;
    public LocalizedText FinishTrainingCost;
    public UnityEngine.UI.RawImage RaceIcon;
    public GameObject CharacterGrid;
    public GameObject CharacterTemplate;
    public GameObject AbilityGrid;
    public GameObject AbilityTemplate;
    public GameObject SelectButton;
    public GameObject TrainButton;
    public GameObject FinishButton;

    /// <summary>
    /// Set by Show before the modal is displayed; CloseSequence invokes it once the slide-out
    /// animation has played.
    /// </summary>
    static Action<CharacterData> CachedCallbackHandler;
    /// <summary>
    /// The list every lookup in this class searches; nodes keep only a Guid, and
    /// GetCharacterDataByGuid maps it back to an entry here.
    /// </summary>
    static List<CharacterData> CachedCharacters;

    /// <summary>
    /// Written only by ConfirmSelection for a deployable character; if nothing was confirmed, the
    /// callback gets whatever the lookup returns for the initial value, null if no character
    /// matches.
    /// </summary>
    Guid confirmedSelection = Guid.Empty;
    GameObject SelectedCharacter;
    /// <summary>
    /// Cleared while either animation runs, so every On* input handler ignores taps during opening
    /// and closing.
    /// </summary>
    bool isReady = false;

    public static void Show(List<CharacterData> characters, Action<CharacterData> callbackHandler) {
        // A null or empty list raises an alert and returns, so the modal never opens with no
        // nodes.
        if (characters == null || characters.Count == 0) {
            Debug.LogError("ModalSelectCharacter.Show : No characters to list.");
            ModalPushAlert.ShowAlert(Localization.GetString(5241), string.Empty, 0, string.Empty, 0, null);
            return;
        }

        // Only one instance at a time: a second Show while one is active is dropped, and its
        // callback and list are not stored.
        if (ActiveInstance != null)
            return;

        CachedCallbackHandler = callbackHandler;
        CachedCharacters = characters;
        Display("ModalSelectCharacter", false);
    }

    public static void Hide() {
        if (ActiveInstance == null)
            return;

        ActiveInstance.Close();
    }

    protected override void Awake() {
        base.Awake();

        ActiveInstance = this;

        // Subscribed to a static event, so OnDestroy must unsubscribe or the destroyed modal would
        // keep receiving training-completed calls.
        CharacterSelectionNode.OnCharacterTrainingCompleted += OnCharacterTrainingCompleted;

        SelectButton.SetActive(true);
        TrainButton.SetActive(false);
        FinishButton.SetActive(false);
        // The templates stay hidden; only the clones made from them are shown.
        CharacterTemplate.SetActive(false);
        AbilityTemplate.SetActive(false);

        RebuildCharacters();

        DisplayUtils.SetUIObjectOpacity(Background, 0f);
        // Parks the panel two screen heights above centre, e.g. 2160 on a 1080-pixel screen, so it
        // starts off-screen before OpenSequence slides it to the origin.
        Content.transform.localPosition = Vector3.up * (Screen.height * 2);

        StartCoroutine(OpenSequence());
    }

    protected override void OnDestroy() {
        base.OnDestroy();

        CharacterSelectionNode.OnCharacterTrainingCompleted -= OnCharacterTrainingCompleted;
    }

    IEnumerator OpenSequence() {
        isReady = false;

        // The background fades to 0.75 alpha over 0.25s, and the panel starts sliding 0.1s later;
        // input opens 0.35s after start.
        LeanTween.alpha(Background.gameObject, 0.75f, 0.25f);
        yield return new WaitForSeconds(0.1f);
        LeanTween.moveLocal(Content, Vector3.zero, 0.3f).setEase(LeanTweenType.easeOutQuad);
        yield return new WaitForSeconds(0.25f);

        isReady = true;
    }

    IEnumerator CloseSequence() {
        isReady = false;

        // Reverses the opening: the panel leaves downward, then the background fades, and the
        // callback waits 0.5s so it only runs after both animations.
        LeanTween.moveLocal(Content, Vector3.up * (Screen.height * -2), 0.3f).setEase(LeanTweenType.easeInQuad);
        yield return new WaitForSeconds(0.2f);
        LeanTween.alpha(Background.gameObject, 0f, 0.25f);
        yield return new WaitForSeconds(0.3f);

        if (CachedCallbackHandler != null)
            CachedCallbackHandler(GetCharacterDataByGuid(confirmedSelection));

        Close();
    }

    void RebuildCharacters() {
        DestroyImmediateChildren(CharacterGrid);

        GameObject firstSelection = null;

        List<CharacterData> sortedCharacters = GetSortedCharacters();
        foreach (CharacterData character in sortedCharacters) {
            Transform newNode = CreateCharacterNode(character);
            if (firstSelection == null)
                firstSelection = newNode.gameObject;
        }

        // Selecting the first node fills the detail panel at once. Because sorting puts deployable
        // characters first, that is the highest-level deployable one when any exists.
        if (firstSelection != null)
            CharacterSelected(firstSelection);
    }

    /// <summary>
    /// Splits into deployable and not deployable, sorts each by descending Level, and concatenates
    /// them. E.g. deployable levels 3 and 7 with a non-deployable 9 give 7, 3, 9. Equal levels have
    /// no guaranteed order.
    /// </summary>
    List<CharacterData> GetSortedCharacters() {
        List<CharacterData> deployable = new List<CharacterData>();
        List<CharacterData> notDeployable = new List<CharacterData>();

        List<CharacterData> sortedList = new List<CharacterData>();

        foreach (CharacterData character in CachedCharacters) {
            if (character.IsDeployable) {
                deployable.Add(character);
            }
            else {
                notDeployable.Add(character);
            }
        }

        deployable.Sort((CharacterData x, CharacterData y) => { return y.Level.CompareTo(x.Level); });
        notDeployable.Sort((CharacterData x, CharacterData y) => { return y.Level.CompareTo(x.Level); });

        foreach (CharacterData character in deployable) {
            sortedList.Add(character);
        }
        foreach (CharacterData character in notDeployable) {
            sortedList.Add(character);
        }

        return sortedList;
    }

    Transform CreateCharacterNode(CharacterData characterData) {
        GameObject node = Instantiate(CharacterTemplate);
        node.SetActive(true);

        Transform tr = node.transform;
        Transform copySource = CharacterTemplate.transform;
        // Clones go under the template's parent and copy its local position and scale, so they lay
        // out like the template inside the same grid.
        tr.SetParent(copySource.parent);
        tr.localPosition = copySource.localPosition;
        tr.localScale = copySource.localScale;

        node.GetComponent<CharacterSelectionNode>().Set(characterData);

        return tr;
    }

    /// <summary>
    /// Clears the grid and refills it with the character's abilities, then with its equipped items.
    /// Null items and items whose ItemId is missing from GameMetadata.Items are skipped.
    /// </summary>
    void RebuildAbilities(CharacterData character) {
        DestroyImmediateChildren(AbilityGrid);

        foreach (Ability ability in character.GetAbilities()) {
            CreateAbilityNode(ability);
        }

        if (character.EQuippedItems != null) {
            foreach (ItemData item in character.EQuippedItems) {
                if (item == null)
                    continue;

                if (!GameMetadata.Items.ContainsKey(item.ItemId))
                    continue;

                CreateItemNode(item);
            }
        }
    }

    Transform CreateAbilityNode(Ability ability) {
        GameObject node = Instantiate(AbilityTemplate);
        node.SetActive(true);

        Transform tr = node.transform;
        Transform copySource = AbilityTemplate.transform;
        tr.SetParent(copySource.parent);
        tr.localPosition = copySource.localPosition;
        tr.localScale = copySource.localScale;

        // Ability and item nodes clone the same template. The "ability" or "item" sid tells
        // OnAbilityTapped which tooltip to open and whether to read the id or the guid.
        node.SetId(ability.ID);
        node.SetSid("ability");

        DisplayUtils.SetAbilityIcon(ability, node.GetComponentInChildren<UnityEngine.UI.RawImage>(), false);
        // Ability icons never show the Image child; item nodes show it only when there is level
        // text.
        node.GetComponentInChildren<UnityEngine.UI.Image>().gameObject.SetActive(false);

        return tr;
    }

    Transform CreateItemNode(ItemData itemData) {
        GameObject node = Instantiate(AbilityTemplate);
        node.SetActive(true);

        Transform tr = node.transform;
        Transform copySource = AbilityTemplate.transform;
        tr.SetParent(copySource.parent);
        tr.localPosition = copySource.localPosition;
        tr.localScale = copySource.localScale;

        node.SetGuid(itemData.ItemGuid);
        node.SetSid("item");

        DisplayUtils.SetItemIcon(itemData.ItemId, node.GetComponentInChildren<UnityEngine.UI.RawImage>(), false);
        node.GetComponentInChildren<LocalizedText>().SetText(itemData.GetIconDisplayItemLevel());
        node.GetComponentInChildren<UnityEngine.UI.Image>().gameObject.SetActive(itemData.GetIconDisplayItemLevel().Length > 0);

        return tr;
    }

    /// <summary>
    /// Works as both select and confirm. A tap on a different node moves the highlight and rebuilds
    /// the panel. A tap on the node already selected confirms it, but only if that character is
    /// deployable. Callers that need a refresh clear SelectedCharacter first, so the second case is
    /// not reached.
    /// </summary>
    void CharacterSelected(GameObject node) {
        if (SelectedCharacter != null && SelectedCharacter != node) {
            SelectedCharacter.GetComponent<CharacterSelectionNode>().SetSelected(false);
        }

        // The highlight is set before the data lookup, so a node with an unknown guid is still
        // highlighted when the method returns early.
        node.GetComponent<CharacterSelectionNode>().SetSelected(true);

        CharacterData characterData = GetCharacterDataByGuid(node.GetGuid());

        if (characterData == null) {
            Debug.LogError(string.Format("Invalid Character Node Selected [{0}]", node.GetId()));
            return;
        }

        if (SelectedCharacter == node) {
            if (characterData.IsDeployable) {
                ConfirmSelection();
            }
        }
        else {
            // SelectedCharacter is updated before the evolution check, so a failed check still
            // leaves this node selected without refreshing the panel.
            SelectedCharacter = node;

            if (characterData.GetEvolution() == null) {
                Debug.LogError(string.Format("Invalid Evolution for Selected Node: Id [{0}] Evo [{1}]", node.GetId(), characterData.Evolution));
                return;
            }

            Name.SetText(characterData.GetName());
            // Levels above 100 show localized string 253 instead of the number, e.g. 101 shows
            // that string and 100 shows "100".
            Level.SetText(characterData.Level <= 100 ? characterData.Level.ToString() : Localization.GetString(253));
            Health.SetText(Mathf.FloorToInt(characterData.GetHealth()).ToString());
            Power.SetText(Mathf.FloorToInt(characterData.GetPower()).ToString());
            DisplayUtils.SetCharacterRaceIcon(characterData.CharacterId, RaceIcon);

            RebuildAbilities(characterData);

            if (!characterData.IsDeployable) {
                // A CompletionTime equal to DataUtils.MaxValue shows the Train button with the
                // training cost. Any other value shows the Finish button with the finish cost. In
                // both cases an adjusted cost of zero or less displays as "0".
                if (characterData.CompletionTime == DataUtils.MaxValue) {
                    SelectButton.SetActive(false);
                    TrainButton.SetActive(true);
                    FinishButton.SetActive(false);

                    int trainingCost = GameMetadata.GetCostAdjustmentForSaleType(SaleTypes.TRAINING, characterData.TrainingCurrencyCost);
                    if (trainingCost > 0)
                        TrainingCost.SetText(trainingCost.ToString());
                    else
                        TrainingCost.SetText("0");
                }
                else {
                    SelectButton.SetActive(false);
                    TrainButton.SetActive(false);
                    FinishButton.SetActive(true);

                    int trainingCost = GameMetadata.GetCostAdjustmentForSaleType(SaleTypes.FINISH_TRAINING, characterData.FinishTrainingCost);
                    if (trainingCost > 0)
                        FinishTrainingCost.SetText(trainingCost.ToString());
                    else
                        FinishTrainingCost.SetText("0");
                }
            }
            else {
                SelectButton.SetActive(true);
                TrainButton.SetActive(false);
                FinishButton.SetActive(false);
            }
        }
    }

    /// <summary>
    /// The close sequence starts even when nothing valid is selected. confirmedSelection is only
    /// set for a deployable character, so otherwise the modal closes without a confirmed pick.
    /// </summary>
    void ConfirmSelection() {
        if (SelectedCharacter != null) {
            CharacterData characterData = GetCharacterDataByGuid(SelectedCharacter.GetGuid());
            if (characterData != null && characterData.IsDeployable) {
                SoundManager.ExecuteSoundEvent("SelectCharacter");
                confirmedSelection = SelectedCharacter.GetGuid();
            }
        }

        StartCoroutine(CloseSequence());
    }

    void TrainSelectedCharacter() {
        if (SelectedCharacter == null)
            return;

        CharacterData characterData = GetCharacterDataByGuid(SelectedCharacter.GetGuid());

        if (characterData == null || characterData.IsDeployable)
            return;

        // TrainFighter returning false leaves the panel unchanged. On success, SelectedCharacter
        // is cleared so CharacterSelected treats the same node as a new pick and redraws it with
        // the Finish button.
        if (!Account.TrainFighter(characterData.CharacterGuid))
            return;

        SoundManager.ExecuteSoundEvent("TrainCharacter");

        GameObject node = SelectedCharacter;
        SelectedCharacter = null;
        CharacterSelected(node);
    }

    void FinishTrainingSelectedCharacter() {
        if (SelectedCharacter == null)
            return;

        CharacterData characterData = GetCharacterDataByGuid(SelectedCharacter.GetGuid());

        // Acts only on a character that is in training, meaning not deployable and with
        // CompletionTime other than DataUtils.MaxValue. This method does not refresh the panel
        // itself.
        if (characterData == null || characterData.IsDeployable || characterData.CompletionTime == DataUtils.MaxValue)
            return;

        Account.FinishTraining(characterData.CharacterGuid, "Modal");
    }

    CharacterData GetCharacterDataByGuid(Guid uid) {
        foreach (CharacterData character in CachedCharacters) {
            if (character.CharacterGuid == uid)
                return character;
        }

        return null;
    }

    /// <summary>
    /// Reacts only when the completed node is the selected one. It plays a particle 15 units in
    /// front of the node, then clears and reselects it so the panel shows the new state.
    /// </summary>
    void OnCharacterTrainingCompleted(CharacterSelectionNode node) {
        if (SelectedCharacter != node.gameObject)
            return;

        DisplayUtils.LoadUIParticle("Char_Training_Menu", SelectedCharacter.transform, new Vector3(0, 0, -15f));

        SelectedCharacter = null;
        CharacterSelected(node.gameObject);
    }

    /// <summary>
    /// Refreshes whichever node is currently selected for any guid found in the cached list, not
    /// only the selected character's.
    /// </summary>
    void OnCharacterTrainingCompleted(Guid characterGuid) {
        CharacterData characterData = GetCharacterDataByGuid(characterGuid);

        if (characterData == null)
            return;

        SoundManager.ExecuteSoundEvent("FinishCharacter");

        GameObject node = SelectedCharacter;
        SelectedCharacter = null;
        CharacterSelected(node);
    }

    public void OnDismiss() {
        if (!isReady)
            return;

        StartCoroutine(CloseSequence());
    }

    public void OnCharacterTapped(GameObject node) {
        if (!isReady)
            return;

        CharacterSelected(node);
    }

    public void OnAbilityTapped(GameObject node) {
        if (!isReady)
            return;

        switch (node.GetSid()) {
            // Both tooltips look up the selected character: ability tooltips get its power, and
            // item tooltips get the equipped item matching the node's guid.
            case "ability": Tooltip.ShowAbilityTooltip(node.GetId(), GetCharacterDataByGuid(SelectedCharacter.GetGuid()).GetPower(), node.transform.position); break;
            case "item":
                Tooltip.ShowItemTooltip(GetCharacterDataByGuid(SelectedCharacter.GetGuid()).GetEquippedItemByGuid(node.GetGuid()), node.transform.position, false); break;
        }
    }

    public void OnConfirmSelection() {
        if (!isReady)
            return;

        ConfirmSelection();
    }

    public void OnTrainTapped() {
        if (!isReady)
            return;

        TrainSelectedCharacter();
    }

    public void OnFinishTrainingTapped() {
        if (!isReady)
            return;

        FinishTrainingSelectedCharacter();
    }
}
