/*
 * Shows zone nodes on the battle map. OnLoad records each zone in Account.ZoneStates, and the
 * first time a zone reports itself unlocked it plays a grow-in animation with input blocked.
 * Tapping an EVENTS zone opens ModalNewZone. Other zones show a locked menu, or when unlocked they
 * set Account.CurrentZone and offer Explore, which switches the map to zone mode and rebuilds it.
 * Double tap follows the same paths but explores without a menu.
 */
using TorlaNex.MightAndMayhem.Client.Data;
using System.Collections;
using UnityEngine;

public class MSO_ZoneNode : MapSceneObject
{
    protected override void OnLoad()
    {
        base.OnLoad();

        // With no recorded states, nothing is added or animated.
        if (Account.ZoneStates == null || Account.ZoneStates.Count == 0)
            return;

        // make sure zone dictionary contains zone
        if (!Account.ZoneStates.ContainsKey(Id))
            Account.ZoneStates.Add(Id, false);

        // if zone is not unlocked and the zone is unlocked, unlock
        if (!Account.ZoneStates[Id] && Account.GetZone(Id).IsUnlocked())
        {
            // Storing true means later loads using the same ZoneStates skip the animation.
            Account.ZoneStates[Id] = true;
            StartCoroutine(SetUnlocked_Sequence());
        }
    }

    IEnumerator SetUnlocked_Sequence()
    {
        // Unlike mission nodes, there is no stagger here: every zone unlocked in one load animates
        // at the same time.
        ignoreInputs = true;

        cachedTransform.localScale = Vector3.one * 0.01f;

        LeanTween.scale(gameObject, Vector3.one, 1f).setEase(LeanTweenType.easeOutBack);
        DisplayUtils.AttachParticle("Map_NodeUnlocked", cachedTransform, false);
        SoundManager.ExecuteSoundEvent("MissionUnlock");

        yield return new WaitForSeconds(1f);

        ignoreInputs = false;
    }

    protected override void OnTap()
    {
        base.OnTap();

        SoundManager.ExecuteSoundEvent("ModalMenuClick");

        LeanTween.punchScale(gameObject, 0.05f, 1f);

        Zone zone = Account.GetZone(Id);

        if (zone == null)
            return;

        // EVENTS zones skip the unlock check entirely, on both tap and double tap.
        if (zone.MapType == MapTypes.EVENTS)
        {
            ModalNewZone.Show(Id, null, true);
        }
        else
        {
            if (zone.IsUnlocked())
            {
                // Stored before the menu opens, because Explore relies on the current zone already
                // being set.
                Account.CurrentZone = Id;

                // Context menu
                MapObjectContextMenu.Show(MapSceneManager.ActiveSceneCamera, cachedTransform, Localization.GetString(283), Explore,
                    Localization.GetString(zone.NameId), string.Empty, string.Empty);
            }
            else
            {
                MapObjectContextMenu.Show(MapSceneManager.ActiveSceneCamera, cachedTransform, null, Localization.GetString(zone.NameId), Localization.GetString(Localization.CommonStrings.Locked));
            }
        }
    }

    protected override void OnDoubleTap()
    {
        base.OnDoubleTap();

        Zone zone = Account.GetZone(Id);

        if (zone == null)
            return;

        if (zone.MapType == MapTypes.EVENTS)
        {
            ModalNewZone.Show(Id, null, true);
        }
        else
        {
            if (zone.IsUnlocked())
            {
                Account.CurrentZone = Id;
                Explore();
            }
            else
                MapObjectContextMenu.Show(MapSceneManager.ActiveSceneCamera, cachedTransform, null, Localization.GetString(zone.NameId), Localization.GetString(Localization.CommonStrings.Locked));
        }
    }
    void Explore()
    {
        SoundManager.ExecuteSoundEvent("ModalMenuClick");

        // The mode change only takes visible effect through the rebuild, which is skipped when no
        // BattleMapMenu is open.
        Account.CurrentMapMode = Account.MapModes.ZONE;

        if (BattleMapMenu.ActiveInstance != null)
            BattleMapMenu.ActiveInstance.RebuildMap();
    }
}
