using UnityEngine;

/// <summary>
/// Keeps a character turned toward its focus target, on the ground plane, until the focus is
/// cleared. Cinematic actions skip it when ignoreForAbilities is set.
/// </summary>
public class CharacterFocusController : MonoBehaviour
{
    public bool ignoreForAbilities;

    private Transform focusTarget;

    public void FocusOnCharacter(CharacterManager character)
    {
        if (character == null || character.GetWorldObject() == null)
        {
            SetFocusTarget(null);
            return;
        }

        SetFocusTarget(character.GetWorldObject().transform);
    }

    /// <summary>
    /// null clears the focus; the character then keeps the facing it has.
    /// </summary>
    public void SetFocusTarget(Transform target)
    {
        focusTarget = target;
    }

    private void LateUpdate()
    {
        if (focusTarget == null)
        {
            return;
        }

        transform.LookAt(new Vector3(focusTarget.position.x, transform.position.y, focusTarget.position.z));
    }
}
