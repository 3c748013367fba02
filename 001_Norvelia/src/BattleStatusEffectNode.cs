/*
 * Shows one status effect icon in battle, grouping the StatusEffect instances added through Init.
 * It reports their combined potency and their highest stack count.
 */
using UnityEngine;
using UnityEngine.UI;

using System.Collections.Generic;

using TorlaNex.MightAndMayhem.Client.Data;

public class BattleStatusEffectNode : MonoBehaviour
{
    public Image seBorder;

    public Image seIcon;

    public LocalizedText seText;

    [HideInInspector]
    public List<StatusEffect> effects = new List<StatusEffect>();

    public void Init(BattleCharacterNode owner, StatusEffect se)
    {
        if (se == null)
        {
            return;
        }

        effects.Add(se);

        DisplayUtils.SetStatusEffectIcon(se, seIcon);

        if (se.Data.IsDispellable)
        {
            // Dispellable effects get a red border if negative and cyan otherwise; non-dispellable
            // ones get yellow.
            seBorder.color = se.Data.IsNegative ? new Color(0.7f, 0.0f, 0.0f) : new Color(0.0f, 0.9f, 1.0f);
        }
        else
        {
            seBorder.color = new Color(0.8f, 0.8f, 0.24f);
        }

        int totalStacks = GetStacks();
        // The label appears only above one stack; a single space blanks it.
        seText.SetText(totalStacks > 1 ? totalStacks.ToString() : " ");
    }

    public int GetTotalPotency(bool multiplyByStacks = false)
    {
        int total = 0;

        foreach (StatusEffect effect in effects)
        {
            // Each potency is floored before summing. For example, potencies 2.7 and 1.5 with 3
            // and 1 stacks give 2*3 + 1*1 = 7 when multiplied.
            total += (Mathf.FloorToInt(effect.Data.Potency) * (multiplyByStacks ? effect.Data.Stacks : 1));
        }

        return total;
    }

    public int GetStacks()
    {
        // Returns the largest stack count of any effect, not their sum; with no effects it is 0.
        int highestStacks = 0;

        foreach (StatusEffect effect in effects)
        {
            if (effect.Data.Stacks > highestStacks)
            {
                highestStacks = effect.Data.Stacks;
            }
        }

        return highestStacks;
    }
}
