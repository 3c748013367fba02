/*
 * On Awake, copies a stored lightmap index and scale-offset onto each listed renderer, restoring
 * saved lightmap assignments; an empty list or a null renderer is skipped.
 */
using UnityEngine;

public class PrefabLightmapData : MonoBehaviour
{
	[System.Serializable]
	struct RendererInfo
	{
		public Renderer renderer;
		public int lightmapIndex;
		public Vector4 lightmapOffsetScale;
	}
	
	[SerializeField]
	RendererInfo[] renderInfo;

	void Awake()
	{
		if (renderInfo == null || renderInfo.Length == 0)
			return;

		foreach (var info in renderInfo)
		{
			if (info.renderer == null)
				continue;
			
			info.renderer.lightmapIndex = info.lightmapIndex;
			info.renderer.lightmapScaleOffset = info.lightmapOffsetScale;
		}
	}
}
