/*
 * Fills one row of the alliance member transaction ranking: name, rank, gem and gold totals,
 * battle flag, and an optional highlighted background. When the data or the alliance member list
 * is missing, the row destroys its own object instead of showing.
 */
using TorlaNex.MightAndMayhem.Client.Data;
using UnityEngine;
using UnityEngine.UI;

public class AllianceMenu_AllianceTransactionItemNode : MonoBehaviour
{
    public LocalizedText Name;
    public LocalizedText Rank;
    public LocalizedText Gems;
    public LocalizedText Gold;

    public RawImage Flag;
    public Image Background;

    //----------------------------------
    public void Set(AllianceMemberTransactionTotal data, bool highlight = false)
    {
        if (data == null || Account.Alliance == null || Account.Alliance.Members == null)
        {
            Destroy(this.gameObject);
            return;
        }

        // The member is looked up by the account id carried in the transaction total.
        AllianceMemberData member = Account.Alliance.Members[data.AccountId];
        
        Name.SetText(member.Name, member.NameLanguageId);
        Rank.SetText("{0}.", 0, data.Rank);
        // Totals above zero get one color, and zero or negative totals get the other.
        Gems.SetText("<color=#{0}>{1}</color>", data.Gems > 0 ? "aaffaaff" : "ffaaaaff", data.Gems.ToString());
        Gold.SetText("<color=#{0}>{1}</color>", data.Gold > 0 ? "aaffaaff" : "ffaaaaff", data.Gold.ToString());

        DisplayUtils.SetBattleFlagIcon(member.BattleFlag, Flag);
        // A highlighted row gets a background alpha of 0.1; every other row is fully transparent.
        DisplayUtils.SetAlpha(Background, highlight ? 0.1f : 0f);
    }
}
