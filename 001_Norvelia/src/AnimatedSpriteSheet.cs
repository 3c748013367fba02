/*
 * Plays a sprite-sheet animation by moving the texture offset of one material on this object's
 * Renderer every frame. The material array is fetched again each frame. Only the entry at
 * MaterialNumber changes: the elapsed time picks a tile, and that tile sets the offset and,
 * optionally, the scale of the main and glow textures.
 */
using UnityEngine;
	[AddComponentMenu("Custom/Animated Sprite Sheet")]
	public class AnimatedSpriteSheet: MonoBehaviour{
		public int uvAnimationTileX = 30;
		public int uvAnimationTileY = 1;
		public bool Cropping = true;
		public bool GlowMap = false;
		
		public float framesPerSecond = 10.0f;
		public int MaterialNumber = 0;
		public bool sharedMaterial = false;
		
		private Material[] _Mat;
		
		void Awake(){
			if(sharedMaterial) {
				_Mat = gameObject.GetComponent<Renderer>().sharedMaterials ;
			} else {
				_Mat = gameObject.GetComponent<Renderer>().materials;
			}
			Update();
		}
		
		void Update(){
		if(sharedMaterial)	{
				_Mat = gameObject.GetComponent<Renderer>().sharedMaterials ;
			} else {
				_Mat = gameObject.GetComponent<Renderer>().materials;
			}
			for (var i=0; i<_Mat.Length;i++) {
				if(i == MaterialNumber) {
					int index = (int)(Time.time * framesPerSecond);
					// The frame index wraps over the tile count. For example, a 30x1 sheet at 10
					// fps with Time.time 3.5 gives 35 % 30 = 5, so uIndex is 5 and offset.x is
					// 5/30.
					index = index % (uvAnimationTileX * uvAnimationTileY);
					
					var size = new Vector2 (1.0f / uvAnimationTileX, 1.0f / uvAnimationTileY);
					var uIndex = index % uvAnimationTileX;
					var vIndex = index / uvAnimationTileX;
					// Rows are counted from the top, so V is flipped. With a single row, size.y is
					// 1 and offset.y is 1 - 1 - 0 = 0.
					var offset = new Vector2 (uIndex * size.x, 1.0f - size.y - vIndex * size.y);
					
					_Mat[i].SetTextureOffset ("_MainTex", offset);
					if(Cropping) {
						_Mat[i].SetTextureScale("_MainTex", size);
					}
					if(GlowMap) {
						_Mat[i].SetTextureOffset ("_Illum", offset);
						if(Cropping) {
							_Mat[i].SetTextureScale("_Illum", size);
						}
					}				
					
				}
			}
			
		}
	}
