using UnityEngine;

/// <summary>
/// Spawns an effect that a character prefab carries with it, at this object's place in the
/// prefab and parented to it, once the character is loaded into a battle.
/// </summary>
public class CharacterEffectLoader : MonoBehaviour
{
    public GameObject EffectPrefab;
    public Vector3 Offset;

    public void Init(CharacterManager source)
    {
        if (EffectPrefab == null)
        {
            return;
        }

        BattleManager.LoadFXNew(EffectPrefab, transform, Offset, true);
    }
}
