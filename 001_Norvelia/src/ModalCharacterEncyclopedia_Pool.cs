/*
 * Fills a character grid for one pool by cloning a hidden template, adding owned characters first,
 * then locked ones, then unowned ones. Each clone sits under the template's parent, carries its
 * character id and shows the character icon. A clone is dimmed when the character isn't owned and
 * shows a lock image only when locked. Tapping a node reads the id back to show a tooltip.
 */
using UnityEngine;
using UnityEngine.UI;
using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.MightAndMayhem.Client;

public class ModalCharacterEncyclopedia_Pool : MonoBehaviour
{
    public LocalizedText Title;
    public GameObject Grid;
    public GameObject Template;

    /// <summary>
    /// The template stays inactive; only its clones are shown.
    /// </summary>
    void Awake()
    {
        this.Template.SetActive(false);
    }

    public void Init(int poolId)
    {
        this.Title.SetText(string.Empty);

        int[] ownedCharacterIds = Account.GetCharacterPool(CharacterConstraint.OwnedOnly, poolId);
        int[] lockedCharacterIds = Account.GetCharacterPool(CharacterConstraint.LockedOnly, poolId);
        int[] unownedCharacterIds = Account.GetCharacterPool(CharacterConstraint.UnownedOnly, poolId);

        foreach(int c in ownedCharacterIds)
            this.CreateCharacterNode(c, false);

        foreach(int c in lockedCharacterIds)
            this.CreateCharacterNode(c, true);

        foreach(int c in unownedCharacterIds)
            this.CreateCharacterNode(c, false);
    }

    private GameObject CreateCharacterNode(int characterId, bool locked)
    {
        GameObject node = Instantiate(this.Template);
        node.SetActive(true);

        Transform nodeTransform = node.transform;
        Transform templateTransform = this.Template.transform;

        // Sharing the template's parent puts the clones in the template's layout; position and
        // scale are copied from the template.
        nodeTransform.SetParent(templateTransform.parent);
        nodeTransform.localPosition = templateTransform.localPosition;
        nodeTransform.localScale = templateTransform.localScale;
        node.SetId(characterId);

        // Rarity 2 selects icon variant 2; every other rarity uses variant 1.
        DisplayUtils.SetCharacterIcon(characterId,
                                      GameMetadata.Characters[characterId].Rarity == 2 ? 2 : 1,
                                      node.GetComponentInChildren<RawImage>(),
                                      locked,
                                      false);

        // Half alpha for any character not owned, locked ones included.
        if(!Account.HasCharacter(characterId))
            DisplayUtils.SetAlpha(node.GetComponentInChildren<RawImage>(), 0.5f);

        // The first Image found in the node serves as the lock marker.
        node.GetComponentInChildren<Image>().gameObject.SetActive(locked);

        return node;
    }

    public void OnCharacterNodeTapped(GameObject source)
    {
        // The id stored by CreateCharacterNode indexes the character metadata.
        var character = GameMetadata.Characters[source.GetId()];

        Tooltip.Show(source.transform.position, Localization.GetString(character.GetFlavor(1)), Localization.GetString(character.GetName(1)), Localization.GetString(character.GetRarityDisplayString()), " ", false, false);
    }

}
