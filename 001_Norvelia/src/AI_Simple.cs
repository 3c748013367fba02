using UnityEngine;
using TorlaNex.MightAndMayhem.Client.Models.BattleSystem;
using System.Collections.Generic;

/// <summary>
/// Derived from AI_Base, this is the most basic lightwieght AI.
///
/// The AI will execute a random option from the pool of positive scored
/// </summary>
public class AI_Simple : AI_Smart {

    /// <summary>
    /// Find the best option to execute and execute it.
    /// </summary>
    public override void PerformLogic() {
        if (Options == null || Options.Count < 1) {
            BattleManager.RequestEndRound();
            return;
        }

        BattleOption bestOption = null;
        List<BattleOption> viableOptions = new List<BattleOption>();

        for (int i = 0; i < Options.Count; i++) {
            BattleOption option = Options[i];

            if (option == null) {
                continue;
            }
            if (option.Score <= 0) {
                continue;
            }
            // Boost options are skipped when boosts are off or TeamId is above zero.
            if (option.SourceId == System.Guid.Empty && (!UseBattleBoosts || TeamId > 0)) {
                continue;
            }

            viableOptions.Add(option);

            // With more than 2 options the pool stops at half the count, e.g. 4 viable out of 9,
            // since 9 / 2 rounds down to 4.
            if (Options.Count > 2 && viableOptions.Count >= (Options.Count / 2)) {
                break;
            }
        }

        if (viableOptions.Count == 0) {
            BattleManager.RequestEndRound();
            return;
        }

        // Picks an index in 0..Count-1 evenly from the pool.
        bestOption = viableOptions[Mathf.FloorToInt(BattleManager.Instance.GetRandomFloat() * viableOptions.Count)];

        this.ExecuteOption(bestOption);
    }
}
