/*
 * On each enable, optionally hands this transform to BattleSceneLoader.AddChild as an effect, then
 * zeroes the chosen axes of its world position.
 */
using UnityEngine;

public class MoveToOrigin : MonoBehaviour {
	
	public bool unparent = false;
	
	public bool moveX = false;
	public bool moveY = false;
	public bool moveZ = false;
	
	
	void OnEnable()
	{
		if(unparent == true)
		{
			BattleSceneLoader.AddChild(transform, BattleSceneLoader.BattleObjectTypes.Effects);
		}
		
		// Axes are set on world position, so they read zero whatever parent the object ends up
		// under.
		if(moveX == true)
		{
			transform.position = new Vector3(0,transform.position.y,transform.position.z);
		}
		if(moveY == true)
		{
			transform.position = new Vector3(transform.position.x,0,transform.position.z);
		}
		if(moveZ == true)
		{
			transform.position = new Vector3(transform.position.x,transform.position.y,0);
		}
	}
}
