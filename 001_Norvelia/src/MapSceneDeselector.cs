/*
 * A click on this object dismisses any selected map object and hides the map context menu.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using TorlaNex.MightAndMayhem;
using TorlaNex.MightAndMayhem.Client;
using TorlaNex.MightAndMayhem.Client.Data;

public class MapSceneDeselector : MonoBehaviour, IPointerClickHandler
{
    public void OnPointerClick(PointerEventData eventData)
    {
        MapSceneObject.DismissAll();
    }
}
