/*
 * Shows a single tooltip box for items, battle boosts, abilities, status effects and world-event
 * rewards. Each Show* helper builds text from GameMetadata and Localization and passes it to Show.
 * Show writes the position, text and invert flags into static fields and calls Display("Tooltip")
 * only when no ActiveInstance exists. Awake reads those statics, picks the top or bottom layout by
 * screen half, mirrors the box horizontally by screen half, and plays an open animation. After
 * 0.15 s, a new touch or left-click closes the box, and Hide closes it from code.
 */
using TorlaNex.MightAndMayhem.Client.Data;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Tooltip : UI_Menu
{
    /// <summary>
    /// Static handoff from Show to Awake. The instance reads these only in Awake, so they must be
    /// written before Display is called.
    /// </summary>
    public static string _Info;
    public static string _Title;
    public static string _Subtitle;
    public static string _HelperText;
    public static Vector2 _Position;

    /// <summary>
    /// Set in Awake. Show checks it before opening another box, and Hide checks it before closing.
    /// </summary>
    public static Tooltip ActiveInstance;
    /// <summary>
    /// Flip the default vertical and horizontal placement rules in Awake. Only the ItemData
    /// overload of ShowItemTooltip passes non-default values.
    /// </summary>
    static bool _invertY;
    static bool _invertX;

    public RectTransform Container;

    /// <summary>
    /// Two prefab layouts, of which Awake activates exactly one. The Top_* and Bottom_* text fields
    /// must correspond one to one, because the Setup methods swap them as sets.
    /// </summary>
    public RectTransform Top;
    public RectTransform Top_Base;
    public LocalizedText Top_Info;
    public LocalizedText Top_Title;
    public LocalizedText Top_Subtitle;
    public LocalizedText Top_HelperText;

    public RectTransform Bottom;
    public RectTransform Bottom_Base;
    public LocalizedText Bottom_Info;
    public LocalizedText Bottom_Title;
    public LocalizedText Bottom_Subtitle;
    public LocalizedText Bottom_HelperText;

    /// <summary>
    /// Aliases to whichever layout Setup_Top or Setup_Bottom chose. They are null until one of
    /// those runs, so Awake must call a Setup method before using them.
    /// </summary>
    RectTransform Main;
    RectTransform Base;
    LocalizedText Info;
    LocalizedText Title;
    LocalizedText Subtitle;
    LocalizedText HelperText;

    /// <summary>
    /// Gates click-to-close in Update until WaitForAnimation finishes.
    /// </summary>
    bool isReady;

    /// <summary>
    /// Info is the description, title is the name and subtitle is the keyword. Non-negative ids
    /// missing from GameMetadata.Items show nothing.
    /// </summary>
    public static void ShowItemTooltip(int itemId, Vector2 position)
    {
        if (itemId < 0)
        {
            switch (itemId)
            {
                case -1:
                    Show(position, Localization.GetString(2765), Localization.GetString(2759), Localization.GetString(Localization.CommonStrings.Item_Crate), " ");
                    break;
                case -2:
                    Show(position, Localization.GetString(2765), Localization.GetString(2760), Localization.GetString(Localization.CommonStrings.Item_Crate), " ");
                    break;
                case -3:
                    Show(position, Localization.GetString(5202), Localization.GetString(2759), Localization.GetString(5209), " ");
                    break;
                case -4:
                    Show(position, Localization.GetString(5202), Localization.GetString(2760), Localization.GetString(5209), " ");
                    break;
                case -6:
                    Show(position, Localization.GetString(250, LogCharacters.Quality6), Localization.GetString(Localization.CommonStrings.Item_Crate), Localization.GetString(Localization.CommonStrings.Mythic), " ");
                    break;
                // Negative ids with no case of their own land here. For example, -5 or -9 both
                // show the crafted crate text.
                default:
                    Show(position, Localization.GetString(250, LogCharacters.Quality1), Localization.GetString(Localization.CommonStrings.Item_Crate), Localization.GetString(Localization.CommonStrings.Crafted), " ");
                    break;
            }
        }
        else if (GameMetadata.Items.ContainsKey(itemId))
        {
            var temp = new ItemData(itemId);
            var item = GameMetadata.Items[itemId];
            Show(position, temp.GetLocalizedDescription(), temp.GetLocalizedName(), Localization.GetString(item.KeywordId), " ");
        }
    }
    /// <summary>
    /// This is the only item overload that validates its input with logged errors and forwards the
    /// invert flags.
    /// </summary>
    public static void ShowItemTooltip(ItemData itemData, Vector2 position, bool invertY = false, bool invertX = false)
    {
        if (itemData == null)
        {
            Debug.LogErrorFormat("Unable to display tooltip: ItemData is null.");
            return;
        }

        if (!GameMetadata.Items.ContainsKey(itemData.ItemId))
        {
            Debug.LogErrorFormat("Unable to display tooltip: Invalid ItemData. Item Id [{0}] does not exist in Metadata.", itemData.ItemId);
            return;
        }

        // The subtitle puts the keyword and the item level on two lines.
        Show(position,
            itemData.GetLocalizedDescription(),
            itemData.GetLocalizedName(),
            string.Format("{0}\n{1}", Localization.GetString(GameMetadata.Items[itemData.ItemId].KeywordId), itemData.GetHeaderDisplayItemLevel()),
            " ",
            invertY,
            invertX);
    }
    /// <summary>
    /// An unknown boostId shows nothing. The subtitle is the AP cost, so APCost 3 gives "3"
    /// followed by a space and the AP string.
    /// </summary>
    public static void ShowBattleBoostTooltip(int boostId, Vector2 position)
    {
        if (!GameMetadata.BattleBoosts.ContainsKey(boostId))
        {
            return;
        }

        var temp = GameMetadata.BattleBoosts[boostId];
        Show(position,
            Localization.GetString(temp.DescriptionId),
            Localization.GetString(temp.NameId),
            string.Format("{0} {1}", temp.APCost, Localization.GetString(Localization.CommonStrings.AP)),
            " ");
    }
    /// <summary>
    /// Potency is passed to GetDescription, which builds the description. Action abilities show
    /// their AP cost; every other type shows a fixed localized string instead.
    /// </summary>
    public static void ShowAbilityTooltip(int abilityId, float potency, Vector2 position)
    {
        if (!GameMetadata.Abilities.ContainsKey(abilityId))
        {
            return;
        }

        var temp = GameMetadata.Abilities[abilityId];
        Show(position,
            temp.GetDescription(potency),
            Localization.GetString(temp.NameId),
            temp.AbilityType == TorlaNex.MightAndMayhem.Client.Models.AbilityTypes.Action ? string.Format("{0} {1}", temp.APCost, Localization.GetString(Localization.CommonStrings.AP)) : Localization.GetString(2754),
            " ");
    }
    /// <summary>
    /// Type and APCost come from the BattleAbility itself, not from its AbilityData. Only the
    /// description and name come from AbilityData.
    /// </summary>
    public static void ShowBattleAbilityTooltip(BattleAbility ability, Vector2 position)
    {
        if (ability == null || ability.AbilityData == null)
        {
            return;
        }
        Show(position,
            ability.AbilityData.GetDescription(ability.Potency),
            Localization.GetString(ability.AbilityData.NameId),
            ability.Type == TorlaNex.MightAndMayhem.Client.Models.AbilityTypes.Action ? string.Format("{0} {1}", ability.APCost, Localization.GetString(Localization.CommonStrings.AP)) : Localization.GetString(2754),
            " ");


    }
    /// <summary>
    /// The guard requires at least one effect with Data. The title comes from the first effect,
    /// while the description is built from the whole node.
    /// </summary>
    public static void ShowStatusEffectTooltip(BattleStatusEffectNode effectIcon, Vector2 position)
    {
        if (effectIcon == null || effectIcon.effects == null || effectIcon.effects.Count == 0 || effectIcon.effects[0].Data == null)
        {
            return;
        }

        Show(position, TooltipData.GetStatusEffectDescription(effectIcon), Localization.GetString(effectIcon.effects[0].Data.NameId), Localization.GetString(2755), " ");
    }
    /// <summary>
    /// Rewards with no case here show nothing.
    /// </summary>
    public static void ShowWorldEventRewardTooltip(TorlaNex.MightAndMayhem.Client.Data.WorldEventReward reward, Vector2 position)
    {
        switch (reward)
        {
            case WorldEventReward.Boost_Skill_Level4:
                // Only the first match is shown, because the loop breaks after one call, and it
                // follows the dictionary's value enumeration order. If nothing matches
                // CurrentWorldEventId, no tooltip appears.
                var boosts = GameMetadata.BattleBoosts.Values.Where(bb => bb.EventId == GameMetadata.CurrentWorldEventId);
                foreach (var b in boosts)
                {
                    ShowBattleBoostTooltip(b.ID, position);
                    break;
                }
                break;
            // The equipment cases differ only in quality, running from Common = 1 to Eternal = 6.
            case WorldEventReward.Item_Equipment_Common:
                var equipC = GameMetadata.Items.Values.Where(item => item.EventId == GameMetadata.CurrentWorldEventId && item.Quality == 1);
                foreach (var i in equipC)
                {
                    ShowItemTooltip(i.ID, position);
                    break;
                }
                break;
            case WorldEventReward.Item_Equipment_Rare:
                var equipR = GameMetadata.Items.Values.Where(item => item.EventId == GameMetadata.CurrentWorldEventId && item.Quality == 2);
                foreach (var i in equipR)
                {
                    ShowItemTooltip(i.ID, position);
                    break;
                }
                break;
            case WorldEventReward.Item_Equipment_Epic:
                var equipE = GameMetadata.Items.Values.Where(item => item.EventId == GameMetadata.CurrentWorldEventId && item.Quality == 3);
                foreach (var i in equipE)
                {
                    ShowItemTooltip(i.ID, position);
                    break;
                }
                break;
            case WorldEventReward.Item_Equipment_Legendary:
                var equipL = GameMetadata.Items.Values.Where(item => item.EventId == GameMetadata.CurrentWorldEventId && item.Quality == 4);
                foreach (var i in equipL)
                {
                    ShowItemTooltip(i.ID, position);
                    break;
                }
                break;
            case WorldEventReward.Item_Equipment_Mythic:
                var equipM = GameMetadata.Items.Values.Where(item => item.EventId == GameMetadata.CurrentWorldEventId && item.Quality == 5);
                foreach (var i in equipM)
                {
                    ShowItemTooltip(i.ID, position);
                    break;
                }
                break;
            case WorldEventReward.Item_Equipment_Eternal:
                var equipEt = GameMetadata.Items.Values.Where(item => item.EventId == GameMetadata.CurrentWorldEventId && item.Quality == 6);
                foreach (var i in equipEt)
                {
                    ShowItemTooltip(i.ID, position);
                    break;
                }
                break;
            // The remaining cases show fixed localized text, with a single-space subtitle and
            // helper text.
            case WorldEventReward.Boost_UnitBonus:
                Show(position, Localization.GetString(5328), Localization.GetString(4894), " ", " ");
                break;
            case WorldEventReward.Boost_MythicContract:
                Show(position, Localization.GetString(5202), Localization.GetString(5209), " ", " ");
                break;
            case WorldEventReward.Boost_CoinBonus:
                Show(position, Localization.GetString(5330), Localization.GetString(5329), " ", " ");
                break;
            case WorldEventReward.Boost_Morale:
                Show(position, Localization.GetString(5331), Localization.GetString(1028), " ", " ");
                break;
            case WorldEventReward.Boost_DPS:
                Show(position, Localization.GetString(5332), Localization.GetString(1026), " ", " ");
                break;
            case WorldEventReward.Boost_UDamage:
                Show(position, Localization.GetString(5333), Localization.GetString(1027), " ", " ");
                break;
            case WorldEventReward.Item_Bonus_Unit:
                Show(position, Localization.GetString(2765), Localization.GetString(Localization.CommonStrings.Item_Crate), " ", " ");
                break;
            case WorldEventReward.Item_Bonus_Skill:
                Show(position, Localization.GetString(5334), Localization.GetString(4892), " ", " ");
                break;
            case WorldEventReward.Item_Bonus_Equipment:
                Show(position, Localization.GetString(5335), Localization.GetString(5318), " ", " ");
                break;
            case WorldEventReward.Item_Bonus_Mythic:
                Show(position, Localization.GetString(5336), Localization.GetString(5317), " ", " ");
                break;
            case WorldEventReward.Item_Bonus_Eternal:
                Show(position, Localization.GetString(5337), Localization.GetString(4890), " ", " ");
                break;
        }
    }

    /// <summary>
    /// The statics are always overwritten, even when a box is already open. In that case Display is
    /// skipped, and nothing here re-applies the new text to the open box.
    /// </summary>
    public static void Show(Vector2 position, string info, string title = " ", string subtitle = " ", string helperText = " ", bool invertY = false, bool invertX = false)
    {
        _Position = position;
        _Info = info;
        _Title = title;
        _Subtitle = subtitle;
        _HelperText = helperText;
        _invertY = invertY;
        _invertX = invertX;

        if (ActiveInstance != null)
        {
            return;
        }
        Display("Tooltip");

    }
    /// <summary>
    /// Does nothing when no instance is recorded. Otherwise it closes the recorded instance.
    /// </summary>
    public static void Hide()
    {
        if (ActiveInstance == null)
        {
            return;
        }

        ActiveInstance.Close();
    }

    /// <summary>
    /// Reads the statics set by Show, so it depends on Show having run first.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        ActiveInstance = this;
        isReady = false;
        // The container sits at the requested screen point. The layouts below then offset the box
        // from that point.
        Container.position = new Vector3(_Position.x, _Position.y, 0);

        // Chooses the layout by screen half. With a 1080-pixel-high screen, y = 800 gives about
        // 0.74, which selects Top unless invertY is set, in which case it selects Bottom.
        if (_Position.y / Screen.height > 0.5f)
        {
            if (_invertY)
            {
                Setup_Bottom();
            }
            else
            {
                Setup_Top();
            }
        }
        else
        {
            if (_invertY)
            {
                Setup_Top();
            }
            else
            {
                Setup_Bottom();
            }
        }

        Info.SetText(_Info);
        Title.SetText(_Title);
        Subtitle.SetText(_Subtitle);
        HelperText.SetText(_HelperText);

        // The default " " has length 1, so a subtitle left at its default is hidden.
        if (Subtitle.text.text.Length <= 1)
        {
            Subtitle.gameObject.SetActive(false);
        }
        // Without invertX, the box mirrors when the point is in the left half; with it, the box
        // mirrors in the right half. For example, with width 1920 and x = 300, the ratio is about
        // 0.16 < 0.5, so the box mirrors when invertX is false.
        if (_invertX ? _Position.x / Screen.width > 0.5f : _Position.x / Screen.width < 0.5f)
        {
            // Mirroring negates Main's x offset and x scale, and also Base's x scale.
            Main.anchoredPosition = new Vector3(-Main.localPosition.x, Main.localPosition.y);

            Main.localScale = new Vector3(-Main.localScale.x, Main.localScale.y, Main.localScale.z);
            Base.localScale = new Vector3(-Base.localScale.x, Base.localScale.y, Base.localScale.z);

        }
        // The tween target is the scale after mirroring. A mirrored box therefore animates its x
        // scale from 0.5 to a negative value, and y animates from 0.5 to Main's y scale.
        LeanTween.scale(Main.gameObject, Main.localScale, 0.15f)
            .setFrom(new Vector3(0.5f, 0.5f, 1))
            .setEase(LeanTweenType.easeOutBack);
        // The fade (0.1 s) ends before the 0.15 s scale tween.
        DisplayUtils.FadeUIObjectOpacity(Main.gameObject, 0, 1, 0.1f, false);
        // Input is ignored until this finishes.
        StartCoroutine(WaitForAnimation());
    }

    /// <summary>
    /// Setup_Top and Setup_Bottom both deactivate the other layout before re-pointing the aliases.
    /// </summary>
    private void Setup_Top()
    {
        Top.gameObject.SetActive(true);
        Bottom.gameObject.SetActive(false);
        Info = Top_Info;
        Title = Top_Title;
        Subtitle = Top_Subtitle;
        HelperText = Top_HelperText;
        Main = Top;
        Base = Top_Base;
    }
    private void Setup_Bottom()
    {
        Top.gameObject.SetActive(false);
        Bottom.gameObject.SetActive(true);
        Info = Bottom_Info;
        Title = Bottom_Title;
        Subtitle = Bottom_Subtitle;
        HelperText = Bottom_HelperText;
        Main = Bottom;
        Base = Bottom_Base;
    }

    protected override void Update()
    {
        base.Update();

        if (!isReady)
        {
            return;
        }
        // Only a new touch or press closes the box, and this is checked only after isReady is
        // set.
        if (Input.touches.Any(t => t.phase == TouchPhase.Began) || Input.GetMouseButtonDown(0))
        {
            Close();
        }
    }

    /// <summary>
    /// Clears isReady, waits the same 0.15 s as the scale tween, then sets isReady so that Update
    /// can close the box.
    /// </summary>
    IEnumerator WaitForAnimation()
    {
        isReady = false;
        yield return StartCoroutine(DisplayUtils.WaitForRealSeconds(0.15f));
        isReady = true;
    }
}
