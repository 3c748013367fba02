/*
 * On start, calls FirstTime only when CampaignDifficulty is 1 and the Camp_Q1 contextual tutorial
 * has not been completed.
 */
using UnityEngine;
using TorlaNex.MightAndMayhem;
using TorlaNex.MightAndMayhem.Client.Data;

public class Z1_Watchtower : MonoBehaviour
{
	void Start()
	{
		if (Account.account.CampaignDifficulty == 1 && !Account.ContextualTutorialHasCompleted(ContextualTutorials.Camp_Q1))
		{
			FirstTime();
		}
	}
	
	void FirstTime() {
	}
	
	void FirstTime_2() {
	}
}
