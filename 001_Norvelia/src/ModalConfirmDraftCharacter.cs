/*
 * Shows a confirmation modal with the stats, banner and abilities of one character before it is
 * drafted, and runs a caller's callback only if the player chooses it. Show stores the character
 * id and callback in static fields that Awake reads when the menu is created, so they must be set
 * before Display. Awake builds a CharacterData at the tournament's default level, fills the
 * labels, clones one ability icon per ability from a hidden template, and starts the open
 * animation. Taps are ignored until isReady is set at the end of that animation. When success is
 * true, the close animation calls the callback before Close.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using TorlaNex.MightAndMayhem.Client.Data;

public class ModalConfirmDraftCharacter : UI_Menu
{
    public LocalizedText   Name;
    public LocalizedText   Flavor;
    public LocalizedText   LevelText;
    public LocalizedText   HealthText;
    public LocalizedText   PowerText;
    public RawImage        Banner;
    public RawImage        RaceIcon;
    public Image           Background;
    public Image           Modal;
    public GameObject      Content;
    public GameObject      AbilityGrid;
    public GameObject      AbilityTemplate;

    public static ModalConfirmDraftCharacter ActiveInstance;
    static int cachedCharacterId;
    static System.Action cachedCompletionHandler;

    CharacterData cachedCharacterData;

    bool isReady = false;

    public static void Show(int characterId, System.Action completionHandler)
    {
        if (ActiveInstance != null) return;

        cachedCharacterId = characterId;
        cachedCompletionHandler = completionHandler;

        UI_Menu.Display("ModalConfirmDraftCharacter", false);
    }

    public static void Hide()
    {
        if (ActiveInstance == null) return;
        ActiveInstance.Close();
    }

    protected override void Awake()
    {
        base.Awake();

        ActiveInstance = this;

        isReady = false;

        // The template stays hidden; only the clones made in BuildAbilities are shown.
        AbilityTemplate.SetActive(false);

        Character character = GameMetadata.Characters[cachedCharacterId];
        // The third argument is 1 for elite characters and 3 otherwise; the evolution, name,
        // health, power and abilities shown below all come from this object.
        cachedCharacterData = new CharacterData(cachedCharacterId, EliteTournament.DefaultCharacterLevel, character.IsElite ? 1 : 3);
        Evolution evolution = cachedCharacterData.GetEvolution();

        Name.SetText(cachedCharacterData.GetName());
        Flavor.SetText(evolution.FlavorId);
        // Levels above 100 display as "?" instead of the number.
        LevelText.SetText(cachedCharacterData.Level <= 100 ? cachedCharacterData.Level.ToString() : "?");
        HealthText.SetText(cachedCharacterData.GetHealth().ToString());
        PowerText.SetText(cachedCharacterData.GetPower().ToString());

        DisplayUtils.SetCharacterRaceIcon(cachedCharacterData.CharacterId, RaceIcon);
        DisplayUtils.SetCharacterBanner(cachedCharacterData.CharacterId, cachedCharacterData.Evolution, Banner, true);

        DisplayUtils.SetAlpha(Background, 0.0f);
        DisplayUtils.SetAlpha(Modal, 0.0f);
        Content.transform.localPosition = Vector3.up * Screen.height * 2f;

        BuildAbilities(cachedCharacterData.GetAbilities());

        StartCoroutine(OpenSequence());
    }

    void BuildAbilities(Ability[] abilities)
    {
        // Clears earlier clones before adding new ones.
        DestroyImmediateChildren(AbilityGrid, false);

        foreach (Ability a in abilities)
        {
            var item = Instantiate(AbilityTemplate);
            item.SetActive(true);

            Transform t = item.transform;
            Transform template_t = AbilityTemplate.transform;

            // Each clone is placed under the template's parent, with its local position and scale
            // copied from the template.
            t.SetParent(template_t.parent);
            t.localPosition = template_t.localPosition;
            t.localScale = template_t.localScale;
            DisplayUtils.SetAbilityIcon(a, item.GetComponentInChildren<RawImage>(), false, false);

            // The ability id stored here is what OnAbilityTapped reads back with GetId to pick the
            // tooltip.
            item.SetId(a.ID);
            item.SetSid("ability");
        }
    }

    IEnumerator OpenSequence()
    {
        isReady = false;

        // The background fades to full opacity and the modal panel to 0.75, and the content slides
        // in from 0.2s, so taps are accepted after about 0.5s.
        LeanTween.alpha(Background.gameObject, 1.0f, 0.25f);
        LeanTween.alpha(Modal.gameObject, 0.75f, 0.25f);
        yield return new WaitForSeconds(0.2f);
        LeanTween.moveLocal(Content, Vector3.zero, 0.3f).setEase(LeanTweenType.easeOutQuad);
        yield return new WaitForSeconds(0.3f);

        isReady = true;
    }

    IEnumerator CloseSequence(bool success)
    {
        isReady = false;

        LeanTween.moveLocal(Content, Vector3.up * Screen.height * -2f, 0.3f).setEase(LeanTweenType.easeInQuad);
        yield return new WaitForSeconds(0.2f);
        LeanTween.alpha(Background.gameObject, 0.0f, 0.25f);
        LeanTween.alpha(Modal.gameObject, 0.0f, 0.25f);
        yield return new WaitForSeconds(0.3f);

        // Choose passes true and Cancel passes false, so only choosing runs the stored callback;
        // it runs after the closing animation and before the menu closes.
        if (success)
        {
            if (cachedCompletionHandler != null)
            {
                cachedCompletionHandler();
            }
        }

        Close();
    }


    public void OnAbilityTapped(GameObject obj)
    {
        if (!isReady) return;
        SoundManager.ExecuteSoundEvent("ModalMenuClick");

        // The tooltip uses the power of the character shown here and the tapped icon's world
        // position.
        Tooltip.ShowAbilityTooltip(obj.GetId(), cachedCharacterData.GetPower(), obj.transform.position);
    }

    public void OnCancelTapped()
    {
        if (!isReady) return;
        SoundManager.ExecuteSoundEvent("ModalMenuClick");

        StartCoroutine(CloseSequence(false));
    }

    public void OnChooseTapped()
    {
        if (!isReady) return;
        SoundManager.ExecuteSoundEvent("ModalMenuClick");

        StartCoroutine(CloseSequence(true));
    }
}
