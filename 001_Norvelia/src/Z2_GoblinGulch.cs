/*
 * A MonoBehaviour whose Start method runs no statements.
 */
using UnityEngine;
using TorlaNex.MightAndMayhem;

public class Z2_GoblinGulch : MonoBehaviour
{
	void Start()
	{
	}
}
