/// <summary>
/// Shows a modal with a single info text. Show caches the text and callback in statics for Awake to
/// read and does nothing while an instance is active. The close tap runs the callback, then closes.
/// </summary>
public class ModalPlaceholder : UI_Menu
{
public LocalizedText Info;

private static string _info;
private static System.Action _completionCallback;

private static ModalPlaceholder ActiveInstance;

public static void Show (string info, System.Action completionCallback)
{
if (ActiveInstance != null)
return;

_info = info;
_completionCallback = completionCallback;

Display("ModalPlaceholder");
}

public static void Hide ()
{
if (ActiveInstance == null)
return;

ActiveInstance.Close();
}

protected override void Awake ()
{
base.Awake();

ActiveInstance = this;

Info.SetText(_info);
}

public void OnCloseTapped ()
{
if (_completionCallback != null)
_completionCallback();

Close();
}
}
