/*
 * Keeps the first started Preview as a static instance and, on request, appends one text line per
 * account character with its name, character ID and two asset IDs.
 */
using System.Collections.Generic;
using UnityEngine;
using TorlaNex.MightAndMayhem.Client.Data;

public class Preview : MonoBehaviour
{
    public bool PreviewModeOn = false;
    public List<string> characters = new List<string>();
	public Preview()
	{
	}
    static Preview instance = null;
    public void Start() {
        // Later Preview components never replace the shared instance.
        if(instance == null)
        {
            instance = this;
        }
    }
    public static void PopulateCharacters()
    {
        foreach(CharacterData character in Account.account.CHaracters)
        {
            instance.characters.Add(character.GetName()+"   ID = "+character.CharacterId+" AssetBundleID = "+ character.GetMetadata().AssetId+" AssetID = "+character.GetEvolution().AssetId);
        }
    }
}
