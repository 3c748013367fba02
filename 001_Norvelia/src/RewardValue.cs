/*
 * Holds a reference to a UI Text used to show a reward value.
 */
using UnityEngine;
using TorlaNex.MightAndMayhem.Client.Models;

public class RewardValue : MonoBehaviour
{
	public UnityEngine.UI.Text value;
}
