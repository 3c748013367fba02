/*
 * Destroys its own GameObject when the battle is unloaded, subscribing in Start and unsubscribing
 * on destroy.
 */
using UnityEngine;

public class DestroyOnBattleEnd : MonoBehaviour
{
	void Start()
	{
		BattleEvents.OnBattleUnloaded += OnBattleUnloaded;
	}


	private void OnBattleUnloaded()
	{
		if (gameObject != null)
		{
			Destroy(gameObject);
		}
	}


	public void OnDestroy()
	{
		BattleEvents.OnBattleUnloaded -= OnBattleUnloaded;
	}
}
