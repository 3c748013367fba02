using TorlaNex.MightAndMayhem.Client.Data;
using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// Class WorldEventMenu_ShopCharacter.
/// </summary>
public class WorldEventMenu_ShopCharacter : MonoBehaviour
{
    /// <summary>
    /// The name
    /// </summary>
    public LocalizedText Name;
    /// <summary>
    /// The price
    /// </summary>
    public LocalizedText Price;
    /// <summary>
    /// The description
    /// </summary>
    public LocalizedText Description;
    /// <summary>
    /// The banner
    /// </summary>
    public RawImage Banner;
    /// <summary>
    /// The sale tag
    /// </summary>
    public GameObject SaleTag;

    /// <summary>
    /// The character identifier
    /// </summary>
    int characterId;

    /// <summary>
    /// Sets the specified c identifier.
    /// </summary>
    /// <param name="cid">The c identifier.</param>
    public void Set(int cid)
    {
        // An unknown ID logs an error and returns before any field changes, so the card keeps its
        // previous contents.
        if (!GameMetadata.Characters.ContainsKey(cid))
        {
            Debug.LogError("iShopCharacter.Set : Invalid Character ID [" + cid + "]");
            return;
        }
        var character = GameMetadata.Characters[cid];
        // The card always shows the first evolution's name and banner, whatever the player owns.
        var evolution = character.GetEvolution(1);
        
        Name.SetText(evolution.NameId);
        // Description is always set to a single space, not to text from the character data.
        Description.SetText(" ");
        DisplayUtils.SetCharacterBanner(character.CharacterID, evolution.EvolutionNumber, Banner);
        // The sale tag depends only on whether a sale of this type exists, not on this character.
        SaleTag.SetActive(!Equals(GameMetadata.GetSaleForSaleType(SaleTypes.HalloweenShopCharacter), null));
        
        // Price always shows zero tokens.
        int tokens = 0;
        Price.SetText("" + tokens);
    }
}
