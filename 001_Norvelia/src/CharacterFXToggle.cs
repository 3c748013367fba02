/*
 * On start, chooses between two sets of effect objects by whether BattleManager.Instance exists.
 * Menu effects are active only when it is null, and battle effects only when it is not. Null
 * arrays and null entries are skipped.
 */
using UnityEngine;

public class CharacterFXToggle : MonoBehaviour
{

    public GameObject[] MenuFX;
    public GameObject[] BattleFX;

    // Use this for initialization
    void Start()
    {

        if (MenuFX != null && MenuFX.Length > 0)
        {
            foreach (var fx in MenuFX)
            {
                if (fx == null)
                    continue;

                fx.SetActive(BattleManager.Instance == null);
            }
        }
        if (BattleFX != null && BattleFX.Length > 0)
        {
            foreach (var fx in BattleFX)
            {
                if (fx == null)
                    continue;

                fx.SetActive(BattleManager.Instance != null);
            }
        }
    }
}
