/// <summary>
/// Shakes the battle camera by Amount for Duration through BattleCamera when activated; does
/// nothing if the module has no Source character.
/// </summary>
public class CA_CameraShake : CA_BaseAction
{
    public float Duration;
    public float Amount;

    public CA_CameraShake() : base()
    {
    }

    public override void OnLoad()
    {
        base.OnLoad();

        ActionType = CineModAction.CameraShake;
    }

    public override void OnActivate()
    {
        base.OnActivate();

        if (Source == null)
        {
            return;
        }

        BattleCamera.ShakeCamera(Amount, Duration);
    }
}
