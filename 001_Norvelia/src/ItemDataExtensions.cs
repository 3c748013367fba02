/*
 * Turns an ItemData's id and level into display strings by looking the item up in
 * GameMetadata.Items and passing text ids to Localization.GetString. The description path also
 * resolves the item's ability and scales the first effect of that ability by the item's level.
 * When the level is above zero, those figures are wrapped in a color tag. The level helpers show
 * ItemLevel + 1, switching to a star or a different localized string at level 10 or above. The
 * methods share no state beyond the static metadata tables.
 */
#region Using Statements

using TorlaNex.MightAndMayhem.Client.Data;
using UnityEngine;

#endregion Using Statements

/// <summary>
/// Represents item data extensions.
/// </summary>
public static class ItemDataExtensions
{
    #region Methods

    /// <summary>
    /// Gets the localized name of the specified item data.
    /// </summary>
    /// <param name="itemData">
    /// The item data.
    /// </param>
    /// <returns>
    /// The localized name.
    /// </returns>
    public static string GetLocalizedName(this ItemData itemData)
    {
        if (itemData == null)
            return string.Empty;
        // An item id missing from the metadata yields an empty string instead of reaching the
        // dictionary indexer below.
        if (!GameMetadata.Items.ContainsKey(itemData.ItemId))
            return string.Empty;
        Item item = GameMetadata.Items[itemData.ItemId];
        return Localization.GetString(item.NameId);
    }

    /// <summary>
    /// Gets the localized description of the specified item data.
    /// </summary>
    /// <param name="itemData">
    /// The item data.
    /// </param>
    /// <returns>
    /// The localized description.
    /// </returns>
    public static string GetLocalizedDescription(this ItemData itemData)
    {
        if (itemData == null)
            return string.Empty;
        if (!GameMetadata.Items.ContainsKey(itemData.ItemId))
            return string.Empty;
        Item item = GameMetadata.Items[itemData.ItemId];
        // An item whose ability id is not in the metadata gets an empty description rather than an
        // unscaled one.
        if (!GameMetadata.Abilities.ContainsKey(item.AbilityId))
            return string.Empty;
        Ability ability = GameMetadata.Abilities[item.AbilityId];
        // At level 0 the numbers are shown plain; any positive level highlights them with
        // levelStarColor.
        bool showLevel = itemData.ItemLevel > 0;
        string levelStarColor = "<color=#66ff99>";

        // The branches run from all three modifiers down to one, and only the first match is used.
        // The arguments always keep the order base value, multiplier, chance, leaving out those
        // whose modifier is not positive. This order must match the placeholders in the localized
        // description text.
        if (item.BaseValueModifier > 0 && item.MultiplierModifier > 0 && item.ChanceModifier > 0)
        {
            // The base value grows linearly: base 10, modifier 2, level 3 gives 16. Multiplier and
            // chance are fractions turned into whole percents: 0.5 + 0.05 × 3 = 0.65, times 100,
            // floored to 65.
            return Localization.GetString(item.DescriptionId,
                string.Format("{0}{1}{2}", showLevel ? levelStarColor : string.Empty, GameMetadata.AbilityEffects[ability.Effects[0]].BaseValue + item.BaseValueModifier * itemData.ItemLevel, showLevel ? "</color>" : string.Empty),
                string.Format("{0}{1}{2}", showLevel ? levelStarColor : string.Empty, Mathf.FloorToInt((GameMetadata.AbilityEffects[ability.Effects[0]].Multiplier + item.MultiplierModifier * itemData.ItemLevel) * 100), showLevel ? "</color>" : string.Empty),
                string.Format("{0}{1}{2}", showLevel ? levelStarColor : string.Empty, Mathf.FloorToInt((GameMetadata.AbilityEffects[ability.Effects[0]].Chance + item.ChanceModifier * itemData.ItemLevel) * 100), showLevel ? "</color>" : string.Empty));
        }
        else if (item.BaseValueModifier > 0 && item.MultiplierModifier > 0)
        {
            return Localization.GetString(item.DescriptionId,
                string.Format("{0}{1}{2}", showLevel ? levelStarColor : string.Empty, GameMetadata.AbilityEffects[ability.Effects[0]].BaseValue + item.BaseValueModifier * itemData.ItemLevel, showLevel ? "</color>" : string.Empty),
                string.Format("{0}{1}{2}", showLevel ? levelStarColor : string.Empty, Mathf.FloorToInt((GameMetadata.AbilityEffects[ability.Effects[0]].Multiplier + item.MultiplierModifier * itemData.ItemLevel) * 100), showLevel ? "</color>" : string.Empty));
        }
        else if (item.BaseValueModifier > 0 && item.ChanceModifier > 0)
        {
            return Localization.GetString(item.DescriptionId,
                string.Format("{0}{1}{2}", showLevel ? levelStarColor : string.Empty, GameMetadata.AbilityEffects[ability.Effects[0]].BaseValue + item.BaseValueModifier * itemData.ItemLevel, showLevel ? "</color>" : string.Empty),
                string.Format("{0}{1}{2}", showLevel ? levelStarColor : string.Empty, Mathf.FloorToInt((GameMetadata.AbilityEffects[ability.Effects[0]].Chance + item.ChanceModifier * itemData.ItemLevel) * 100), showLevel ? "</color>" : string.Empty));
        }
        else if (item.MultiplierModifier > 0 && item.ChanceModifier > 0)
        {
            return Localization.GetString(item.DescriptionId,
                string.Format("{0}{1}{2}", showLevel ? levelStarColor : string.Empty, Mathf.FloorToInt((GameMetadata.AbilityEffects[ability.Effects[0]].Multiplier + item.MultiplierModifier * itemData.ItemLevel) * 100), showLevel ? "</color>" : string.Empty),
                string.Format("{0}{1}{2}", showLevel ? levelStarColor : string.Empty, Mathf.FloorToInt((GameMetadata.AbilityEffects[ability.Effects[0]].Chance + item.ChanceModifier * itemData.ItemLevel) * 100), showLevel ? "</color>" : string.Empty));
        }
        else if (item.BaseValueModifier > 0)
        {
            // Unlike every other branch, this one passes the bare number, with no color tags, even
            // when showLevel is true.
            return Localization.GetString(item.DescriptionId, GameMetadata.AbilityEffects[ability.Effects[0]].BaseValue + item.BaseValueModifier * itemData.ItemLevel);
        }
        else if (item.MultiplierModifier > 0)
        {
            // The multiplier is floored to a whole percent, like in the combined branches above.
            return Localization.GetString(item.DescriptionId,
                string.Format("{0}{1}{2}", showLevel ? levelStarColor : string.Empty, Mathf.FloorToInt((GameMetadata.AbilityEffects[ability.Effects[0]].Multiplier + item.MultiplierModifier * itemData.ItemLevel) * 100), showLevel ? "</color>" : string.Empty));
        }
        else if (item.ChanceModifier > 0)
        {
            // The chance is floored to a whole percent, like in the combined branches above.
            return Localization.GetString(item.DescriptionId,
                string.Format("{0}{1}{2}", showLevel ? levelStarColor : string.Empty, Mathf.FloorToInt((GameMetadata.AbilityEffects[ability.Effects[0]].Chance + item.ChanceModifier * itemData.ItemLevel) * 100), showLevel ? "</color>" : string.Empty));
        }

        // Items with no positive modifier get their description text with no arguments.
        return Localization.GetString(item.DescriptionId);
    }

    /// <summary>
    /// Gets the icon display item level of the specified item data.
    /// </summary>
    /// <param name="itemData">
    /// The item data.
    /// </param>
    /// <returns>
    /// The displayed level, or a filled star at the maximum level.
    /// </returns>
    public static string GetIconDisplayItemLevel(this ItemData itemData)
    {
        if (itemData == null) return string.Empty;
        // Level 0 shows nothing on the icon, so only upgraded items carry a label.
        if (itemData.ItemLevel == 0) return string.Empty;
        // The stored level is shown one higher: level 3 displays "4". Any level of 10 or more
        // shows the filled star instead of a number.
        return itemData.ItemLevel >= 10 ? LogCharacters.StarFilled : (itemData.ItemLevel + 1).ToString();
    }

    /// <summary>
    /// Gets the display item level.
    /// </summary>
    /// <param name="itemData">
    /// The item data.
    /// </param>
    /// <returns>
    /// The display item level.
    /// </returns>
    public static string GetHeaderDisplayItemLevel(this ItemData itemData)
    {
        // A null item returns a single space, not an empty string like the other methods.
        if (itemData == null) return " ";
        // A level of 10 or more, or an item of quality 6, uses string 5178. Otherwise string 202
        // is formatted with ItemLevel + 1.
        return itemData.ItemLevel >= 10 || GameMetadata.Items[itemData.ItemId].Quality == 6 ? Localization.GetString(5178) : Localization.GetString(202, itemData.ItemLevel + 1);
    }

    #endregion Methods
}
