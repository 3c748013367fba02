/*
 * Runs the credits screen: a dimmed background fades in and the content slides down from above the
 * screen, and link taps are ignored until that intro ends. Closing reverses the animation, then
 * opens the settings menu and closes the credits. Show opens a new screen only while
 * ActiveInstance is null, so repeated calls open one copy at most. The isReady flag is shared by
 * both sequences and every tap handler. It is false while either animation runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CreditsMenu : UI_Menu
{
    public GameObject Background;
    public GameObject Content;

	public static CreditsMenu ActiveInstance;
	
	private bool isReady;
	
	public static void Show()
	{
		if (ActiveInstance != null) return;
		Display("CreditsMenu", false);
	}
	
	public static void Hide()
	{
		if (ActiveInstance == null) return;
		ActiveInstance.Close();
	}

    protected override void Awake()
    {
        base.Awake();
        ActiveInstance = this;
				
		DisplayUtils.SetUIObjectOpacity(Background, 0);
		// The content starts two screen heights above its resting spot, so OpenSequence can slide
		// it in to local zero. For example, on a 1080-pixel-tall screen it starts 2160 units up.
		Content.transform.localPosition = Vector3.up * Screen.height * 2;
		StartCoroutine(OpenSequence());
    }
	
	
    IEnumerator OpenSequence()
    {
		isReady = false;
        LeanTween.alpha(Background.gameObject, 0.75f, 0.25f);
		// The 0.2 s wait lets the slide begin before the 0.25 s fade ends. The following 0.3 s
		// wait matches the slide length, so isReady turns true only after the content has arrived.
		yield return new WaitForSeconds(0.2f);
		LeanTween.moveLocal(Content, Vector3.zero, 0.3f).setEase(LeanTweenType.easeOutQuad);
		yield return new WaitForSeconds(0.3f);
		isReady = true;
    }
	
    IEnumerator CloseSequence()
    {
		// Clearing isReady first stops a second close tap from starting another CloseSequence
		// while this one is animating.
		isReady = false;
		LeanTween.moveLocal(Content, Vector3.up * Screen.height * -2, 0.3f).setEase(LeanTweenType.easeInQuad);
		yield return new WaitForSeconds(0.2f);
        LeanTween.alpha(Background.gameObject, 0.0f, 0.25f);
		yield return new WaitForSeconds(0.3f);
		
		// The settings menu is shown before this menu closes, so leaving the credits returns the
		// player to settings.
		SettingsMenu.Show();
		Close();
    }
	
	
	public void OnEULATapped()
	{
		if (!isReady) return;
		
		DisplayUtils.OpenURL("http://www.game-studio.example/terms_might.html");
	}
	
	public void OnLegalTapped()
	{
		if (!isReady) return;
		
		DisplayUtils.OpenURL("http://www.game-studio.example/terms_might.html");
	}
	
	public void OnPrivacyTapped()
	{
		if (!isReady) return;
		DisplayUtils.OpenURL("http://www.game-studio.example/privacypolicy.html");
	}
	
	public void OnGeorgiaTapped()
	{
		if (!isReady) return;
		DisplayUtils.OpenURL("http://www.tourgeorgiafilm.com");
	}
	
	public void OnCloseTapped()
    {
		if (!isReady) return;
		
		SoundManager.ExecuteSoundEvent("MenuClick");
		
		StartCoroutine(CloseSequence());
    }
}
