/*
 * Displays one battle character's portrait, level, health bar, health text and status effect
 * icons. Init subscribes to BattleEvents once and redraws from the CharacterManager; OnDestroy
 * removes those handlers. The listeners ignore events for other characters and either rerun Init
 * or set updateStatusEffects, which Update turns into one rebuild of the status grid. A static
 * currentSelection lets only one node show its health text after a press. Health changes animate
 * the bar through LeanTween.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TorlaNex.MightAndMayhem.Client.Models;
using UnityEngine;
using UnityEngine.UI;

public class BattleCharacterNode : MonoBehaviour
{
	#region Public Fields
	
	public GameObject StatusEffectGrid, StatusEffectTemplate;
	public RawImage Icon;
	public Image Skull;
	public LocalizedText LevelText, HealthText;
	public Slider HealthBar;
	public Image HealthBarForeground;
	[HideInInspector] public CharacterManager Source;
	
	#endregion
		
	#region Private Fields

	/// <summary>
	/// Set by events and by Init; Update rebuilds the status icons once and clears the flag, so
	/// several effect events in one frame cause a single rebuild.
	/// </summary>
	private bool updateStatusEffects = false;
	private bool hasInitialized, isShaking;
	/// <summary>
	/// Shared by every node, so selecting one node hides the health text of the node selected
	/// before it.
	/// </summary>
	private static BattleCharacterNode currentSelection;
	
	#endregion
		
	#region Methods

	public void Init(CharacterManager c)
	{
		if (c == null)
			return;

		Source = c;

		// The defeat, revive and load listeners all call Init again, so subscriptions happen only
		// on the first call.
		if (!hasInitialized)
		{
			hasInitialized = true;
			
			BattleEvents.OnCharacterLoaded += OnCharacterLoaded;
			BattleEvents.OnClientCharacterDefeated += OnClientCharacterDefeated;
			BattleEvents.OnCharacterRevived += OnCharacterRevived;
			BattleEvents.OnCharacterSelected += OnCharacterSelected;
			BattleEvents.OnCasterSelected += OnCasterSelected;
			BattleEvents.OnAbilitySelected += OnAbilitySelected;
			BattleEvents.OnStatusEffectApplied += OnStatusEffectApplied;
			BattleEvents.OnStatusEffectRemoved += OnStatusEffectRemoved;
			BattleEvents.OnStatusEffectUpdated += OnStatusEffectUpdated;
			BattleEvents.OnVisualHealthModified += OnVisualHealthModified;
			BattleEvents.OnVisualImpact += OnVisualImpact;

			BattleEvents.OnBattleStartIn += OnBattleStartIn;
			BattleEvents.OnBattleEndIn += OnBattleEndIn;
		}

		// Levels above 100 are shown as "?".
		LevelText.SetText(Source.CachedCharacter.Level <= 100 ? Source.CachedCharacter.Level.ToString() : "?");
		Skull.enabled = false;
		StatusEffectTemplate.SetActive(false);
		// Under Veilstone the portrait is drawn with ids -1, so it hides the character and shows
		// no skull.
		if (Source.CachedCharacter.HasStatusEffect(EffectTypes.Veilstone))
		{
			DisplayUtils.SetCharacterIcon(-1, -1, Icon, false);
		}
		else
		{
			DisplayUtils.SetCharacterIcon(Source.CachedCharacter.CharacterID, Source.CachedCharacter.Evolution, Icon, c.CachedCharacter.IsDead);
			Skull.enabled = c.CachedCharacter.IsDead;
		}

		HealthText.enabled = false;
		// Values of 10000 or more are shown in thousands with integer division, so 12345 of 20000
		// reads "12K/20K", while 9999 stays as it is.
		HealthText.SetText(string.Format("{0}/{1}",
						   (Source.CachedCharacter.CurrentHealth >= 10000) ? string.Format("{0}K", Source.CachedCharacter.CurrentHealth / 1000) : Source.CachedCharacter.CurrentHealth.ToString(),
							 (Source.CachedCharacter.Health >= 10000) ? string.Format("{0}K", Source.CachedCharacter.Health / 1000) : Source.CachedCharacter.Health.ToString()));
		// A maximum health of 0 gives an empty bar instead of dividing by zero.
		HealthBar.value = Source.CachedCharacter.Health > 0 ? (float)Source.CachedCharacter.CurrentHealth / Source.CachedCharacter.Health : 0;
		SetHealthBarColor();

		updateStatusEffects = true;
	}

	public void SetAsCurrentSelection()
	{
		if (currentSelection != null && currentSelection != this && currentSelection.HealthText != null)
			currentSelection.HealthText.enabled = false;
		currentSelection = this;
		HealthText.enabled = true;
	}

	private void ClearStatusEffects()
	{
		// Destroy takes effect only after the current frame, so each node's effect list is cleared
		// first. That lets the Count check in UpdateStatusEffects skip nodes that are destroyed
		// but still present.
		foreach (Transform t in StatusEffectGrid.GetImmediateChildren(false))
		{
			if (t == null)
				continue;

            BattleStatusEffectNode node = t.gameObject.GetComponent<BattleStatusEffectNode>();
            if (node != null)
                node.effects.Clear();
			Destroy(t.gameObject);
		}
	}

	private void UpdateStatusEffects()
	{
		if (BattleSystem.CurrentBattle.BattleEnded)
			return;
		if (Source == null)
			return;

		updateStatusEffects = false;

		ClearStatusEffects();

		var statusEffectIds = new List<EffectTypes>();
	
		// Add status effects
		foreach (var effect in Source.ActiveEffects)
		{
			if (!effect.Data.IsVisible)
				continue;
			
			// The first visible effect of each type creates one icon node. Later effects of the
			// same type re-Init the existing node whose first effect has that type, so each type
			// gets one icon.
			if (!statusEffectIds.Contains(effect.Data.Type))
			{
				statusEffectIds.Add(effect.Data.Type);
	
				var node = Instantiate(StatusEffectTemplate);
				node.GetComponent<BattleStatusEffectNode>().Init(this, effect);
				node.gameObject.SetActive(true);
				var t = node.transform;
				t.SetParent(StatusEffectGrid.gameObject.transform);
				t.localPosition = StatusEffectTemplate.transform.position;
				t.localScale = StatusEffectTemplate.transform.localScale;
			}
			else
			{
				foreach (var effectNode in this.GetComponentsInChildren<BattleStatusEffectNode>())
				{
					if (effectNode == null || effectNode.effects == null || effectNode.effects.Count == 0)
						continue;
					
					if (effectNode.effects[0].Data.Type == effect.Data.Type)
						effectNode.Init(this, effect);
				}
			}
		}	
	}

	private void SetHealthBarColor()
	{
		// The bar goes from green to yellow to red: value 1 gives red 0 and green 1, value 0.5
		// gives red 1 and green 1, value 0.25 gives red 1 and green 0.5, and value 0 gives pure
		// red.
		var red = 1 - Mathf.Max(0, HealthBar.value - 0.5f) * 2;
		var green = Mathf.Min(1, HealthBar.value * 2);
		HealthBarForeground.color = new Color(red, green, 0, 1);
	}
	
#region Listeners

	private void OnCharacterLoaded(CharacterManager character)
	{
		if (character != Source)
			return;

		Init(Source);
	}

	private void OnClientCharacterDefeated(CharacterManager character)
	{
		if (character != Source)
			return;

		Init(Source);
		Icon.color = Source.CachedCharacter.IsDead ? Color.gray : Color.white;
	}

	private void OnCharacterRevived(CharacterManager character)
	{
		if (character != Source)
			return;
		
		Init(Source);
		Icon.color = Source.CachedCharacter.IsDead ? Color.gray : Color.white;
	}

	private void OnCharacterSelected(CharacterManager selected)
	{
		if (Source == null || Source != selected)
			return;
		
		SetAsCurrentSelection();
	}

	private void OnCasterSelected(CharacterManager caster)
	{
		if (Source == null || caster == null)
		{
			HealthText.enabled = false;
			return;
		}
		
		// When a caster is picked, only the caster's own node shows health text.
		HealthText.enabled = (Source == caster);
	}

	private void OnAbilitySelected(BattleAbility ability)
	{
		if (Source == null || ability == null)
		{
			HealthText.enabled = false;
			return;
		}
		
		var targetAI = AI.GetAIForAccount(ability.CachedAccount.ID);

		// Health text shows on every character that the AI of the ability's account can target
		// with it.
		HealthText.enabled = targetAI != null && targetAI.CanTargetCharacter(ability, Source);
	}

	private void OnStatusEffectApplied(StatusEffect effect)
	{
		if (Source == null)
			return;

		if (effect == null)
			return;

		if (effect.TargetCharacter != Source)
			return;

		updateStatusEffects = true;

        if (effect.Data.Type == EffectTypes.Veilstone)
		{
			DisplayUtils.SetCharacterIcon(-1, -1, Icon, false);
		}
	}

	private void OnStatusEffectRemoved(StatusEffect effect)
	{
		if (Source == null)
			return;

		if (effect == null)
			return;

		if (effect.TargetCharacter != Source)
			return;

		updateStatusEffects = true;

        // Removing Veilstone restores the real portrait, which the applied handler replaced with
        // the ids -1 placeholder.
        if (effect.Data.Type == EffectTypes.Veilstone)
		{
			DisplayUtils.SetCharacterIcon(Source.CachedCharacter.CharacterID, Source.CachedCharacter.Evolution, Icon, false);
		}
	}

	private void OnStatusEffectUpdated(StatusEffect effect)
	{
		if (Source == null)
			return;

		if (effect == null)
			return;
		
		if (effect.TargetCharacter != Source)
			return;

		updateStatusEffects = true;
	}

	private void OnVisualHealthModified(CharacterManager character)
	{
		if (Source == null)
			return;
		
		if (character != Source)
			return;
		
		HealthText.SetText(string.Format("{0}/{1}",
						   (Source.CachedCharacter.CurrentHealth >= 10000) ? string.Format("{0}K", Source.CachedCharacter.CurrentHealth / 1000) : Source.CachedCharacter.CurrentHealth.ToString(),
							 (Source.CachedCharacter.Health >= 10000) ? string.Format("{0}K", Source.CachedCharacter.Health / 1000) : Source.CachedCharacter.Health.ToString()));
		
		// The text updates at once, and the bar tweens linearly from its current value to the new
		// ratio over 0.75 s; TweenOnComplete then hides the text.
		var oldHealthValue = HealthBar.value;
		var newHealthValue = (float)Source.CachedCharacter.CurrentHealth / Source.CachedCharacter.Health;
		LeanTween.value(
			gameObject,
			TweenOnUpdate,
			oldHealthValue,
			newHealthValue,
			0.75f).setOnComplete(TweenOnComplete).setEase(LeanTweenType.linear).setUseEstimatedTime(true);
	}

	private void OnVisualImpact(BattleAbility ability, CharacterManager target)
	{
		if (Source == null)
			return;
		
		if (target != Source)
			return;
		
		// A hit that arrives while the icon is shaking is ignored, so overlapping shakes cannot
		// move the saved position.
		if (isShaking)
			return;

		StartCoroutine(Shake());
	}

	private void OnBattleStartIn()
	{
		// The flag is set before the Source check, so a rebuild is requested even for a node that
		// has no character yet.
		updateStatusEffects = true;
		
		if (Source == null)
			return;
		
		if (!Source.CachedCharacter.IsDead)
			return;
		
		Skull.enabled = true;
	}
	
	private void OnBattleEndIn()
	{
		gameObject.SetActive(false);
	}

#endregion
			
	private IEnumerator Shake()
	{
		isShaking = true;
		
		var t = Icon.rectTransform;
		var cachedPosition = new Vector2(t.anchoredPosition.x, t.anchoredPosition.y);
		LeanTween.shakePosition(Icon.gameObject, 15, 0.25f, true);
		// The wait outlasts the 0.25 s shake, then the icon goes back to its cached anchored
		// position; the Icon check covers the case where it was destroyed during the wait.
		yield return StartCoroutine(DisplayUtils.WaitForRealSeconds(0.3f));
		
		if (Icon != null)
			Icon.rectTransform.anchoredPosition = cachedPosition;
		
		isShaking = false;
	}

	private void TweenOnUpdate(float progress)
	{
		HealthBar.value = progress;
		SetHealthBarColor();
	}

	private void TweenOnComplete()
	{
		HealthText.enabled = false;
	}
	
	public void OnPress()
	{
		if (Source == null)
			return;
		
		SoundManager.ExecuteSoundEvent("BattleMenuClick");
		
		SetAsCurrentSelection();

		var showTooltip = false;
		// On either team's turn, the tooltip opens for the player's own characters and for enemies
		// not under Veilstone; in any other case the open tooltip is hidden.
		if (BattleManager.Instance.ActiveTeamId == Account.AccountID)
		{
			// If this is your character, show details
			if (Source.TeamId == Account.AccountID)
				showTooltip = true;
			// If this is the enemy character and is NOT in Veilstone, show details
			else if (!Source.CachedCharacter.HasStatusEffect(EffectTypes.Veilstone))
				showTooltip = true;
		}
		else
		{
			if (Source.TeamId == Account.AccountID  || !Source.CachedCharacter.HasStatusEffect(EffectTypes.Veilstone))
				showTooltip = true;
		}
		
		if (showTooltip)
			BattleCharacterTooltip.Show(Source);
		else
			BattleCharacterTooltip.Hide();
	}
	
	#endregion
	
	#region MonoBehaviour

		void Update()
	{
		if (updateStatusEffects)
			UpdateStatusEffects();
	}

	void OnDestroy()
	{
		BattleEvents.OnCharacterLoaded -= OnCharacterLoaded;
		BattleEvents.OnClientCharacterDefeated -= OnClientCharacterDefeated;
		BattleEvents.OnCharacterRevived -= OnCharacterRevived;
		BattleEvents.OnCharacterSelected -= OnCharacterSelected;
		BattleEvents.OnCasterSelected -= OnCasterSelected;
		BattleEvents.OnAbilitySelected -= OnAbilitySelected;
		BattleEvents.OnStatusEffectApplied -= OnStatusEffectApplied;
		BattleEvents.OnStatusEffectRemoved -= OnStatusEffectRemoved;
		BattleEvents.OnStatusEffectUpdated -= OnStatusEffectUpdated;
		BattleEvents.OnVisualHealthModified -= OnVisualHealthModified;
		BattleEvents.OnVisualImpact -= OnVisualImpact;

		BattleEvents.OnBattleStartIn -= OnBattleStartIn;
		BattleEvents.OnBattleEndIn -= OnBattleEndIn;
	}
	
	#endregion
}
