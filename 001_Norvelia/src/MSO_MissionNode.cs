/*
 * Shows campaign mission nodes and animates missions that have newly appeared in the account's
 * campaign missions. OnLoad records each mission in Account.MissionStates. Nodes unlocking in the
 * same load share the static staggerIntro, so their animations play one after another. Tapping an
 * unlocked mission sets Account.CurrentMission and offers Battle, which opens CampaignMenu for
 * that mission.
 */
using TorlaNex.MightAndMayhem.Client.Data;
using System;
using System.Collections;
using UnityEngine;
using TorlaNex.MightAndMayhem.Client.Models;

public class MSO_MissionNode : MapSceneObject
{
    protected override void OnLoad()
    {
        base.OnLoad();

        // With no recorded states, nothing is added or animated.
        if (Account.MissionStates == null || Account.MissionStates.Count == 0)
            return;

        // make sure mission dictionary contains mission
        if (!Account.MissionStates.ContainsKey(Id))
            Account.MissionStates.Add(Id, false);

        // if mission is not unlocked and account contains the mission, unlock
        if (!Account.MissionStates[Id] && Account.account.CampaignMissions.Contains(Id))
        {
            Account.MissionStates[Id] = true;
            staggerIntro += 0.3f;
            StartCoroutine(SetUnlocked_Sequence(staggerIntro));
        }
    }

    protected override void OnUnload()
    {
        base.OnUnload();
        staggerIntro = 0f;
    }

    /// <summary>
    /// Shared by every mission node. Each node that unlocks during a load adds 0.3 and waits that
    /// long, so three unlocks wait 0.3, 0.6 and 0.9 seconds. After its 1-second animation each node
    /// subtracts 0.3, and the one that brings the value back to zero (the third, at 1.9 seconds)
    /// taps itself. OnUnload resets it to 0.
    /// </summary>
    static float staggerIntro;
    IEnumerator SetUnlocked_Sequence(float delay)
    {
        // Shrinks the node before its first frame, so it stays nearly invisible until its delayed
        // grow animation starts.
        cachedTransform.localScale = Vector3.one * 0.01f;
        yield return null;

        yield return new WaitForSeconds(delay);

        // Blocks taps while the node grows in and while the final self-tap runs.
        ignoreInputs = true;

        LeanTween.scale(gameObject, Vector3.one, 1f).setEase(LeanTweenType.easeOutBack);
        DisplayUtils.AttachParticle("Map_NodeUnlocked", cachedTransform, false);
        SoundManager.ExecuteSoundEvent("MissionUnlock");

        yield return new WaitForSeconds(1f);

        staggerIntro -= 0.3f;
        if (staggerIntro == 0f)
        {
            OnTap();
        }

        ignoreInputs = false;
    }

    protected override void OnTap()
    {
        base.OnTap();

        SoundManager.ExecuteSoundEvent("ModalMenuClick");

        Mission mission = Account.GetMission(Id);

        if (mission == null)
            return;

        if (!mission.IsUnlocked())
        {
            MapObjectContextMenu.Show(MapSceneManager.ActiveSceneCamera, cachedTransform, null, Localization.GetString(mission.NameId), Localization.GetString(Localization.CommonStrings.Locked));
            return;
        }

        LeanTween.punchScale(gameObject, 0.05f, 1f);
        // Battle reads this value, so it must be set before the menu's button can fire.
        Account.CurrentMission = Id;

        // Context menu
        MapObjectContextMenu.Show(MapSceneManager.ActiveSceneCamera, cachedTransform, Localization.GetString(19), Battle,
            Localization.GetString(mission.NameId), string.Empty, string.Empty);
    }

    protected override void OnDoubleTap()
    {
        base.OnDoubleTap();

        Mission mission = Account.GetMission(Id);

        if (mission == null)
            return;

        if (!mission.IsUnlocked())
            return;

        // Double tap skips the context menu and goes straight to Battle, which uses
        // Account.CurrentMission.
        Battle();
    }

    void Battle()
    {
        SoundManager.ExecuteSoundEvent("ModalMenuClick");
        CampaignMenu.Show(Account.CurrentMission);
    }
}
