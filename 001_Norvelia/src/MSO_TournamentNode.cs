/*
 * Offers the arena from this node, and adds a tournament option in the tap menu for players at
 * level 50 or above.
 */
using System;
using System.Collections.Generic;

public class MSO_TournamentNode : MapSceneObject
{
    protected override void OnTap()
    {
        base.OnTap();

        SoundManager.ExecuteSoundEvent("ModalMenuClick");

        LeanTween.punchScale(gameObject, 0.05f, 1f);

        // Context menu

        var options = new Dictionary<string, Action>();
        options.Add(Localization.GetString(286), EnterArena);

        if (Account.account.PlayerLevel >= 50)
            options.Add(Localization.GetString(292), EnterTournament);

        MapObjectContextMenu.Show(MapSceneManager.ActiveSceneCamera, cachedTransform, options, Localization.GetString(285), string.Empty, string.Empty);
    }

    protected override void OnDoubleTap()
    {
        base.OnDoubleTap();

        // Players at level 50 or above have two choices, so double tap only shortcuts to the arena
        // below that level.
        if (Account.account.PlayerLevel >= 50)
            return;

        EnterArena();
    }

    private void EnterTournament()
    {
        SoundManager.ExecuteSoundEvent("ModalMenuClick");
        DraftBattleMenu.Show();
    }

    private void EnterArena()
    {
        SoundManager.ExecuteSoundEvent("ModalMenuClick");
        MultiplayerMenu.Show();
    }
}
