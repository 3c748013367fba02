using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.MightAndMayhem.Client.Models;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shared UI helpers: opacity and fades, icons and banners, UI particles and models, time and
/// currency text. Icons on Images come from the SpriteMap by name; icons on RawImages are textures
/// loaded from Resources under UI/Icons, e.g. item 12 loads UI/Icons/Items/12.
/// </summary>
public static class DisplayUtils
{
    public const string IconPathFormat = "UI/Icons/{0}/{1}";
    public const string ParticlePathFormat = "UI/Particles/{0}";
    public const string EmotePathFormat = "UI/Emotes/E{0}_{1}";
    public const string CharacterModelPathFormat = "Asset Bundles/Characters/C{0}/prefabs/skins/c{0}e{1}s{2}";

    /// <summary>
    /// Set while a pop-up alert (toast) is on screen; CanDisplayModal is false until it clears.
    /// </summary>
    public static bool PopupAlertActive = false;

    /// <summary>
    /// Words hidden by CensorMessage and refused by CensorDisplayName, compared without case.
    /// </summary>
    public static List<string> BlacklistedPhrases = new List<string>();

    /// <summary>
    /// Loading tips shown by GetRandomTip.
    /// </summary>
    static readonly int[] tipIds = new int[] { LocalizationKeys.LOADING_TIP_1, LocalizationKeys.LOADING_TIP_2, LocalizationKeys.LOADING_TIP_3 };

    #region Opacity

    public static void SetAlpha(this Graphic image, float alpha)
    {
        Color c = image.color;
        c.a = alpha;
        image.color = c;
    }

    /// <summary>
    /// Sets the alpha of every UI graphic on the object and below it.
    /// </summary>
    public static void SetUIObjectOpacity(this GameObject obj, float opacity)
    {
        foreach (Graphic g in obj.GetComponentsInChildren<Graphic>(true))
        {
            Color c = g.color;
            c.a = opacity;
            g.color = c;
        }
    }

    /// <summary>
    /// Fades from the current opacity. With disableObject the object is switched off once it has
    /// faded out to 0.
    /// </summary>
    public static void FadeUIObjectOpacity(this GameObject obj, float endOpacity, float duration, bool disableObject = false)
    {
        if (disableObject && endOpacity > 0f)
        {
            obj.SetActive(true);
        }

        LTDescr tween = LeanTween.alpha(obj, endOpacity, duration);

        if (disableObject && endOpacity <= 0f)
        {
            tween.setOnComplete(() => obj.SetActive(false));
        }
    }

    public static void FadeUIObjectOpacity(this GameObject obj, float startOpacity, float endOpacity, float duration, bool disableObject = false)
    {
        SetUIObjectOpacity(obj, startOpacity);
        FadeUIObjectOpacity(obj, endOpacity, duration, disableObject);
    }

    /// <summary>
    /// Waits in real time, so it keeps running while Time.timeScale is 0.
    /// </summary>
    public static IEnumerator WaitForRealSeconds(float seconds)
    {
        float elapsed = 0f;

        while (elapsed < seconds)
        {
            yield return null;
            elapsed += Time.unscaledDeltaTime;
        }
    }

    #endregion

    #region Layout

    public static void SetAnchor(Anchor anchor, RectTransform rect)
    {
        Vector2 point;

        switch (anchor)
        {
            case Anchor.Top:
                point = new Vector2(0.5f, 1f);
                break;
            case Anchor.Bottom:
                point = new Vector2(0.5f, 0f);
                break;
            case Anchor.Right:
                point = new Vector2(1f, 0.5f);
                break;
            case Anchor.BottomLeft:
                point = new Vector2(0f, 0f);
                break;
            case Anchor.BottomRight:
                point = new Vector2(1f, 0f);
                break;
            default:
                point = new Vector2(0.5f, 0.5f);
                break;
        }

        rect.anchorMin = point;
        rect.anchorMax = point;
        rect.pivot = point;
    }

    public static void SetLayerRecursively(this Transform t, string layerName)
    {
        int layer = LayerMask.NameToLayer(layerName);

        foreach (Transform child in t.GetComponentsInChildren<Transform>(true))
        {
            child.gameObject.layer = layer;
        }
    }

    #endregion

    #region Icons

    /// <summary>
    /// Loads the texture into the image; a disabled icon is drawn grey. A fade-in starts the icon
    /// transparent and brings it up over 0.2 s.
    /// </summary>
    static void SetIcon(RawImage target, string folder, string name, bool disabled = false, bool fadeIn = false)
    {
        if (target == null)
        {
            return;
        }

        target.texture = Resources.Load<Texture2D>(string.Format(IconPathFormat, folder, name));

        Color c = disabled ? Color.gray : Color.white;
        c.a = target.color.a;
        target.color = c;

        if (fadeIn)
        {
            SetAlpha(target, 0f);
            LeanTween.alpha(target.gameObject, 1f, 0.2f);
        }
    }

    /// <summary>
    /// An id of 0 or below shows the empty-slot icon.
    /// </summary>
    public static void SetCharacterIcon(int characterId, int evolution, RawImage target, bool disabled = false, bool fadeIn = true)
    {
        SetIcon(target, "Characters", characterId > 0 ? string.Format("{0}_{1}", characterId, evolution) : "Empty", disabled, fadeIn);
    }

    public static void SetCharacterBanner(int characterId, int evolution, RawImage target, bool fadeIn = false)
    {
        SetIcon(target, "CharacterBanners", string.Format("{0}_{1}", characterId, evolution), false, fadeIn);
    }

    public static void SetCharacterRaceIcon(int characterId, RawImage target)
    {
        SetIcon(target, "Races", GameMetadata.Characters[characterId].CharacterRace.ToString());
    }

    public static void SetCharacterSkinIcon(CharacterSkin skin, RawImage target)
    {
        SetIcon(target, "Skins", string.Format("{0}_{1}", skin.IconAtlasID, skin.IconID));
    }

    /// <summary>
    /// An id of 0 or below (the "no item" choice) shows the empty-slot icon.
    /// </summary>
    public static void SetItemIcon(int itemId, RawImage target, bool disabled = false, bool fadeIn = true)
    {
        if (itemId <= 0)
        {
            SetIcon(target, "Items", "Empty", disabled, fadeIn);
            return;
        }

        Item item = GameMetadata.Items[itemId];
        SetIcon(target, "Items", string.Format("{0}_{1}", item.IconAtlasID, item.IconID), disabled, fadeIn);
    }

    /// <summary>
    /// The quality badge of an item, e.g. quality 3 shows the sprite "iQ3".
    /// </summary>
    public static void SetItemQualityIcon(int itemId, Image target)
    {
        target.sprite = SpriteMap.GetSprite(string.Format("iQ{0}", GameMetadata.Items[itemId].Quality));
    }

    public static void SetAbilityIcon(Ability ability, RawImage target, bool disabled = false, bool fadeIn = true)
    {
        SetIcon(target, "Abilities", string.Format("{0}_{1}", ability.IconAtlasID, ability.IconID), disabled, fadeIn);
    }

    public static void SetAbilityIcon(int abilityId, RawImage target, bool disabled = false, bool fadeIn = true)
    {
        SetAbilityIcon(GameMetadata.Abilities[abilityId], target, disabled, fadeIn);
    }

    public static void SetBattleBoostIcon(BattleBoost boost, RawImage target, bool disabled = false, bool fadeIn = true)
    {
        SetAbilityIcon(boost.AbilityID, target, disabled, fadeIn);
    }

    /// <summary>
    /// An id missing from metadata (-1 for none) shows the empty-slot icon.
    /// </summary>
    public static void SetBattleBoostIcon(int boostId, RawImage target, bool disabled = false, bool fadeIn = true)
    {
        if (!GameMetadata.BattleBoosts.ContainsKey(boostId))
        {
            SetIcon(target, "Abilities", "Empty", disabled, fadeIn);
            return;
        }

        SetBattleBoostIcon(GameMetadata.BattleBoosts[boostId], target, disabled, fadeIn);
    }

    /// <summary>
    /// An id missing from metadata (-1 for none) shows the empty flag.
    /// </summary>
    public static void SetBattleFlagIcon(int flagId, RawImage target)
    {
        if (!GameMetadata.BattleFlags.ContainsKey(flagId))
        {
            SetIcon(target, "BattleFlags", "Empty");
            return;
        }

        BattleFlag flag = GameMetadata.BattleFlags[flagId];
        SetIcon(target, "BattleFlags", string.Format("{0}_{1}", flag.IconAtlasID, flag.IconID));
    }

    public static void SetAllianceBoostIcon(AllianceBoost boost, RawImage target)
    {
        SetIcon(target, "AllianceBoosts", string.Format("{0}_{1}", boost.IconAtlasId, boost.IconId));
    }

    /// <summary>
    /// The three flag layers with their tints; a missing tint channel counts as 1.
    /// </summary>
    public static void SetAllianceFlag(AllianceFlagData flag, RawImage primary, RawImage secondary, RawImage tertiary)
    {
        SetAllianceFlagLayer(flag.PrimaryId, flag.PrimaryTint, primary);
        SetAllianceFlagLayer(flag.SecondaryId, flag.SecondaryTint, secondary);
        SetAllianceFlagLayer(flag.TertiaryId, flag.TertiaryTint, tertiary);
    }

    static void SetAllianceFlagLayer(int iconId, float[] tint, RawImage target)
    {
        if (!GameMetadata.AllianceFlagIcons.ContainsKey(iconId))
        {
            return;
        }

        AllianceFlagIcon icon = GameMetadata.AllianceFlagIcons[iconId];
        SetIcon(target, "AllianceFlags", string.Format("{0}_{1}", icon.AtlasId, icon.IconId));

        target.color = new Color(
            tint != null && tint.Length > 0 ? tint[0] : 1f,
            tint != null && tint.Length > 1 ? tint[1] : 1f,
            tint != null && tint.Length > 2 ? tint[2] : 1f,
            tint != null && tint.Length > 3 ? tint[3] : 1f);
    }

    public static void SetRegionBanner(int bannerId, RawImage target, bool fadeIn = true)
    {
        SetIcon(target, "RegionBanners", bannerId.ToString(), false, fadeIn);
    }

    public static void SetCastleIcon(int level, RawImage target)
    {
        SetIcon(target, "Castles", level.ToString());
    }

    public static void SetDraftRankIcon_ByRank(int rank, RawImage target, bool fadeIn = true)
    {
        SetIcon(target, "DraftRanks", rank.ToString(), false, fadeIn);
    }

    public static void SetDraftRankIcon_ByVictories(int victories, RawImage target, bool fadeIn = true)
    {
        SetDraftRankIcon_ByRank(EliteTournament.GetRankNumber(victories), target, fadeIn);
    }

    public static void SetWorldEventRewardIcon(WorldEventReward reward, RawImage target, bool fadeIn = true)
    {
        SetIcon(target, "WorldEventRewards", reward.ToString(), false, fadeIn);
    }

    /// <summary>
    /// The covered reward slot for a difficulty, shown before the reward is revealed.
    /// </summary>
    public static void SetWorldEventRewardCoverIcon(int difficulty, RawImage target, bool fadeIn = true)
    {
        SetIcon(target, "WorldEventRewards", string.Format("Cover{0}", difficulty), false, fadeIn);
    }

    public static void SetRewardIcon(int rewardId, RawImage target, bool disabled = false, bool fadeIn = true)
    {
        SetIcon(target, "Rewards", rewardId.ToString(), disabled, fadeIn);
    }

    public static void SetStatusEffectIcon(StatusEffect effect, Image target)
    {
        target.sprite = SpriteMap.GetSprite(effect.GetIconId());
    }

    public static void SetBattleTextSprite(string icon, Image target)
    {
        target.sprite = SpriteMap.GetSprite(icon);
    }

    public static void SetCurrencyIcon(this Image target, CurrencyTypes currency)
    {
        target.sprite = SpriteMap.GetSprite(string.Format("icon_{0}", currency.ToString().ToLower()));
    }

    public static void SetEmoteIcon(int packageId, int emoteId, Image target)
    {
        target.sprite = SpriteMap.GetSprite(string.Format("iE{0}_{1}", packageId, emoteId));
    }

    /// <summary>
    /// The icon character that the localized texts colour for each currency.
    /// </summary>
    public static string GetCurrencyIcon(CurrencyTypes currency)
    {
        switch (currency)
        {
            case CurrencyTypes.Orbs:
                return LogCharacters.Orb;
            case CurrencyTypes.Gold:
                return LogCharacters.Gold;
            case CurrencyTypes.Gems:
                return LogCharacters.Gem;
            case CurrencyTypes.Dust:
                return LogCharacters.Dust;
            case CurrencyTypes.Tokens:
                return LogCharacters.Token;
            case CurrencyTypes.Trophies:
                return LogCharacters.Trophy;
            default:
                return string.Empty;
        }
    }

    #endregion

    #region Level Up Rewards

    /// <summary>
    /// The first playable character that the given castle level unlocks, or null.
    /// </summary>
    static Character GetLevelUpReward(int level)
    {
        return GameMetadata.Characters.Values.FirstOrDefault(c => c != null && !c.IsNPC && c.StartingLevel == level);
    }

    /// <summary>
    /// Shows the reward of a level in the container's image with its name; for a level without a
    /// reward both stay as they are (ModalPlayerLevelUp fades the container's image in at every
    /// level, so the container stays shown).
    /// </summary>
    public static void SetLevelUpRewardIcon(int level, Transform container, LocalizedText title)
    {
        Character reward = GetLevelUpReward(level);

        if (reward == null)
        {
            return;
        }

        SetCharacterIcon(reward.CharacterID, 1, container.GetComponentInChildren<RawImage>());
        title.SetText(reward.GetName(1));
    }

    public static void ShowLevelUpRewardTooltip(int level, Transform source)
    {
        Character reward = GetLevelUpReward(level);

        if (reward == null)
        {
            return;
        }

        Tooltip.Show(source.position, Localization.GetString(reward.GetRarityDisplayString()), Localization.GetString(reward.GetName(1)), " ", " ");
    }

    #endregion

    #region Particles and Models

    /// <summary>
    /// Places a particle prefab under the parent at its origin. A particle for a modal goes on the
    /// UI layer, which the cameras behind UI images render.
    /// </summary>
    public static Transform AttachParticle(string name, Transform parent, bool isModal = false)
    {
        GameObject prefab = Resources.Load(string.Format(ParticlePathFormat, name), typeof(GameObject)) as GameObject;
        GameObject obj = prefab != null ? UnityEngine.Object.Instantiate(prefab) : new GameObject(name);

        Transform t = obj.transform;
        t.SetParent(parent, false);
        t.localPosition = Vector3.zero;

        if (isModal)
        {
            SetLayerRecursively(t, "UI");
        }

        return t;
    }

    public static RawImage LoadUIParticle(string name, Transform parent)
    {
        return LoadUIParticle(name, parent, Vector3.zero);
    }

    public static RawImage LoadUIParticle(string name, Transform parent, float scale, float alpha)
    {
        return LoadUIParticle(name, parent, Vector3.zero, scale, alpha);
    }

    /// <summary>
    /// Draws a particle prefab on a new image under the parent, at the offset, scale and alpha
    /// given; the particle is rendered through targetCamera or a new one.
    /// </summary>
    public static RawImage LoadUIParticle(string name, Transform parent, Vector3 offset, float scale = 1f, float alpha = 1f, Camera targetCamera = null)
    {
        GameObject imageObj = new GameObject(name);
        RawImage image = imageObj.AddComponent<RawImage>();

        RectTransform rt = image.rectTransform;
        rt.SetParent(parent, false);
        rt.localPosition = offset;
        rt.localScale = Vector3.one * scale;

        SetAlpha(image, alpha);

        GameObject prefab = Resources.Load(string.Format(ParticlePathFormat, name), typeof(GameObject)) as GameObject;

        if (prefab != null)
        {
            image.Render3D(UnityEngine.Object.Instantiate(prefab), targetCamera);
        }

        return image;
    }

    /// <summary>
    /// Loads a character's model for the evolution and skin package (0 counts as 1) and draws it
    /// in the container. overrideScale replaces the uniform scale; with showEvolution the model
    /// plays evolveAnimation.
    /// </summary>
    public static Transform LoadUICharacter(RawImage container, int characterId, int evolution, int skinPackage, float uniformScale, bool showEvolution, string evolveAnimation, Camera targetCamera = null, Vector3? overrideScale = null)
    {
        Character character = GameMetadata.Characters[characterId];
        Evolution evo = character.GetEvolution(evolution);

        string path = string.Format(CharacterModelPathFormat, character.AssetId, evo != null ? evo.AssetId : evolution, skinPackage == 0 ? 1 : skinPackage);
        GameObject prefab = Resources.Load(path, typeof(GameObject)) as GameObject;
        GameObject model = prefab != null ? UnityEngine.Object.Instantiate(prefab) : new GameObject(path);

        container.Render3D(model, targetCamera);

        Transform t = model.transform;
        t.localScale = overrideScale.HasValue ? overrideScale.Value : Vector3.one * uniformScale;

        if (showEvolution)
        {
            Animator animator = model.GetComponentInChildren<Animator>();

            if (animator != null)
            {
                animator.Play(evolveAnimation);
            }
        }

        return t;
    }

    /// <summary>
    /// Replaces what the emote anchor shows with the emote's prefab.
    /// </summary>
    public static void LoadEmote(Transform anchor, int packageId, int emoteId)
    {
        anchor.gameObject.DestroyImmediateChildren();

        GameObject prefab = Resources.Load(string.Format(EmotePathFormat, packageId, emoteId), typeof(GameObject)) as GameObject;

        if (prefab == null)
        {
            return;
        }

        Transform t = UnityEngine.Object.Instantiate(prefab).transform;
        t.SetParent(anchor, false);
        t.localPosition = Vector3.zero;
    }

    #endregion

    #region Text

    /// <summary>
    /// The two largest units of the span, e.g. "2d 5h", "3h 10m" or "45s"; a negative span counts
    /// as zero.
    /// </summary>
    public static string TimespanToLocalizedString(TimeSpan span)
    {
        if (span < TimeSpan.Zero)
        {
            span = TimeSpan.Zero;
        }

        if (span.Days > 0)
        {
            return string.Format("{0}d {1}h", span.Days, span.Hours);
        }

        if (span.Hours > 0)
        {
            return string.Format("{0}h {1}m", span.Hours, span.Minutes);
        }

        if (span.Minutes > 0)
        {
            return string.Format("{0}m {1}s", span.Minutes, span.Seconds);
        }

        return string.Format("{0}s", span.Seconds);
    }

    /// <summary>
    /// Clock form, e.g. 3725 gives "1:02:05" and 125 gives "2:05".
    /// </summary>
    public static string ConvertSecondsToTimeString(int seconds)
    {
        TimeSpan span = TimeSpan.FromSeconds(Math.Max(0, seconds));

        if (span.TotalHours >= 1)
        {
            return string.Format("{0}:{1:00}:{2:00}", (int)span.TotalHours, span.Minutes, span.Seconds);
        }

        return string.Format("{0}:{1:00}", span.Minutes, span.Seconds);
    }

    /// <summary>
    /// Every non-zero unit, e.g. 90061 gives "1d 1h 1m 1s".
    /// </summary>
    public static string ConvertSecondsToLongTimeString(int seconds)
    {
        TimeSpan span = TimeSpan.FromSeconds(Math.Max(0, seconds));
        List<string> parts = new List<string>();

        if (span.Days > 0) parts.Add(span.Days + "d");
        if (span.Hours > 0) parts.Add(span.Hours + "h");
        if (span.Minutes > 0) parts.Add(span.Minutes + "m");
        if (span.Seconds > 0 || parts.Count == 0) parts.Add(span.Seconds + "s");

        return string.Join(" ", parts.ToArray());
    }

    /// <summary>
    /// Each blacklisted phrase is replaced by as many asterisks.
    /// </summary>
    public static string CensorMessage(string message)
    {
        if (string.IsNullOrEmpty(message))
        {
            return message;
        }

        foreach (string phrase in BlacklistedPhrases)
        {
            int index = message.IndexOf(phrase, StringComparison.OrdinalIgnoreCase);

            while (index >= 0)
            {
                message = message.Substring(0, index) + new string('*', phrase.Length) + message.Substring(index + phrase.Length);
                index = message.IndexOf(phrase, index + phrase.Length, StringComparison.OrdinalIgnoreCase);
            }
        }

        return message;
    }

    /// <summary>
    /// Callers refuse a name that comes back changed.
    /// </summary>
    public static string CensorDisplayName(string name)
    {
        return CensorMessage(name);
    }

    public static string GetRandomTip()
    {
        return Localization.GetString(tipIds[MathUtils.GetRandomInt(0, tipIds.Length)]);
    }

    #endregion

    #region Colour

    /// <summary>
    /// A position 0 to 1 along the hue circle at full saturation and brightness: 0 is red, 1/3
    /// green, 2/3 blue, and 1 red again.
    /// </summary>
    public static Color ConvertRatioToColor(float ratio)
    {
        float h = Mathf.Clamp01(ratio) * 6f;
        int sector = (int)Mathf.Floor(h) % 6;
        float f = h - Mathf.Floor(h);

        switch (sector)
        {
            case 0: return new Color(1f, f, 0f);
            case 1: return new Color(1f - f, 1f, 0f);
            case 2: return new Color(0f, 1f, f);
            case 3: return new Color(0f, 1f - f, 1f);
            case 4: return new Color(f, 0f, 1f);
            default: return new Color(1f, 0f, 1f - f);
        }
    }

    /// <summary>
    /// The hue of the colour as a ratio, so ConvertRatioToColor gives the colour back; a grey
    /// gives 0.
    /// </summary>
    public static float ConvertColorToRatio(Color color)
    {
        float max = Mathf.Max(color.r, Mathf.Max(color.g, color.b));
        float min = Mathf.Min(color.r, Mathf.Min(color.g, color.b));
        float delta = max - min;

        if (delta <= 0f)
        {
            return 0f;
        }

        float h;

        if (max == color.r)
        {
            h = (color.g - color.b) / delta;
        }
        else if (max == color.g)
        {
            h = 2f + (color.b - color.r) / delta;
        }
        else
        {
            h = 4f + (color.r - color.g) / delta;
        }

        h /= 6f;

        return h < 0f ? h + 1f : h;
    }

    #endregion

    #region Application

    /// <summary>
    /// True while no pop-up alert and no alert dialog is on screen.
    /// </summary>
    public static bool CanDisplayModal()
    {
        return !PopupAlertActive && ModalAlert.ActiveInstance == null;
    }

    public static void OpenURL(string url)
    {
        Application.OpenURL(url);
    }

    public static void QuitGame()
    {
        Application.Quit();
    }

    #endregion
}
