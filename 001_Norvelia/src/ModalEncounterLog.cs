/*
 * Displays the log of one alliance raid encounter: raid and encounter names, difficulty, duration,
 * outcome, banner, and a ranked bar for each contribution. Show caches the data statically and
 * displays the menu. Awake reads that cache once, fills the header, then builds the rows.
 * Contributions from ids not in the alliance's member list are pooled into one unnamed row. Every
 * bar is scaled against the largest value among all rows, pool included. CreateContributionLog
 * clones a hidden template row and fills its children by object name.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using TorlaNex.MightAndMayhem.Client;
using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.MightAndMayhem.Client.Models;
using TorlaNex.MightAndMayhem.Client.Models.BattleSystem;

public class ModalEncounterLog : UI_Menu {

    public GameObject LogTemplate;
    public Image EncounterTypeIcon;
    public RawImage Banner;

    public LocalizedText RaidName;
    public LocalizedText EncounterName;
    public LocalizedText Difficulty;
    public LocalizedText CompletionTime;
    public LocalizedText Status;

    private static AllianceRaidEncounterLogData cachedData;

    public static ModalEncounterLog ActiveInstance;

    public static void Show(AllianceRaidEncounterLogData data) {
        // Stored before the instance check, so a Show while a log is open replaces the data, but
        // the open log keeps what it drew, since only Awake reads it.
        cachedData = data;
        if (ActiveInstance != null)
            return;
        Display("ModalEncounterLog");
    }

    public static void Hide() {
        if (ActiveInstance == null)
            return;
        ActiveInstance.Close();
    }

    protected override void Awake() {
        base.Awake();

        // Without data or a loaded member list there is nothing to rank, so the menu closes itself
        // before recording an instance.
        if (cachedData == null || Account.Alliance == null || Account.Alliance.Members == null) {
            Close();
            return;
        }

        ActiveInstance = this;

        // The template stays hidden; only its clones appear as rows.
        this.LogTemplate.SetActive(false);

        var encounterData = GameMetadata.AllianceRaidEncounters[cachedData.EncounterId];
        var raidData = GameMetadata.AllianceRaids[encounterData.RaidId];
        this.RaidName.SetText(raidData.NameId);
        this.EncounterName.SetText(encounterData.NameId);
        this.Status.SetText(cachedData.Victory ? 305 : 304);
        this.CompletionTime.SetText(DisplayUtils.TimespanToLocalizedString(cachedData.EndTime - cachedData.StartTime));
        // Only difficulties 1 to 3 have a label; any other value leaves the text unchanged.
        switch (cachedData.Difficulty) {
            case 1: this.Difficulty.SetText(298); break;
            case 2: this.Difficulty.SetText(299); break;
            case 3: this.Difficulty.SetText(300); break;
        }
        DisplayUtils.SetRegionBanner(encounterData.BannerId, this.Banner, false);

        switch (encounterData.BattleType) {
            case BattleTypes.RaidHordeBattle:
                this.EncounterTypeIcon.sprite = SpriteMap.GetSprite("icon_horde_flat");
                break;
            case BattleTypes.RaidBossBattle:
                this.EncounterTypeIcon.sprite = SpriteMap.GetSprite("icon_boss_flat");
                break;
        }

        // Totals for ids missing from Account.Alliance.Members, shown together as one pooled row.
        float unknownMemberContribution = 0f;
        int unknownMemberRevives = 0;
        var activeMemberIds = new List<int>();
        foreach (var memberId in cachedData.MemberContributions.Keys) {
            if (Account.Alliance.Members.ContainsKey(memberId))
                activeMemberIds.Add(memberId);
            else
                unknownMemberContribution += cachedData.MemberContributions[memberId];
        }
        if (cachedData.MemberRevives != null) {
            foreach (var memberId in cachedData.MemberRevives.Keys) {
                if (Account.Alliance.Members.ContainsKey(memberId))
                    continue;
                unknownMemberRevives += cachedData.MemberRevives[memberId];
            }
        }
        // Comparing y to x sorts contributions from highest to lowest, so index 0 becomes rank 1.
        activeMemberIds.Sort((x, y) => {
            return cachedData.MemberContributions[y].CompareTo(cachedData.MemberContributions[x]);
        });

        // Seeding with the pooled value lets the pool row set the scale too. Example: members at
        // 200 and 50 and a pool of 100 give a maximum of 200 and bars of 1.0, 0.25 and 0.5.
        float maxContribution = unknownMemberContribution;
        foreach (var id in activeMemberIds) {
            if (cachedData.MemberContributions[id] > maxContribution)
                maxContribution = cachedData.MemberContributions[id];
        }

        // When every contribution is zero, no row is built at all, which also avoids dividing by
        // zero.
        if (maxContribution > 0f) {
            var contributionDivisor = 1f / maxContribution;

            for (int i = 0; i < activeMemberIds.Count; ++i) {
                int revives = 0;
                if (cachedData.MemberRevives != null) {
                    if (cachedData.MemberRevives.ContainsKey(activeMemberIds[i]))
                        revives = cachedData.MemberRevives[activeMemberIds[i]];
                }
                CreateContributionLog(i + 1, activeMemberIds[i], revives, cachedData.MemberContributions[activeMemberIds[i]] * contributionDivisor);
            }

            // The pooled row ranks last, whatever its size, and uses id 0; when that id is not a
            // member, the row gets text 31 as its name and its battle flag is hidden.
            if (unknownMemberRevives > 0 || unknownMemberContribution > 0f)
                CreateContributionLog(activeMemberIds.Count + 1, 0, unknownMemberRevives, unknownMemberContribution * contributionDivisor);
        }
    }

    /// <summary>
    /// Clones the template under the same parent with the template's local position and scale, then
    /// fills child components matched by their GameObject names, and returns the new row's
    /// transform.
    /// </summary>
    Transform CreateContributionLog(int rank, int memberId, int revives, float contribution) {
        var displayObject = GameObject.Instantiate(this.LogTemplate);
        displayObject.SetActive(true);

        var displayTransform = displayObject.transform;
        var templateTransform = this.LogTemplate.transform;
        displayTransform.SetParent(templateTransform.parent);
        displayTransform.localPosition = templateTransform.localPosition;
        displayTransform.localScale = templateTransform.localScale;

        var texts = displayObject.GetComponentsInChildren<LocalizedText>();
        foreach (var txt in texts) {
            switch (txt.name) {
                case "Rank":
                    // Formats the rank with a trailing period, e.g. rank 3 shows "3.".
                    txt.SetText("{0}.", 0, rank);
                    break;
                case "PlayerName":
                    if (Account.Alliance.Members.ContainsKey(memberId))
                        txt.SetText(Account.Alliance.Members[memberId].Name, Account.Alliance.Members[memberId].NameLanguageId);
                    else
                        txt.SetText(31);
                    break;
            }
        }
        var images = displayObject.GetComponentsInChildren<RawImage>();
        foreach (var img in images) {
            switch (img.name) {
                case "BattleFlag":
                    if (Account.Alliance.Members.ContainsKey(memberId))
                        DisplayUtils.SetBattleFlagIcon(Account.Alliance.Members.ContainsKey(memberId) ? Account.Alliance.Members[memberId].BattleFlag : 16, img);
                    else
                        img.gameObject.SetActive(false);
                    break;
            }
        }
        var barImages = displayObject.GetComponentsInChildren<Image>();
        foreach (var img in barImages) {
            switch (img.name) {
                case "Bar":
                    // contribution is a 0-to-1 fraction of the maximum, so only the bar's x scale
                    // changes with it.
                    img.rectTransform.localScale = new Vector3(contribution, 1f, 1f);
                    break;
            }
        }

        return displayTransform;

    }

    public void OnCloseTapped() {
        Close();
    }
}
