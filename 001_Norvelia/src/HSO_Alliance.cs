/*
 * Handles taps on the alliance building in the home scene. What a tap or double tap does depends
 * on two values: whether the account's alliance has a level above zero and whether the player is
 * at level 30 or higher. Members can enter their alliance, eligible non-members can join or create
 * one, and other players only get a teaser on tap. OnInit places the alliance flag model when an
 * alliance exists.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class HSO_Alliance : HomeSceneObject
{
    protected override void OnDoubleTap()
    {
        base.OnDoubleTap();
        // A missing alliance counts as level 0, so a level-30 player with no alliance is offered
        // joining, while a level-29 one gets nothing on double tap.
        int allianceLevel = 0;
        if (Account.Alliance != null)
        {
            allianceLevel = Account.Alliance.Level;
        }
        if (allianceLevel > 0)
        {
            this.EnterAlliance();
        }
        else if (Account.account.PlayerLevel >= 30)
        {
            this.JoinAlliance();
        }
    }
    
    protected override void OnInit()
    {
        base.OnInit();
        if (Account.Alliance == null)
        {
            return;
        }
        // The flag is attached under this object with zero local position and rotation and unit
        // scale, so it sits exactly on the building's pivot.
        GameObject gameObject = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/HomeMenu/alliance_flag", typeof(GameObject))) as GameObject;
        if (gameObject == null)
        {
            Debug.LogError("Failed to load alliance_flag Model");
            return;
        }
        Transform transform = gameObject.transform;
        transform.SetParent(base.transform);
        transform.localPosition = Vector3.zero;
        transform.localEulerAngles = Vector3.zero;
        transform.localScale = Vector3.one;
    }
    
    protected override void OnTap()
    {
        base.OnTap();
        SoundManager.ExecuteSoundEvent("OnTapAlliance");
        LeanTween.punchScale(base.gameObject, 0.05f, 1f);
        int allianceLevel = 0;
        if (Account.Alliance != null)
        {
            allianceLevel = Account.Alliance.Level;
        }
        if (allianceLevel > 0)
        {
            MapObjectContextMenu.Show(HomeSceneManager.ActiveSceneCamera, this.cachedTransform.parent,
                Localization.GetString(LocalizationKeys.iHomeAllianceHeader, new string[0]),
                new Action(this.EnterAlliance), Localization.GetString(LocalizationKeys.iMenuEnter, new string[0]),
                string.Empty, string.Empty, 150f, true);
        }
        else if (Account.account.PlayerLevel >= 30)
        {
            Camera activeSceneCamera = HomeSceneManager.ActiveSceneCamera;
            Transform parent = this.cachedTransform.parent;
            // The dictionary pairs each localized label with the action it should run.
            Dictionary<string, Action> dictionary = new Dictionary<string, Action>();
            dictionary.Add(Localization.GetString(LocalizationKeys.iHUDMenuJoin, new string[0]), new Action(this.JoinAlliance));
            dictionary.Add(Localization.GetString(LocalizationKeys.iHomeAllianceCreate, new string[0]), new Action(this.CreateAlliance));
            MapObjectContextMenu.Show(activeSceneCamera, parent, dictionary,
                Localization.GetString(LocalizationKeys.iSceneActionAlliance, new string[0]),
                string.Empty, string.Empty, 150f, true);
        }
        else
        {
            ModalAlliancesTeaser.Show();
        }
    }
    
    private void CreateAlliance()
    {
        SoundManager.ExecuteSoundEvent("ModalMenuClick");
        AllianceSelectionMenu.Show(true);
    }
    
    private void EnterAlliance()
    {
        SoundManager.ExecuteSoundEvent("ModalMenuClick");
        AllianceMenu.Show(false);
    }
    
    private void JoinAlliance()
    {
        SoundManager.ExecuteSoundEvent("ModalMenuClick");
        AllianceSelectionMenu.Show();
    }
}
