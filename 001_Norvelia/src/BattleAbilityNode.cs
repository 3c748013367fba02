/*
 * Renders one battle ability button. Init fills the title, AP cost, icon and colors from a
 * BattleAbility, and on its first call subscribes to BattleEvents; OnDestroy removes those
 * handlers. Selection events go through SetSelected, which turns on the overlay for the selected
 * ability and turns on the pulsing fader only when the player can use that ability. Update then
 * animates the fader. Passive abilities skip colors and selection, and they rerun Init when
 * Powerless lands on their character. OnPress picks tooltip, shake or punch feedback, then passes
 * any non-null ability to BattleManager.SelectAbility.
 */
using System;
using System.Collections;
using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.MightAndMayhem.Client.Models;
using UnityEngine;
using UnityEngine.UI;

public class BattleAbilityNode : MonoBehaviour
{
	#region Public Fields
	
	public LocalizedText Title;
	public LocalizedText APCost;
	public RawImage Icon;
	public Image Disabled;
	public Image Overlay;
	public Image OverlayFader;
	[HideInInspector] public BattleAbility SourceAbility;
	public bool IsActive;
	
	#endregion
		
	#region Private Fields

	/// <summary>
	/// SetSelected caches canUse and Update reads it; canShake stops a second Shake from starting
	/// while one is still running.
	/// </summary>
	private bool canUse, isPassive, canShake = true;
	/// <summary>
	/// OnStatusEffectApplied runs Init again, so this flag keeps the event handlers from being
	/// added twice.
	/// </summary>
	private bool Initialized;
	private float elapsedTime;
	
	#endregion
		
	#region Methods
	
	public void Init(BattleAbility sourceAbility)
	{
		SourceAbility = sourceAbility;
		// This runs before the null check below, because SetSelected returns on a null ability by
		// itself.
		SetSelected(BattleManager.Instance.CurrentAbility == SourceAbility);
		
		// A null ability is an empty slot: it shows the battle boost icon for id -1 with every
		// overlay off, and OnPress sends a tap on it to OnSetBattleBoostTapped.
		if (SourceAbility == null)
		{
			DisplayUtils.SetBattleBoostIcon(-1, Icon, false);
			Overlay.enabled = false;
			OverlayFader.enabled = false;

			if (Disabled != null)
				Disabled.enabled = false;
			return;
		}
		
		if (!Initialized)
		{
			BattleEvents.OnAbilitySelected += OnAbilitySelected;
			BattleEvents.OnAbilityConfirmed += OnAbilityConfirmed;
			BattleEvents.OnStatusEffectApplied += OnStatusEffectApplied;
		}
		Initialized = true;

		if (SourceAbility.AbilityData.AbilityType == AbilityTypes.Passive)
		{
			Title.SetText(205);
			APCost.SetText(" ");
			Overlay.enabled = false;
			OverlayFader.enabled = false;
			isPassive = true;

			// With Powerless on the owning character, the passive shows the Disabled image and
			// passes true as the icon's third argument, the same styling used below for abilities
			// that cannot be used.
			if (SourceAbility.CachedCharacter != null && SourceAbility.CachedCharacter.HasStatusEffect(EffectTypes.Powerless))
			{
				if (Disabled != null)
					Disabled.enabled = true;
				DisplayUtils.SetAbilityIcon(sourceAbility.AbilityData, Icon, true);
			}
			else
			{
				if (Disabled != null)
					Disabled.enabled = false;
				DisplayUtils.SetAbilityIcon(sourceAbility.AbilityData, Icon, false);
			}
			return;
		}

		if (Disabled != null)
			Disabled.enabled = false;
		
		if (sourceAbility.IsBattleBoost)
			Title.SetText(194);
		else
			Title.SetText(" ");

		APCost.SetText(SourceAbility.APCost.ToString());
		
		// The AI for the ability's team judges whether it can be used; if there is no such AI, the
		// node keeps its text but gets no icon, colors or IsActive.
		var ai = AI.GetAIForAccount(SourceAbility.TeamId);
		if (ai == null)
			return;
		
		if (ai.CanUseAbility(SourceAbility))
		{
			DisplayUtils.SetAbilityIcon(SourceAbility.AbilityData, Icon, false);
			APCost.color = new Color(1, 1, 1);
			Overlay.color = new Color(0, 1, 1);
			OverlayFader.color = new Color(0, 1, 1);
			IsActive = true;
		}
		else
		{
			DisplayUtils.SetAbilityIcon(SourceAbility.AbilityData, Icon, true);
			APCost.color = new Color(1, 0.5f, 0.5f);
			Overlay.color = new Color(1, 0.5f, 0.5f);
			OverlayFader.color = new Color(1, 0.5f, 0.5f);

			// Regular abilities that cannot be used shrink to 80% of their current scale, while
			// battle boosts keep their size.
			if (!sourceAbility.IsBattleBoost)
			{
				var rectTransform = gameObject.GetComponent<RectTransform>();
				rectTransform.localScale *= .8f;
			}
		}
	}

	private void SetSelected(bool isSelected)
	{
		if (SourceAbility == null)
			return;
		if (SourceAbility.AbilityData == null)
			return;
		if (SourceAbility.AbilityData.AbilityType == AbilityTypes.Passive)
			return;
			
		// canUse is true only when this ability is selected and the player can use it, so the
		// fader pulses only in that case.
		canUse = isSelected && AI.Player.CanUseAbility(SourceAbility);
			
		if (Overlay != null)
			Overlay.enabled = isSelected;
		if (OverlayFader != null)
			OverlayFader.enabled = isSelected && !isPassive && canUse;
	}

	private void OnDestroy()
	{
		BattleEvents.OnAbilitySelected -= OnAbilitySelected;
		BattleEvents.OnAbilityConfirmed -= OnAbilityConfirmed;
		BattleEvents.OnStatusEffectApplied -= OnStatusEffectApplied;
	}
	
#region Listeners

	private void OnAbilitySelected(BattleAbility ability)
	{
		if (SourceAbility == null)
			return;
		
		SetSelected(ability == SourceAbility);
	}

	private void OnAbilityConfirmed(BattleAbility ability)
	{
		// IsActive is cleared on every confirm, before the filters below, so the nodes of other
		// teams lose it too.
		IsActive = false;
		if (SourceAbility == null)
			return;
		
		// Only nodes for the local account's abilities drop their selection when an ability is
		// confirmed.
		if (SourceAbility.TeamId != Account.AccountID)
			return;
		
		SetSelected(false);
	}

	private void OnStatusEffectApplied(StatusEffect effect)
	{
		if (SourceAbility == null)
			return;
		if (SourceAbility.SourceCharacter == null)
			return;
		
		if (effect.TargetCharacter != SourceAbility.SourceCharacter)
			return;

		// Only passives react, and only to Powerless; they rerun Init so the disabled styling
		// appears.
		if (SourceAbility.AbilityData != null && SourceAbility.AbilityData.AbilityType == AbilityTypes.Passive)
			if (effect.Data.Type == EffectTypes.Powerless)
				Init(SourceAbility);
	}
	
	#endregion
	
#region Frame Updates

	private void Update()
	{
		if (OverlayFader != null && OverlayFader.enabled && !isPassive && canUse)
		{
			// Doubling time and wrapping it to 0..1 gives one pulse every 0.5 s. At elapsedTime
			// 0.5 the fader has scale 1.25 and alpha 0.5; over each pulse it grows from 1.1 to 1.4
			// while fading out.
			elapsedTime += Time.deltaTime * 2;
			elapsedTime = elapsedTime % 1;
			OverlayFader.transform.localScale = new Vector3(1.1f + elapsedTime * 0.3f, 1.1f + elapsedTime * 0.3f, 1);
			OverlayFader.color = new Color(1 - elapsedTime, 1, 1, (1 - elapsedTime));
		}
	}

#endregion
	
	#region Unity Events

	public void OnPress()
	{
		if (BattleHUD.IgnorePlayerInputs)
			return;
		
		if (SourceAbility == null)
		{
			BattleHUD.ActiveInstance.OnSetBattleBoostTapped();
			return;
		}
		
		var show = false;
		
		// If passive, show tooltip
		if (SourceAbility.AbilityData.AbilityType == AbilityTypes.Passive)
			show = true;
		// If ability cannot be used, shake
		else if (!AI.Player.CanUseAbility(SourceAbility))
		{
			SoundManager.ExecuteSoundEvent("BattleMenuCancel");
			StartCoroutine(Shake());
			show = true;
		}
		// If it's our turn, select the ability
		else if (BattleSystem.CurrentBattle.BattleData.ActiveTeamId == Account.AccountID)
		{
			if (BattleManager.Instance != null && BattleManager.Instance.CurrentAbility == SourceAbility)
				show = true;
			else
				LeanTween.punchScale(gameObject, 0.2f, 0.7f);
		}

		if (show)
		{
			var t = transform;
			// Multiplying by the matrix turns the offset into a Vector4 with w set to 0, so only
			// rotation and scale apply, and the tooltip anchors 20 local units above the node's
			// position.
			Vector3 xform = t.localToWorldMatrix * new Vector3(0, 20);
			Tooltip.ShowBattleAbilityTooltip(SourceAbility, transform.position + xform);
		}
		
		BattleManager.SelectAbility(SourceAbility);
	}

	/// <summary>
	/// The 0.34 s wait outlasts the 0.33 s shake tween, so the AP label returns to its saved
	/// position after the shake ends.
	/// </summary>
	private IEnumerator Shake()
	{
		if (canShake)
		{
			var oldPos = new Vector3(APCost.cachedTransform.localPosition.x, APCost.cachedTransform.localPosition.y, APCost.cachedTransform.localPosition.z);

			LeanTween.shakePosition(APCost.gameObject, 15, 0.33f, false);
			
			canShake = false;
			yield return new WaitForSeconds(0.34f);
			APCost.cachedTransform.localPosition = oldPos;
			canShake = true;
		}
	}

	#endregion
	
	#endregion
}
