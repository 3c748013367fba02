/*
 * Shows the name of a pending alliance applicant and, when pressed, opens the confirmation dialog
 * for that applicant.
 */
using UnityEngine;
using TorlaNex.MightAndMayhem.Client.Data;

public class ChatMenu_PendingAlly : MonoBehaviour {
    public LocalizedText Name;
    private AlliancePendingMemberData member;

    public void Set(AlliancePendingMemberData data) {
        if (data == null) {
            return;
        }

        member = data;
        Name.SetText(member.Name, member.NameLanguageId);
    }

    public void OnPress() {
        // Accounts ranked Member get no dialog; any other rank opens it.
        if (Account.Alliance.Members[Account.AccountID].Rank == AllianceRanks.Member) {
            return;
        }

        ModalConfirmAllianceMembershipRequest.Show(member);
    }
}
