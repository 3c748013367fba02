/*
 * Introduces an enemy with its name, flavor text, level, health, power, banner, race icon and
 * abilities, and marks it as seen in PlayerPrefs. Both Show overloads put a character model and a
 * callback into static fields, display the menu and disable battle buttons; the one taking a
 * CharacterManager skips the modal and runs the callback at once if the character was seen before,
 * while the other builds a model from a character id and evolution. Awake reads those static
 * fields, so Show must run first. Closing invokes the callback, turns the BoxColliders found in
 * the scene back on and then closes the menu.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.MightAndMayhem.Client.Models;
using TorlaNex.MightAndMayhem.Client.Models.BattleSystem;

public class ModalNewEnemy : UI_Menu {
    public LocalizedText Name;
    public LocalizedText Flavor;
    public LocalizedText LevelText;
    public LocalizedText HealthText;
    public LocalizedText PowerText;
    public LocalizedText NewEnemyText;
    public LocalizedText BossBattleText;

    public UnityEngine.UI.RawImage Banner;
    public UnityEngine.UI.RawImage RaceIcon;
    public UnityEngine.UI.Image Modal;
    public GameObject Background;
    public GameObject Content;
    public GameObject ContinueButton;
    public GameObject AbilityGrid;
    public GameObject AbilityTemplate;

    public static ModalNewEnemy ActiveInstance;
    /// <summary>
    /// Static so the model chosen in Show is available to the instance's Awake and to
    /// OnAbilityTapped.
    /// </summary>
    public static BattleCharacterModel cachedData;
    public static System.Action cachedCallbackFunction;

    #region Public Methods
    public static void Show(CharacterManager cm, System.Action callbackFunction) {

        if (cm == null) {
            Debug.LogError("ModalNewEnemy.Show : Character Manager is null.");
            return;
        }

        // The key is "NE_" plus the character id and is written in Awake; when present, the
        // callback runs immediately and nothing is displayed or disabled.
        if (PlayerPrefs.HasKey("NE_" + cm.CachedCharacter.CharacterID.ToString())) {

            if (callbackFunction != null) { callbackFunction.Invoke(); }

            return;
        }


        cachedData = cm.CachedCharacter;
        cachedCallbackFunction = callbackFunction;
        UI_Menu.Display("ModalNewEnemy");
        BattleManager.DisableButtons();
    }
    /// <summary>
    /// This overload has no seen-before check, so it shows whenever the id and evolution exist in
    /// GameMetadata.Characters.
    /// </summary>
    public static void Show(int characterId, int evolution, System.Action callbackFunction) {
        if (!GameMetadata.Characters.ContainsKey(characterId)) {
            Debug.LogErrorFormat("ModalNewEnemy.Show : Invalid Character Id [{0}]", characterId);
            return;
        }

        if (!GameMetadata.Characters[characterId].Evolutions.ContainsKey(evolution)) {
            Debug.LogErrorFormat("ModalNewEnemy.Show : Invalid Evolution [{0}] for Character Id [{1}]", evolution, characterId);
            return;
        }

        cachedData = BattleCharacterModelExtensions.BuildBattleCharacter(characterId, 1, evolution, 1, 0f);
        cachedCallbackFunction = callbackFunction;
        UI_Menu.Display("ModalNewEnemy");
        BattleManager.DisableButtons();
    }
    public static void Hide() {
        if (ActiveInstance == null) { return; }

        ActiveInstance.Close();
    }
    #endregion
    protected override void Awake() {
        base.Awake();
        ActiveInstance = this;

        // Closes at once when no model was stored by Show.
        if (cachedData == null) {
            Debug.LogError("ModalNewEnemy.Init : Data is null.");
            Close();
            return;
        }
        bool isBossBattle = false;

        //Check if battle has any bosses
        Character bc = cachedData.GetBaseCharacter();
        // Scans the base character's abilities from GetAbilities(1) for a BossMode effect; break
        // leaves only the inner effect loop, and isBossBattle stays true once set.
        if (bc != null) {
            Ability[] abilities = bc.GetAbilities(1);

            if (abilities != null) {
                foreach (Ability a in abilities) {
                    foreach (AbilityEffect e in a.EffectList) {
                        if (e.EffectType == EffectTypes.BossMode) {
                            isBossBattle = true;
                            break;
                        }
                    }
                }
            }
        }

        // Exactly one of the two headlines is shown, chosen by the boss scan above.
        BossBattleText.gameObject.SetActive(isBossBattle);
        NewEnemyText.gameObject.SetActive(!isBossBattle);
        AbilityTemplate.SetActive(false);

        DisplayUtils.SetUIObjectOpacity(Background, 0f);
        DisplayUtils.SetAlpha(Modal, 0f);
        Content.transform.localPosition = Vector3.up * (Screen.height * 2);

        // Marking the character as seen on open makes the CharacterManager overload of Show skip
        // it next time.
        PlayerPrefs.SetInt("NE_" + cachedData.CharacterID.ToString(), 1);

        Name.SetText(cachedData.GetName(0));
        Flavor.SetText(cachedData.GetEvolutionData().FlavorId);
        // Levels above 100 show as "?", e.g. 150 shows "?" while 100 shows "100".
        LevelText.SetText(cachedData.Level <= 100 ? cachedData.Level.ToString() : "?");
        HealthText.SetText(cachedData.CurrentHealth.ToString());
        PowerText.SetText(cachedData.CurrentPower.ToString());

        DisplayUtils.SetCharacterRaceIcon(cachedData.CharacterID, RaceIcon);
        DisplayUtils.SetCharacterBanner(cachedData.CharacterID, cachedData.Evolution, Banner, true);
        Banner.SetNativeSize();

        BuildAbilities();

        StartCoroutine(OpenSequence());
    }
    private IEnumerator OpenSequence() {
        ContinueButton.SetActive(false);
        // The background reaches 0.25 alpha over a full second while the panel reaches 0.5 in 0.25
        // s; Continue appears about 0.7 s after opening.
        LeanTween.alpha(Background.gameObject, 0.25f, 1f);
        LeanTween.alpha(Modal.gameObject, 0.5f, 0.25f);

        yield return new WaitForSeconds(0.2f);

        LeanTween.moveLocal(Content, Vector3.zero, 0.3f).setEase(LeanTweenType.easeOutQuad);

        yield return new WaitForSeconds(0.5f);

        ContinueButton.SetActive(true);
    }
    private IEnumerator CloseSequence() {
        LeanTween.moveLocal(Content, Vector3.up * (Screen.height * -2), 0.3f).setEase(LeanTweenType.easeInQuad);

        yield return new WaitForSeconds(0.2f);

        LeanTween.alpha(Background.gameObject, 0f, 0.25f);
        LeanTween.alpha(Modal.gameObject, 0f, 0.25f);

        yield return new WaitForSeconds(0.3f);

        // The callback runs before the colliders are re-enabled and before Close.
        if (cachedCallbackFunction != null) { cachedCallbackFunction.Invoke(); }

        // The null check skips entries whose object is gone by the time the loop reaches them.
        BoxCollider[] boxColliders = FindObjectsOfType(typeof(BoxCollider)) as BoxCollider[];
        foreach (BoxCollider c in boxColliders) {
            if (c != null) { c.enabled = true; }
        }

        Close();
    }
    private void BuildAbilities() {
        DestroyImmediateChildren(AbilityGrid);

        // Uses the model's own GetAbilities, not the base character's GetAbilities(1) used for the
        // boss scan.
        Ability[] abilities = cachedData.GetAbilities();
        foreach (Ability a in abilities) {
            AddBattleAbilityNode(a);
        }
    }
    /// <summary>
    /// Clones the hidden ability template under its parent and stores the ability id on the node,
    /// which OnAbilityTapped reads back with GetId.
    /// </summary>
    protected void AddBattleAbilityNode(Ability ability) {
        GameObject node = GameObject.Instantiate(AbilityTemplate);
        node.SetActive(true);

        Transform t = node.transform;
        Transform templateTransform = AbilityTemplate.transform;
        t.SetParent(templateTransform.parent);
        t.localPosition = templateTransform.localPosition;
        t.localScale = templateTransform.localScale;

        node.SetId(ability.ID);
        DisplayUtils.SetAbilityIcon(ability, node.GetComponentInChildren<UnityEngine.UI.RawImage>(), false, false);
    }
    #region Button Callbacks
    public void OnAbilityTapped(GameObject obj) {
        SoundManager.ExecuteSoundEvent("ModalMenuClick");

        // The tooltip is built from the node's stored ability id and the model's Power, placed at
        // the tapped node's position.
        Tooltip.ShowAbilityTooltip(obj.GetId(), cachedData.Power, obj.transform.position);
    }
    public void OnContinueTapped() {
        SoundManager.ExecuteSoundEvent("ModalMenuClick");

        // Hiding the button keeps a second tap from starting another close sequence.
        ContinueButton.SetActive(false);
        StartCoroutine(CloseSequence());
    }
    #endregion
}
