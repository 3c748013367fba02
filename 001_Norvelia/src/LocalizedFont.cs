/*
 * Keeps a Text's font and size matched to the current language. This happens whenever the
 * component is enabled and on every language change. The font is swapped through
 * LocalizationSetter, and the first size override for the language is applied, or else the
 * original size is restored.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class LocalizedFont : MonoBehaviour
{
	public LocalizedText.FontSizeOverride[] sizeOverrrides;

	private Text _cachedTextRef;
	private Font originalFont;
	private int originalSize;

	/// <summary>
	/// The designer's font and size are captured on first access, so every later swap starts from
	/// the original font, not from an earlier replacement.
	/// </summary>
	private Text text
	{
		get
		{
			if (_cachedTextRef == null)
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

	private void Awake()
	{
		// Subscribing from Awake until OnDestroy means a language change updates the font even
		// while the component is disabled.
		Localization.OnLanguageChanged += OnEnable;
	}

	private void OnDestroy()
	{
		Localization.OnLanguageChanged -= OnEnable;
	}

	private void OnEnable()
	{
		if (text == null)
		{
			return;
		}
		text.font = LocalizationSetter.GetReplacementFont(originalFont, Localization.CurrentLanguage);
		for (int i = 0; i < sizeOverrrides.Length; i++)
		{
			LocalizedText.FontSizeOverride fo = sizeOverrrides[i];
			if (fo.language == Localization.CurrentLanguage)
			{
				text.fontSize = fo.size;
				return;
			}
		}
		text.fontSize = originalSize;
	}
}
