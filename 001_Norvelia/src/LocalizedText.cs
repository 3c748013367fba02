/*
 * Drives a Text from a string-table key or a literal string. Each SetText call registers one
 * action with Localization under this component, replacing the previous one. The action runs now
 * and again on every language change. It resolves the key, applies format arguments and case,
 * turns escaped newlines and icon characters into newlines and colored rich-text tags, and then
 * picks the font and size the same way LocalizedFont does.
 */
using UnityEngine;
using UnityEngine.UI;
using TorlaNex.MightAndMayhem.Client.Data;

[RequireComponent(typeof(Text))]
public class LocalizedText : MonoBehaviour
{
	/// <summary>
	/// Used by OnEnable when activateOnLoad is set. A value of 0 or less leaves the text as given
	/// rather than looking it up.
	/// </summary>
	public int localizationKey;
	public TextOperation textOperation;
	/// <summary>
	/// The first entry whose language equals the current language wins; otherwise the original size
	/// is used.
	/// </summary>
	public FontSizeOverride[] sizeOverrrides;
	public bool activateOnLoad = true;

	private Transform _cachedTransform;
	private Text _cachedTextRef;
	private Font originalFont;
	private int originalSize;
	private CanvasGroup _alphaGroup;

    public enum TextOperation
	{
		None,
		ToUpper,
		ToLower
	}

	[System.Serializable]
	public struct FontSizeOverride
	{
		public int language;
		public int size;
	}

	public Transform cachedTransform
	{
		get
		{
			if (_cachedTransform == null)
			{
				_cachedTransform = transform;
			}
			return _cachedTransform;
		}
	}

	public Text text
	{
		get
		{
			// The "this" test is false once the component is destroyed. A registered action that
			// runs afterwards then gets null and stops, instead of calling GetComponent.
			if (_cachedTextRef == null
                && this)
			{
				_cachedTextRef = GetComponent<Text>();
				if (_cachedTextRef != null)
				{
					originalFont = _cachedTextRef.font;
					originalSize = _cachedTextRef.fontSize;
				}
			}
			return _cachedTextRef;
		}
	}

	public Color color
	{
		get
		{
			return text.color;
		}
		set
		{
			text.color = value;
		}
	}

	public float alpha
	{
		get
		{
			return alphaGroup.alpha;
		}
		set
		{
			alphaGroup.alpha = value;
		}
	}

	/// <summary>
	/// Adds a CanvasGroup on first use of alpha, starting fully visible.
	/// </summary>
	private CanvasGroup alphaGroup
	{
		get
		{
			if (_alphaGroup == null)
			{
				_alphaGroup = gameObject.AddComponent<CanvasGroup>();
				_alphaGroup.alpha = 1; // Fully Visible
			}
			return _alphaGroup;
		}
	}

	public void MakePixelPerfect()
	{
		text.SetNativeSize();
	}

	private void OnEnable()
	{
		if (activateOnLoad)
		{
			SetText(localizationKey, 0);
		}
	}

	public void SetText(int key, int languageOverride = 0, params object[] args)
	{
		DoSetText(string.Empty, key, languageOverride, args);
	}

	public void SetText(string val, int languageOverride = 0, params object[] args)
	{
		DoSetText(val, 0, languageOverride, args);
	}

	public void SetText(int key, params object[] args)
	{
		DoSetText(string.Empty, key, 0, args);
	}

	public void SetText(string val, params object[] args)
	{
		DoSetText(val, 0, 0, args);
	}

	/// <summary>
	/// The lambda captures val, key, languageOverride and args, so a re-run on a language change
	/// repeats this call. A key above 0 fetches the string fresh on each run.
	/// </summary>
	private void DoSetText(string val, int key, int languageOverride = 0, params object[] args)
	{
		Localization.SetAction(() =>
		{
			if (text == null)
			{
				return;
			}
			if (key > 0)
			{
				// Passing null fetches the raw string, and this component's own args are applied
				// below.
				val = Localization.GetString(key, null);
			}
			if (args != null && args.Length > 0)
			{
				// For example, "Level {0}" with args {7} gives "Level 7".
				val = string.Format(val, args);
			}
			// An empty result leaves the current text, font and size unchanged.
			if (string.IsNullOrEmpty(val))
			{
				return;
			}
			switch (textOperation)
			{
				case TextOperation.ToLower:
					val = val.ToLower();
					break;
				case TextOperation.ToUpper:
					val = val.ToUpper();
					break;
			}
			// Turns a literal backslash-n in stored strings into a real newline. Each icon
			// character is wrapped in a color tag, and "*&*" is replaced with the string for key
			// 146.
			val = val.Replace("\\n", System.Environment.NewLine)
				.Replace(LogCharacters.Gem, string.Format("<color=#00ff33ff>{0}</color>", LogCharacters.Gem))
				.Replace(LogCharacters.Gold, string.Format("<color=#ffcc00ff>{0}</color>", LogCharacters.Gold))
				.Replace(LogCharacters.Orb, string.Format("<color=#66ffffff>{0}</color>", LogCharacters.Orb))
				.Replace(LogCharacters.Dust, string.Format("<color=#ffffffff>{0}</color>", LogCharacters.Dust))
				.Replace(LogCharacters.Token, string.Format("<color=#0099ccff>{0}</color>", LogCharacters.Token))
				.Replace(LogCharacters.Credit, string.Format("<color=#ff3333ff>{0}</color>", LogCharacters.Credit))
				.Replace(LogCharacters.AllianceGold, string.Format("<color=#ffcc00ff>{0}</color>", LogCharacters.AllianceGold))
				.Replace(LogCharacters.AllianceGem, string.Format("<color=#00ff33ff>{0}</color>", LogCharacters.AllianceGem))
				.Replace(LogCharacters.Health, string.Format("<color=#ff0000ff>{0}</color>", LogCharacters.Health))
				.Replace(LogCharacters.Attack, string.Format("<color=#ffffccff>{0}</color>", LogCharacters.Attack))
				.Replace(LogCharacters.Quality1, string.Format("<color=#999999ff>{0}</color>", LogCharacters.Quality1))
				.Replace(LogCharacters.Quality2, string.Format("<color=#00cc33ff>{0}</color>", LogCharacters.Quality2))
				.Replace(LogCharacters.Quality3, string.Format("<color=#0099ccff>{0}</color>", LogCharacters.Quality3))
				.Replace(LogCharacters.Quality4, string.Format("<color=#9900ffff>{0}</color>", LogCharacters.Quality4))
				.Replace(LogCharacters.Quality5, string.Format("<color=#ff9900ff>{0}</color>", LogCharacters.Quality5))
				.Replace(LogCharacters.Quality6, string.Format("<color=#ff0000ff>{0}</color>", LogCharacters.Quality6))
				.Replace(LogCharacters.Role_Fighter, string.Format("<color=#ffffffff>{0}</color>", LogCharacters.Role_Fighter))
				.Replace(LogCharacters.Role_Tank, string.Format("<color=#ffffffff>{0}</color>", LogCharacters.Role_Tank))
				.Replace(LogCharacters.Role_Healer, string.Format("<color=#ffffffff>{0}</color>", LogCharacters.Role_Healer))
				.Replace(LogCharacters.NormalCrate, string.Format("<color=#996633ff>{0}</color>", LogCharacters.NormalCrate))
				.Replace(LogCharacters.PremiumCrate, string.Format("<color=#ffcc00ff>{0}</color>", LogCharacters.PremiumCrate))
				.Replace(LogCharacters.Chest, string.Format("<color=#cc9933ff>{0}</color>", LogCharacters.Chest))
				.Replace(LogCharacters.StarFilled, string.Format("<color=#99ffffff>{0}</color>", LogCharacters.StarFilled))
				.Replace(LogCharacters.StarEmpty, string.Format("<color=#bbbbbbff>{0}</color>", LogCharacters.StarEmpty))
				.Replace(LogCharacters.Context, string.Format("<color=#ccccccff>{0}</color>", LogCharacters.Context))
				.Replace(LogCharacters.Trophy, string.Format("<color=#ffcc33ff>{0}</color>", LogCharacters.Trophy))
				.Replace(LogCharacters.Race_Human, string.Format("<color=#a36f43ff>{0}</color>", LogCharacters.Race_Human))
				.Replace(LogCharacters.Race_Robot, string.Format("<color=#d1e0ffff>{0}</color>", LogCharacters.Race_Robot))
				.Replace(LogCharacters.Race_Beast, string.Format("<color=#7f5537ff>{0}</color>", LogCharacters.Race_Beast))
				.Replace(LogCharacters.Race_Orc, string.Format("<color=#98a22cff>{0}</color>", LogCharacters.Race_Orc))
				.Replace(LogCharacters.Race_Dragon, string.Format("<color=#a62a16ff>{0}</color>", LogCharacters.Race_Dragon))
				.Replace(LogCharacters.Race_Magical, string.Format("<color=#420b33ff>{0}</color>", LogCharacters.Race_Magical))
                .Replace("*&*", Localization.GetString(146));
			text.text = val;
			// languageOverride affects only the font; the size override below still follows the
			// current language.
			text.font = LocalizationSetter.GetReplacementFont(originalFont, languageOverride == 0 ? Localization.CurrentLanguage : languageOverride);
			for (int i = 0; i < sizeOverrrides.Length; i++)
			{
				FontSizeOverride fo = sizeOverrrides[i];
				if (fo.language == Localization.CurrentLanguage)
				{
					text.fontSize = fo.size;
					return;
				}
			}
			text.fontSize = originalSize;
		}, this);
	}
}
