/// <summary>
/// Blocking prompt telling the player to update the app.
/// </summary>
public class OutdatedAppMenu : UI_Menu
{
    // Instance
    public static OutdatedAppMenu ActiveInstance = null;

    // Menu functions
    public static void Show()
    {
        // Prevent two duplicate instances
        if (ActiveInstance != null)
        {
            return;
        }

        Display("OutdatedAppMenu", true);
    }
    public static void Hide()
    {
        // Do not close a non-existing instance
        if (ActiveInstance == null)
        {
            return;
        }

        ActiveInstance.Close();
    }

    // Lifetime
    protected override void Awake()
    {
        base.Awake();

        ActiveInstance = this;
    }

    // Callbacks
    public void OnDownloadTapped()
    {
        DisplayUtils.OpenURL("http://www.game-portal.example/redirect/googleplay.php");
    }
}
