/*
 * Fills one raid encounter log row: the raid and encounter names and the banner from metadata,
 * plus a result line colored by victory or defeat. The encounter is found from the log's encounter
 * id and the raid from the encounter, so both must exist in their metadata dictionaries.
 */
using TorlaNex.MightAndMayhem.Client.Data;
using UnityEngine;
using UnityEngine.UI;

public class AllianceMenu_RaidEncounterLogNode : MonoBehaviour
{
    public LocalizedText RaidName;
    public LocalizedText EncounterName;
    public LocalizedText Result;
    public RawImage Banner;

    //----------------------------------
    public void Set(AllianceRaidEncounterLogData data)
    {
        AllianceRaidEncounter encounter = GameMetadata.AllianceRaidEncounters[data.EncounterId];
        AllianceRaid raid = GameMetadata.AllianceRaids[encounter.RaidId];

        RaidName.SetText(raid.NameId);
        EncounterName.SetText(encounter.NameId);
        DisplayUtils.SetRegionBanner(encounter.BannerId, Banner);

        // Both branches wrap a localized string in a color tag. Only the color and the string id
        // differ.
        if (data.Victory)
            Result.SetText("<color=#aaffaa>{0}</color>", Localization.GetString(305));
        else
            Result.SetText("<color=#ffaaaa>{0}</color>", Localization.GetString(304));
    }
}
