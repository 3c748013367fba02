/*
 * Holds, on the most recently awakened instance, a table of replacement fonts for each language.
 * Callers pass their original font, and its name decides the role: a name containing "Header",
 * "Copy" or "Decal" selects the matching slot. Missing fonts are loaded once from Resources under
 * "Fonts/" and cached in the table entry.
 */
using UnityEngine;

public class LocalizationSetter : MonoBehaviour
{
	private static LocalizationSetter instance;

	public FontReplacement[] fontReplacements;

	private void Awake()
	{
		instance = this;
	}

	/// <summary>
	/// The first pass returns a cached font for the matching language and role. If the font is not
	/// cached yet, it loads the font into the entry and calls itself again with loop + 1. The loop
	/// &lt; 2 limit means a resource that never loads ends with a warning and returns the original
	/// font. When there is no instance, the original font is returned without a warning. Names are
	/// checked for "Header" first, so a name containing both "Header" and "Copy" is treated as a
	/// header.
	/// </summary>
	public static Font GetReplacementFont(Font originalFont, int languageId, int loop = 0)
	{
		if (instance != null)
		{
			FontReplacement fr = null;
			foreach (FontReplacement r in instance.fontReplacements)
			{
				if (r.language == languageId)
				{
					if (originalFont.name.Contains("Header"))
					{
						if (r.headerData != null)
						{
							return r.headerData;
						}
						else
						{
							fr = r;
							break;
						}
					}
					else if (originalFont.name.Contains("Copy"))
					{
						if (r.copyData != null)
						{
							return r.copyData;
						}
						else
						{
							fr = r;
							break;
						}
					}
					else if (originalFont.name.Contains("Decal"))
					{
						if (r.decalData != null)
						{
							return r.decalData;
						}
						else
						{
							fr = r;
							break;
						}
					}
				}
			}
			if (fr != null && loop < 2)
			{
				if (originalFont.name.Contains("Header"))
				{
					if (fr.headerData == null)
					{
						fr.headerData = (Font)Resources.Load(string.Format("Fonts/{0}", fr.header), typeof(Font));
					}
				}
				else if (originalFont.name.Contains("Copy"))
				{
					if (fr.copyData == null)
					{
						fr.copyData = (Font)Resources.Load(string.Format("Fonts/{0}", fr.copy), typeof(Font));
					}
				}
				else if (originalFont.name.Contains("Decal"))
				{
					if (fr.decalData == null)
					{
						fr.decalData = (Font)Resources.Load(string.Format("Fonts/{0}", fr.decal), typeof(Font));
					}
				}
				return GetReplacementFont(originalFont, languageId, loop + 1);
			}
			else
			{
				Debug.LogWarningFormat("GetReplacementFont failed for language [{0}]", languageId);
			}
		}
		return originalFont;
	}

	/// <summary>
	/// The string fields are resource names under Fonts/. The hidden Font fields cache what has
	/// been loaded from them.
	/// </summary>
	[System.Serializable]
	public class FontReplacement
	{
		public int language;
		public string header;
		public string copy;
		public string decal;
		[HideInInspector]
		public Font headerData;
		[HideInInspector]
		public Font copyData;
		[HideInInspector]
		public Font decalData;
	}
}
