/*
 * Treats a press and release within 20 pixels as a tap: it hides the character tooltip and, when
 * inputs are accepted and the local account's team is active, deselects everything.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class BattleDeselector : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    Vector2 pos;
    public void OnPointerDown(PointerEventData eventData)
    {
        pos = eventData.position;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (Vector2.Distance(pos, eventData.position) > 20) return;
        BattleCharacterTooltip.Hide();
        if (!BattleHUD.IgnorePlayerInputs && BattleSystem.CurrentBattle.BattleData.ActiveTeamId == Account.AccountID) BattleManager.DeselectAll();
            
    }
}
