/*
 * Hides a configured set of objects when one particular character is revived. Init binds that
 * character and subscribes, and OnDestroy unsubscribes.
 */
using System.Collections.Generic;
using UnityEngine;

public class DeactivateOnRevive : MonoBehaviour
{
	[HideInInspector] public CharacterManager Source;
	public List<GameObject> ObjectsToDeactivate = new List<GameObject>();


	public void Init(CharacterManager _Source)
	{
		if (_Source == null)
		{
			Debug.LogError("Null CharacterManager passed in, returning");
			return;
		}

		Source = _Source;

		BattleEvents.OnCharacterRevived += OnCharacterRevived;
	}


	/// <summary>
	/// Every revive event reaches every instance, so events for other characters are ignored;
	/// destroyed or empty list entries are skipped.
	/// </summary>
	public void OnCharacterRevived(CharacterManager _Source)
	{
		if (Source != _Source)
		{
			return;
		}

		foreach (GameObject obj in ObjectsToDeactivate)
		{
			if (obj != null)
			{
				obj.SetActive(false);
			}
		}
	}


	public void OnDestroy()
	{
		BattleEvents.OnCharacterRevived -= OnCharacterRevived;
	}
}
