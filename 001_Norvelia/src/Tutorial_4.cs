/*
 * Waits two frames, hides the battle loading screen, waits two more frames and opens BattleMenu.
 * When the menu's callback fires, the contextual tutorial is marked complete, the tutorial
 * advances and this object is destroyed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TorlaNex.MightAndMayhem.Client.Models;
using TorlaNex.MightAndMayhem.Client.Data;

//MENU
public class Tutorial_4 : MonoBehaviour
{
	// Use this for initialization
	IEnumerator Start()
	{
		yield return null;
		yield return null;

		BattleLoadingScreen.Hide(false);

		yield return null;
		yield return null;

		BattleMenu.Show(() => { OnUpgradeProcessCompleted(); });
	}

	void OnUpgradeProcessCompleted()
	{
		//SEND LOG
		Analytics.LogTiming("Retention", "Time To Complete", "Tutorial - Exit");

		Account.ContextualTutorialCompleted(ContextualTutorials.Yulia_Dragon_Mod_Tutorial);

		Tutorial.Next();

		//Destroy this script
		Destroy(gameObject);
	}
}
