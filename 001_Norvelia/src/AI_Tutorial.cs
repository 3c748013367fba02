/*
 * Tutorial AI that adds nothing, keeping AI_Smart's scoring and choice.
 */
using UnityEngine;
using TorlaNex.MightAndMayhem.Client.Models;
using TorlaNex.MightAndMayhem.Client.Models.BattleSystem;

public class AI_Tutorial: AI_Smart
{
	public AI_Tutorial()
	{
	}
}
