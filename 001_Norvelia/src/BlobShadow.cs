/*
 * Places and scales a shadow object under an owner's rig every frame. The Create overloads
 * instantiate the Shadow/Shadow resource, copy the target's name, layer, parent and position, and
 * attach or reuse a BlobShadow pointing at the owner. Update sizes the shadow from the bounds of
 * the first SkinnedMeshRenderer and the height of a child named b_Root. The object destroys itself
 * when any of these is missing or, with DestroyOnDeath set, when its owner is reported defeated.
 */
using UnityEngine;

/// <summary>
/// Also runs in the editor, so Update repositions shadows while a scene is being edited.
/// </summary>
[ExecuteInEditMode]
public class BlobShadow : MonoBehaviour
{
	public Transform Owner;
	public bool Ortho;
	public bool DestroyOnDeath;
	
	Transform root;
	/// <summary>
	/// Found lazily by name, and GetComponentsInChildren includes the owner itself. While no b_Root
	/// exists it stays null and the search repeats on each access.
	/// </summary>
	Transform Root {
		get {
			if (root == null && Owner != null) {
				foreach (Transform t in Owner.GetComponentsInChildren<Transform>()) {
					if (t.gameObject.name == "b_Root") {
						root = t;
						break;
					}
				}
			}
			return root;
		}
	}
	
	Transform cachedTransform;
	Transform CachedTransform {
		get {
			if (cachedTransform == null) {
				cachedTransform = transform;
			}
			return cachedTransform;
		}
	}
	
	SkinnedMeshRenderer cachedRenderer;
	/// <summary>
	/// Takes the first SkinnedMeshRenderer found under the owner, if there is one.
	/// </summary>
	SkinnedMeshRenderer Renderer {
		get {
			if (cachedRenderer == null && Owner != null) {
				foreach (SkinnedMeshRenderer smr in Owner.GetComponentsInChildren<SkinnedMeshRenderer>()) {
					cachedRenderer = smr;
					break;
				}
			}
			return cachedRenderer;
		}
	}
	
	public static void Create(Transform target) {
		Create(target, false);
	}
	
	public static void Create(Transform target, bool ortho) {
		GameObject obj = Instantiate(Resources.Load("Shadow/Shadow") as GameObject);
		obj.name = target.gameObject.name + "_BlobShadow";
		Transform trans = obj.transform;
		obj.layer = target.gameObject.layer;
		trans.SetLayerRecursively(LayerMask.LayerToName(target.gameObject.layer));
		trans.parent = target.parent;
		trans.position = target.position;
		BlobShadow bs = obj.GetComponent<BlobShadow>();
		if (bs == null) bs = obj.AddComponent<BlobShadow>();
		bs.Owner = target;
		bs.Ortho = ortho;
	}
	
	public static BlobShadow Create(CharacterManager target, bool destroyOnDeath = false) {
		if (target == null) {
			Debug.LogWarning("Failed to create blob shadow. target is null.");
			return null;
		}
		if (target.GetWorldObject() == null) {
			Debug.LogWarning("Failed to create blob shadow. target.WorldObject is null.");
			return null;
		}
		GameObject obj = Instantiate(Resources.Load("Shadow/Shadow") as GameObject);
		obj.name = target.GetWorldObject().transform.name + "_BlobShadow";
		Transform trans = obj.transform;
		obj.layer = target.GetWorldObject().layer;
		trans.SetLayerRecursively(LayerMask.LayerToName(target.gameObject.layer));
		trans.parent = target.GetWorldObject().transform.parent;
		trans.position = target.GetWorldObject().transform.position;
		BlobShadow bs = obj.GetComponent<BlobShadow>();
		if (bs == null) bs = obj.AddComponent<BlobShadow>();
		bs.Owner = target.GetWorldObject().transform;
		bs.Ortho = false;
		bs.DestroyOnDeath = destroyOnDeath;
		return bs;
	}
	
	void Start() {
		if (this.DestroyOnDeath) {
			BattleEvents.OnClientCharacterDefeated += this.OnDeath;
		}
		// Calls Update once, so the shadow is placed and sized before the first frame.
		Update();
	}
	
	void OnDestroy() {
		if (this.DestroyOnDeath) {
			BattleEvents.OnClientCharacterDefeated -= this.OnDeath;
		}
	}
	
	void Update()
	{
		if (Owner != null && Root != null && Renderer != null) {
			Bounds bounds = Renderer.bounds;
			if (Ortho) {
				CachedTransform.localEulerAngles = new Vector3(320, 180, 0);
				
				// Extents (0.5, 1, 0.3) with a root height of 0 give (20, 40, 12). Since x exceeds
				// z, the final scale is (80, 40, 24).
				Vector3 ext = bounds.extents / (Root.localPosition.y + 1.0f) * 40;
				if (ext.x > ext.z) {
					ext.x *= 4;
					ext.z *= 2;
				} else {
					ext.x *= 8;
					ext.z *= 1;
				}
				
				CachedTransform.localScale = ext;
				
				// A root below -0.5 moves the shadow to (0, -100, 0) rather than under the owner.
				if (Root.position.y < -0.5f) {
					CachedTransform.position = new Vector3(0.0f, -100.0f, 0.0f);
				} else {
					CachedTransform.position = new Vector3(Root.position.x, Owner.position.y, Root.position.z);
				}
			} else {
				// Height counts a quarter as much here, so a root height of 4 halves the scale,
				// where the ortho branch would divide it by 5.
				CachedTransform.localScale = bounds.extents / (Root.localPosition.y * 0.25f + 1.0f) * 40;
				
				if (Root.position.y < -0.5f) {
					CachedTransform.position = new Vector3(0.0f, -100.0f, 0.0f);
				} else {
					CachedTransform.position = new Vector3(Root.position.x, Owner.position.y + 0.05f, Root.position.z);
				}
			}
		} else {
			// A missing owner, root or renderer destroys the shadow object.
			GameObject.Destroy(gameObject);
		}
	}
	
	void OnDeath(CharacterManager character) {
		if (character.GetWorldObject().transform == Owner) {
			GameObject.Destroy(gameObject);
		}
	}
}
