/*
 * A tap shows a context menu titled from the WorldEvents metadata entry for this node's Id.
 * Confirming it, or double-tapping, opens WorldEventMenu.
 */
using TorlaNex.MightAndMayhem.Client.Data;

public class MSO_WorldEventNode : MapSceneObject
{
    protected override void OnLoad()
    {
        base.OnLoad();
    }

    protected override void OnTap()
    {
        base.OnTap();

        SoundManager.ExecuteSoundEvent("ModalMenuClick");

        LeanTween.punchScale(gameObject, 0.05f, 1f);

        WorldEvent evt = GameMetadata.WorldEvents[Id];

        // Context menu
        MapObjectContextMenu.Show(MapSceneManager.ActiveSceneCamera, cachedTransform, Localization.GetString(3348), Enter,
            Localization.GetString(evt.TitleId), Localization.GetString(3382));
    }

    protected override void OnDoubleTap()
    {
        base.OnDoubleTap();
        Enter();
    }

    private void Enter()
    {
        SoundManager.ExecuteSoundEvent("ModalMenuClick");
        WorldEventMenu.Show();
    }
}
