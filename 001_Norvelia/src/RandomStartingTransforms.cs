/*
 * Randomises the object once at Start: each enabled axis gets its own draw from the shared min/max
 * range for offset, rotation or scale, and an attached TrailRenderer can get a random time and
 * widths. Axes left off keep a zero offset, no added rotation and their current scale.
 */
using UnityEngine;

[AddComponentMenu("Custom/Random Starting Transforms")]
public class RandomStartingTransforms : MonoBehaviour {
	
	public bool uniformScale;
	
	//Translation values
	public float translateMin;
	public float translateMax;
	public bool translateX = false;
	public bool translateY = false;
	public bool translateZ = false;
	
	//Rotation values
	public float rotateMin;
	public float rotateMax;
	public bool rotationX = false;
	public bool rotationY = false;
	public bool rotationZ = false;
	
	//Scale values
	public float scaleMin;
	public float scaleMax;
	public bool scaleX = false;
	public bool scaleY = false;
	public bool scaleZ = false;
	
	//Trail Params
	public bool trail = false;
	public float timeMin = 0.5f;
	public float timeMax = 0.5f;
	public float startWidthMin = 0.5f;
	public float startWidthMax = 0.5f;
	public float endWidthMin = 0.1f;
	public float endWidthMax = 0.1f;
	
	
	void Start ()
	{
		// Translation and rotation start at zero and are added to the current values, while scale
		// starts from the current scale and is overwritten per chosen axis.
		Vector3 translation = new Vector3(0,0,0);
		Vector3 rotation = new Vector3(0,0,0);
		Vector3 scale = gameObject.transform.localScale;
		
		if(translateX == true)
		{
			// Float Random.Range includes both ends; with translateMin -1 and translateMax 1, each
			// enabled axis moves by its own value in [-1, 1].
			translation.x = UnityEngine.Random.Range ( translateMin , translateMax );
		}
		if(translateY == true)
		{
			translation.y = UnityEngine.Random.Range ( translateMin , translateMax );
		}
		if(translateZ == true)
		{
			translation.z = UnityEngine.Random.Range ( translateMin , translateMax );
		}
		
		//rotation
		if(rotationX == true)
		{
			rotation.x = UnityEngine.Random.Range ( rotateMin , rotateMax );
		}
		if(rotationY == true)
		{
			rotation.y = UnityEngine.Random.Range ( rotateMin , rotateMax );
		}
		if(rotationZ == true)
		{
			rotation.z = UnityEngine.Random.Range ( rotateMin , rotateMax );
		}
		
		//scale
		if(uniformScale == true)
		{
			// Uniform scale draws once and copies that value to all three axes whatever the
			// scaleX/Y/Z flags say; the per-axis checks below then skip.
			scale.x = UnityEngine.Random.Range ( scaleMin , scaleMax );
			scale.y = scale.x;
			scale.z = scale.x;
		}
		
		
		if ( scaleX == true && uniformScale == false)
		{
			scale.x = UnityEngine.Random.Range ( scaleMin , scaleMax );
		}
		if ( scaleY == true && uniformScale == false)
		{
			scale.y = UnityEngine.Random.Range ( scaleMin , scaleMax );
		}
		if ( scaleZ == true && uniformScale == false)
		{
			scale.z = UnityEngine.Random.Range ( scaleMin , scaleMax );
		}
		
		//apply
		gameObject.transform.localPosition += translation;
		gameObject.transform.eulerAngles += rotation;
		gameObject.transform.localScale = scale;
		
		// Runs only when trail is set and a TrailRenderer exists on this object.
		if(trail == true && gameObject.GetComponent<TrailRenderer>() != null)
		{
			TrailRenderer tempRenderer = gameObject.GetComponent<TrailRenderer>();
			
			tempRenderer.time = UnityEngine.Random.Range ( timeMin , timeMax );
			tempRenderer.startWidth = UnityEngine.Random.Range ( startWidthMin , startWidthMax );
			tempRenderer.endWidth = UnityEngine.Random.Range ( endWidthMin , endWidthMax );
		}
	}
}
