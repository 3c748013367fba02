/*
 * Opens a one-off map chest on tap: an effect plays, then after 0.7 seconds the account is told to
 * open it and the node is destroyed.
 */
using System.Collections;
using UnityEngine;

public class MSO_MapChestNode : MapSceneObject
{
    private bool opened;

    protected override void OnTap()
    {
        base.OnTap();

        if (opened)
            return;

        // Set before the coroutine starts, so taps during the wait cannot open the chest twice.
        opened = true;
        StartCoroutine(OpenMapChest());
    }

    IEnumerator OpenMapChest()
    {
        LeanTween.punchScale(gameObject, 1f, 1f);
        DisplayUtils.AttachParticle("Menu_Map_Open", transform, false);

        yield return new WaitForSeconds(0.7f);

        Account.OpenMapChest(Id == 1);
        Destroy(gameObject);
    }
}
