/*
 * Keeps a UI element over a world-space target by projecting the target through Camera.main every
 * frame. Once the target is destroyed, it hides and detaches itself.
 */
using UnityEngine;

public class UnitHUD : MonoBehaviour {
		
		private Transform cachedTransform;
		private Transform targetTransform;
		private Vector3 targetOffset;

		private bool targetSet = false;
	
		public void SetTarget (Transform target) {
			SetTarget(target, Vector3.zero);
		}

		public void SetTarget (Transform target, Vector3 offset) {
			if (target == null)
				return;
			cachedTransform = this.transform;
			targetTransform = target;
			targetOffset = offset;
			targetSet = true;
		}		
		
		// Update is called once per frame
		void Update () {
			if (!targetSet)
				return;
			
			if (targetTransform == null) {
				this.gameObject.SetActive(false);
				transform.SetParent(null);
				return;
			}

			Vector2 screenSpaceOffset = RectTransformUtility.WorldToScreenPoint(Camera.main, targetTransform.position);
			// The offset is added after projection, so it is in screen units.
			cachedTransform.position = new Vector3(screenSpaceOffset.x, screenSpaceOffset.y, cachedTransform.position.z) + targetOffset;
		}

		void OnDisable () {
			// Only the UnitHUD component is destroyed, not its GameObject.
			if (targetSet && targetTransform == null)
				GameObject.Destroy(this);
		}
}
