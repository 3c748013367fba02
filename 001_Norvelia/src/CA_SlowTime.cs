/// <summary>
/// Multiplies the game time scale by Amount for Duration through TimeManager on activation, doing
/// nothing if the module has no Source.
/// </summary>
public class CA_SlowTime : CA_BaseAction
{
    public float Duration;
    public float Amount;

    public CA_SlowTime()
        : base()
    {
    }

    public override void OnLoad()
    {
        base.OnLoad();

        ActionType = CineModAction.SlowTime;
    }

    public override void OnActivate()
    {
        base.OnActivate();

        if (Source == null)
        {
            return;
        }

        TimeManager.MultiplyTimescale(Amount, Duration);
    }
}
