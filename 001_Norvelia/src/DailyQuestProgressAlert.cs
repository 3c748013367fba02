/*
 * Shows a brief banner with a daily quest's progress. Show checks the id and stores it in the
 * static DailyQuestId, because Awake on the newly displayed menu reads the id from there. When a
 * modal can't be shown yet, ShowDelayed is registered with AlertManager and runs once
 * DisplayUtils.CanDisplayModal holds. PopupAlertActive is set when the banner is displayed and
 * cleared in OnDestroy. The banner slides in, waits, slides out, and closes itself when the last
 * tween completes.
 */
using TorlaNex.MightAndMayhem.Client.Data;
using UnityEngine;

public class DailyQuestProgressAlert : UI_Menu
{
	public GameObject Container;
	public LocalizedText Title;
	public LocalizedText Description;
	
	public static int DailyQuestId = 0;
	
	
	public static void Show(int id)
	{
		// This returns early only when the stored "s_ga" value exists and differs from 1. A
		// missing key lets the alert show.
		if (PlayerPrefs.HasKey("s_ga") && PlayerPrefs.GetFloat("s_ga") != 1) return;
		if (!GameMetadata.DailyQuests.ContainsKey(id)) return;
		
		DailyQuestId = id;
		
		if (!DisplayUtils.CanDisplayModal()) {
			AlertManager.RegisterConditionalEvent(
				new AlertEventCondition(DisplayUtils.CanDisplayModal),
				ShowDelayed
			);
			return;
		}
		
		ShowDelayed(null);
	}
	
	public static void ShowDelayed(object obj)
	{
		DisplayUtils.PopupAlertActive = true;
		UI_Menu.Display("DailyQuestProgressAlert", false);
	}

    protected override void Awake()
    {
        base.Awake();
		
		DailyQuest qdata = GameMetadata.DailyQuests[DailyQuestId];
		DailyQuestData account = Account.DailyQuests.Find( (q) => { return q.ID == DailyQuestId; });
		
		Title.SetText(qdata.TitleId);
		// Progress at or above the target shows a fixed localized line. Otherwise the line shows
		// the description plus a tinted count, for example "(3/5)" for progress 3 of target 5.
		if (account.Progress >= qdata.TargetValue) {
			Description.SetText(2261);
		} else {
			Description.SetText("{0} <color=#aaddffff>({1}/{2})</color>", Localization.GetString(qdata.DescriptionId), account.Progress, qdata.TargetValue);
		}
		
		LeanTween.moveLocalY(Container, -20, 0.2f).setEase(LeanTweenType.easeOutQuad);
		// Both tweens last 0.2 s, and this one starts after 2 s. The banner therefore rests at -20
		// for about 1.8 s, then moves to -120, and TweenCompleted closes it.
		LeanTween.moveLocalY(Container, -120, 0.2f).setEase(LeanTweenType.easeOutQuad).setDelay(2).setOnComplete(TweenCompleted);
    }
	
	protected override void OnDestroy()
	{
		base.OnDestroy();
		
		DisplayUtils.PopupAlertActive = false;
	}
	

    public void TweenCompleted()
    {
		Close();
    }
}
