/// <summary>
/// Common base for actions; GetString reports the action type name.
/// </summary>
public class CA_BaseAction : CinematicModule
{
    public CineModAction ActionType;

    public CA_BaseAction()
    {
    }

    public override string GetString()
    {
        return (ActionType.ToString());
    }
}
