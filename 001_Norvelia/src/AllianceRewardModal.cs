using System;
using TorlaNex.MightAndMayhem.Client.Data;

/// <summary>
/// Presents an alliance reward: its chest first, then its crates; the completion callback runs
/// once both are dismissed. An empty chest or crate set is skipped.
/// </summary>
public static class AllianceRewardModal
{
    public static void Show(AllianceRewardDataModel reward, Action completionCallback)
    {
        ModalChest.Show(reward.Chest, true, () => ModalReceivedCrates.Show(reward.Crates, completionCallback));
    }
}
