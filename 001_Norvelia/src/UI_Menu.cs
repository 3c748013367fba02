using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of every menu and modal. Display builds a menu from its prefab by name under a shared root,
/// newest on top; Close takes it down. A transitional menu is a full screen: displaying one closes
/// the transitional menus already open, so a screen never has to close itself before showing the
/// next one.
/// </summary>
public class UI_Menu : MonoBehaviour
{
    /// <summary>
    /// Menu prefabs are loaded from Resources by name, e.g. "ModalAlert" loads
    /// UI/Prefabs/Menus/ModalAlert.
    /// </summary>
    public const string PrefabPathFormat = "UI/Prefabs/Menus/{0}";

    static List<UI_Menu> openMenus = new List<UI_Menu>();
    static Transform menuRoot;

    /// <summary>
    /// Display sets these just before it instantiates the prefab; Awake of the new menu takes them.
    /// </summary>
    static string pendingName;
    static bool pendingTransitional;

    /// <summary>
    /// Debug menus (the console) stay above every menu displayed after them.
    /// </summary>
    protected bool isDebugMenu;

    string menuName;
    bool isTransitionalMenu;
    bool isClosing;

    /// <summary>
    /// With guarded set, a menu that is already open is not displayed a second time.
    /// </summary>
    public static void Display(string name, bool isTransitionalMenu = false, bool guarded = true)
    {
        if (guarded && IsOpen(name))
        {
            return;
        }

        GameObject prefab = Resources.Load(string.Format(PrefabPathFormat, name), typeof(GameObject)) as GameObject;

        if (prefab == null)
        {
            Debug.LogErrorFormat("UI_Menu.Display: no menu prefab named [{0}].", name);
            return;
        }

        if (isTransitionalMenu)
        {
            foreach (UI_Menu menu in openMenus.ToArray())
            {
                if (menu != null && menu.isTransitionalMenu)
                {
                    menu.Close();
                }
            }
        }

        pendingName = name;
        pendingTransitional = isTransitionalMenu;

        GameObject obj = Instantiate(prefab);
        obj.name = name;
        obj.transform.SetParent(GetMenuRoot(), false);

        pendingName = null;
        pendingTransitional = false;

        // Debug menus are moved back above the new menu.
        foreach (UI_Menu menu in openMenus.ToArray())
        {
            if (menu != null && menu.isDebugMenu)
            {
                menu.transform.SetAsLastSibling();
            }
        }
    }

    static bool IsOpen(string name)
    {
        foreach (UI_Menu menu in openMenus)
        {
            if (menu != null && !menu.isClosing && menu.menuName == name)
            {
                return true;
            }
        }

        return false;
    }

    static Transform GetMenuRoot()
    {
        if (menuRoot == null)
        {
            GameObject root = GameObject.Find("Menus");

            if (root == null)
            {
                root = new GameObject("Menus");
                ManagerInit.AddChild(root.transform);
            }

            menuRoot = root.transform;
        }

        return menuRoot;
    }

    protected virtual void Awake()
    {
        // A menu that was not created through Display goes by its object name.
        menuName = pendingName ?? gameObject.name;
        isTransitionalMenu = pendingName != null && pendingTransitional;
        pendingName = null;

        openMenus.Add(this);
    }

    protected virtual void Start()
    {
    }

    protected virtual void Update()
    {
    }

    protected virtual void OnDestroy()
    {
        openMenus.Remove(this);
    }

    /// <summary>
    /// The menu leaves the open list at once; the object itself goes at the end of the frame.
    /// </summary>
    public void Close()
    {
        if (isClosing)
        {
            return;
        }

        isClosing = true;
        openMenus.Remove(this);
        Destroy(gameObject);
    }

    /// <summary>
    /// Moves this menu above the other menus.
    /// </summary>
    protected void BringToFront()
    {
        transform.SetAsLastSibling();
    }

    protected Transform[] GetImmediateChildren(GameObject obj, bool includeInactive = false)
    {
        return obj.GetImmediateChildren(includeInactive).ToArray();
    }

    protected void DestroyImmediateChildren(GameObject obj, bool includeInactive = false)
    {
        obj.DestroyImmediateChildren(includeInactive);
    }

    protected void DestroyImmediateChildren(GameObject obj, List<GameObject> ignoreList, bool includeInactive = false)
    {
        obj.DestroyImmediateChildren(ignoreList, includeInactive);
    }
}
