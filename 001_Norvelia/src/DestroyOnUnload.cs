/*
 * Destroys its own GameObject when the character given to Init is unloaded; without a call to Init
 * there is no subscription.
 */
using UnityEngine;

public class DestroyOnUnload : MonoBehaviour
{
	private CharacterManager source;
	
	public void Init(CharacterManager character)
	{
		source = character;
		BattleEvents.OnCharacterUnloaded += OnCharacterUnloaded;
	}

	private void OnCharacterUnloaded(CharacterManager unloaded)
	{
		if (source == null)
		{
			return;
		}

		if (unloaded != source)
		{
			return;
		}

		// Unity's overloaded equality reports a destroyed component as null, so a handler still
		// attached after destruction returns here.
		if (this == null)
		{
			return;
		}

		if (gameObject == null)
		{
			return;
		}

		Destroy(gameObject);
	}


	public void OnDestroy()
	{
		BattleEvents.OnCharacterUnloaded -= OnCharacterUnloaded;
	}
}
