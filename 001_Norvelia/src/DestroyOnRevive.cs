/*
 * Destroys its own GameObject when the character it sits under is revived. Start finds that
 * character by walking up to the nearest ancestor with an AnimController, then matches that
 * ancestor against each CharacterManager's world object by instance id.
 */
using UnityEngine;

public class DestroyOnRevive : MonoBehaviour
{
	private CharacterManager source;


	private void Start()
	{
		//	First we need to search up the hierarchy for the object with the AnimController
		GameObject rootFxObject = null;
		// GetComponentsInParent lists this object first and then its ancestors going upward, so
		// the break keeps the nearest AnimController.
		Transform[] parentList = GetComponentsInParent<Transform>();
		foreach(Transform item in parentList)
		{
			AnimController animController = item.GetComponent<AnimController>();
			if(animController != null)
			{
				rootFxObject = item.gameObject;
				break;
			}
		}

		if(rootFxObject != null)
		{
			//	Search the Battle Manager for the actual character
			foreach(CharacterManager charManager in BattleManager.Instance.CharacterManagers)
			{
				if(charManager.GetWorldObject() == null)
				{
					continue;
				}

				if(charManager.GetWorldObject().GetInstanceID() == rootFxObject.GetInstanceID())
				{
					source = charManager;
					break;
				}
			}
		}

		// It subscribes even when no character matched; source then stays null and revive events
		// do nothing.
		BattleEvents.OnCharacterRevived += OnCharacterRevived;
	}


	private void OnCharacterRevived(CharacterManager revived)
	{
		if (source == null)
		{
			return;
		}

		if (revived == source)
		{
			if (gameObject != null)
			{
				Destroy(gameObject);
			}
		}
	}


	public void OnDestroy()
	{
		BattleEvents.OnCharacterRevived -= OnCharacterRevived;
	}
}
