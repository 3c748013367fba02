/*
 * Loads numbered tutorial prefabs from Resources by Account.TutorialProgress, parents each under
 * ManagerInit and keeps it across scene loads.
 */
using UnityEngine;
using TorlaNex.MightAndMayhem;
using TorlaNex.MightAndMayhem.Client.Data;

public class Tutorial
{
	public static bool Resume() {
		if (Account.TutorialProgress == 0) {
			Account.TutorialProgress = 1;
			Debug.Log("Tutorial Started");
		}
		return LoadModule(Account.TutorialProgress);
	}

	public static bool Next() {
	    // Progress advances before loading, so it stays advanced even when no prefab exists and
	    // false is returned. Progress 1 becomes 2, which loads Tutorial_2.
	    Account.TutorialProgress++;
	    return LoadModule(Account.TutorialProgress);
	}

	public static bool LoadModule(int moduleId) {
	    GameObject prefab = (GameObject) Resources.Load(string.Format("Tutorial/Modules/Tutorial_{0}", moduleId));
	    if (prefab == null)
	        return false;
	    GameObject instantiated = GameObject.Instantiate(prefab);
	    ManagerInit.AddChild(instantiated.transform);
	    GameObject.DontDestroyOnLoad(instantiated);
        return true;
	}
}
