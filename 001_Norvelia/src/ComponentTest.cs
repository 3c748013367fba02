/*
 * A MonoBehaviour whose Start method does nothing.
 */
using UnityEngine;

public class ComponentTest : MonoBehaviour 
{
	void Start () 
	{
		
	}
}
