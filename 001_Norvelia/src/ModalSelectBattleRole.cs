/*
 * Shows a team-role picker as a modal. Awake restores the last role from PlayerPrefs, highlights
 * it and counts the roles other players in the battle hold. Tapping a role icon selects it,
 * OnModalTapped clears the choice, confirm closes only when a role is chosen, and cancel closes
 * with None. CloseSequence hands the role to the callback stored by Show, and OnDestroy writes it
 * back to PlayerPrefs. A first-run tutorial dialogue plays once the content has slid in.
 */
using System.Collections;
using UnityEngine;
using TorlaNex.MightAndMayhem.Client.Models.BattleSystem;
using TorlaNex.MightAndMayhem.Client.Data;
using System;
using UnityEngine.UI;

public class ModalSelectBattleRole : UI_Menu
{
	private static ModalSelectBattleRole ActiveInstance;

	public GameObject Background;
	public GameObject Content;

	public GameObject Damage;	
	public GameObject Tank;
	public GameObject Healer;

	public Image ChooseButtonBackground;
	public Image Starburst;

	public LocalizedText Info;
	public LocalizedText InfoTitle;
	public LocalizedText Damagers;
	public LocalizedText Healers;
	public LocalizedText Tanks;

	private bool isReady;
	private TeamRoles selectedRole;

	private static Action<TeamRoles> cachedCallbackHandler;

	public static void Show(Action<TeamRoles> callbackHandler)
	{
		if (ActiveInstance != null)
		{
			return;
		}

		cachedCallbackHandler = callbackHandler;

		ModalSelectBattleRole.Display("ModalSelectBattleRole");
	}

	public static void Hide()
	{
		if (ActiveInstance == null)
		{
			return;
		}

		ActiveInstance.Close();
	}

	#region Script Lifecycle Functions

	protected override void Awake()
	{
		base.Awake();
		ActiveInstance = this;

		// Keeps the other-player counters current while the modal is open; OnDestroy unsubscribes.
		BattleEvents.OnRemotePlayerDataUpdated += OnRemotePlayerDataUpdated;

		// Presets
		if (PlayerPrefs.HasKey("SBRLS"))
		{
			// The stored int is cast back to TeamRoles; without the key, selectedRole keeps the
			// enum's default value.
			selectedRole = (TeamRoles)PlayerPrefs.GetInt("SBRLS");
		}

		UpdateRoles();
		UpdateRoleSelections();

		// Setup for Opening
		DisplayUtils.SetUIObjectOpacity(Background, 0f);
		Content.transform.localPosition = Vector3.up * (Screen.height * 2);

		StartCoroutine(OpenSequence());
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();

		BattleEvents.OnRemotePlayerDataUpdated -= OnRemotePlayerDataUpdated;

		// Runs on every destroy, including after cancel, which sets None first, so None can be
		// saved.
		PlayerPrefs.SetInt("SBRLS", (int)selectedRole);
	}

	#endregion

	#region Animation Sequences

	private IEnumerator OpenSequence()
	{
		isReady = false;

		LeanTween.alpha(Background.gameObject, 0.85f, 0.25f);

		yield return new WaitForSeconds(0.2f);

		LeanTween.moveLocal(Content, Vector3.zero, 0.3f).setEase(LeanTweenType.easeOutQuad);

		yield return new WaitForSeconds(0.3f);

		// Runs after the slide-in but before isReady is set, so role taps stay blocked while the
		// dialogue opens.
		if (!Account.ContextualTutorialHasCompleted(ContextualTutorials.Alliance_FirstRoles))
		{
			Tutorial_FirstTime();
		}

		isReady = true;
	}

	private IEnumerator CloseSequence()
	{
		isReady = false;

		LeanTween.moveLocal(Content, Vector3.up * (Screen.height * -2), 0.3f).setEase(LeanTweenType.easeInQuad);

		yield return new WaitForSeconds(0.2f);

		LeanTween.alpha(Background.gameObject, 0f, 0.25f);

		yield return new WaitForSeconds(0.3f);

		// Cancel passes TeamRoles.None; confirm always passes one of the three roles, because
		// OnConfirmTapped refuses None.
		if (cachedCallbackHandler != null)
		{
			cachedCallbackHandler(selectedRole);
		}

		Close();
	}

	#endregion

	private void SetSelected(GameObject obj)
	{
		// GetComponentsInChildren includes obj itself, so the default branch also resets the
		// root's scale. Container gets a punch, Icon turns full white, and Counter is left alone.
		Transform[] transforms = obj.GetComponentsInChildren<Transform>();
		for (int iter = 0; iter < transforms.Length; iter++)
		{
			Transform transform = transforms[iter];
			switch (transform.gameObject.name)
			{
				case "Container": LeanTween.punchScale(transform.gameObject, 0.2f, 1.0f); break;
				case "Icon": transform.GetComponent<Image>().color = Color.white; break;
				case "Counter": break;
				default:
					transform.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
					break;
			}
		}
	}

	private void SetDeselected(GameObject obj)
	{
		Transform[] transforms = obj.GetComponentsInChildren<Transform>();
		for (int iter = 0; iter < transforms.Length; iter++)
		{
			Transform transform = transforms[iter];
			switch (transform.gameObject.name)
			{
				case "Container": break;
				// A grey icon and 0.85 scale on x and y mark an unchosen role; Container gets no
				// punch.
				case "Icon": transform.GetComponent<Image>().color = new Color(0.7f, 0.7f, 0.7f); break;
				case "Counter": break;
				default:
					transform.transform.localScale = new Vector3(0.85f, 0.85f, 1.0f);
					break;
			}
		}
	}

	private void UpdateRoles()
	{
		// None shows the inactive button sprite, all three roles at full size, no starburst and
		// centred text. A chosen role is highlighted, the other two are dimmed and the starburst
		// moves onto it.
		ChooseButtonBackground.sprite = SpriteMap.GetSprite(selectedRole == TeamRoles.None ? "button_main_inactive" : "button_main_action");
		switch (selectedRole)
		{
			case TeamRoles.Damage:
				{
					SetSelected(Damage);
					SetDeselected(Tank);
					SetDeselected(Healer);
					Starburst.enabled = true;
					Starburst.rectTransform.anchoredPosition = Damage.GetComponent<RectTransform>().anchoredPosition;
					InfoTitle.SetText(2492);
					Info.text.alignment = TextAnchor.MiddleLeft;
					Info.SetText(2493);
					break;
				}
			case TeamRoles.Healer:
				{
					SetDeselected(Damage);
					SetDeselected(Tank);
					SetSelected(Healer);
					Starburst.enabled = true;
					Starburst.rectTransform.anchoredPosition = Healer.GetComponent<RectTransform>().anchoredPosition;
					InfoTitle.SetText(2494);
					Info.text.alignment = TextAnchor.MiddleLeft;
					Info.SetText(2495);
					break;
				}
			case TeamRoles.Tank:
				{
					SetDeselected(Damage);
					SetSelected(Tank);
					SetDeselected(Healer);
					Starburst.enabled = true;
					Starburst.rectTransform.anchoredPosition = Tank.GetComponent<RectTransform>().anchoredPosition;
					InfoTitle.SetText(2496);
					Info.text.alignment = TextAnchor.MiddleLeft;
					Info.SetText(2497);
					break;
				}
			case TeamRoles.None:
				{
					SetSelected(Damage);
					SetSelected(Tank);
					SetSelected(Healer);
					Starburst.enabled = false;
					InfoTitle.SetText(2498);
					Info.text.alignment = TextAnchor.MiddleCenter;
					Info.SetText(2499);
					break;
				}
		}
	}

	/// <summary>
	/// Counts roles held by other players, skipping null entries and the local account; roles
	/// outside the three are not counted. A zero count shows a single space so the counter looks
	/// empty: two tanks and one healer elsewhere show 2, 1 and blank.
	/// </summary>
	private void UpdateRoleSelections()
	{
		Debug.Log("Updating Role Selections");

		// If our remote account data is null or empty, bail out

		if (BattleManager.RemoteAccountData == null)
		{
			return;
		}

		int numTanks = 0;
		int numHealers = 0;
		int numDamagers = 0;

		foreach (var entry in BattleManager.RemoteAccountData.Values)
		{
			// Validate the entry

			if (entry == null)
			{
				continue;
			}

			// Skip ourselves
			if (entry.AccountData.ID == Account.AccountID)
			{
				continue;
			}

			switch (entry.AccountData.Team.Role)
			{
				case TeamRoles.Tank:
					numTanks++;
					break;
				case TeamRoles.Healer:
					numHealers++;
					break;
				case TeamRoles.Damage:
					numDamagers++;
					break;
			}
		}

		Tanks.SetText(numTanks == 0 ? " " : numTanks.ToString());
		Healers.SetText(numHealers == 0 ? " " : numHealers.ToString());
		Damagers.SetText(numDamagers == 0 ? " " : numDamagers.ToString());
	}

	#region Event Handlers

	private void OnRemotePlayerDataUpdated(RemoteAccountStatusModel account)
	{
		UpdateRoleSelections();
	}

	#endregion

	#region Interactions

	public void OnTankTapped()
	{
		if (!isReady)
		{
			return;
		}

		// Re-tapping the current role returns early, so it gets no second punch-scale animation.
		if (selectedRole == TeamRoles.Tank)
		{
			return;
		}

		selectedRole = TeamRoles.Tank;
		UpdateRoles();
	}

	public void OnHealerTapped()
	{
		if (!isReady)
		{
			return;
		}

		if (selectedRole == TeamRoles.Healer)
		{
			return;
		}

		selectedRole = TeamRoles.Healer;
		UpdateRoles();
	}

	public void OnDamageTapped()
	{
		if (!isReady)
		{
			return;
		}

		if (selectedRole == TeamRoles.Damage)
		{
			return;
		}

		selectedRole = TeamRoles.Damage;
		UpdateRoles();
	}

	/// <summary>
	/// Resets to None, which shows the neutral layout and makes OnConfirmTapped do nothing until a
	/// role is picked.
	/// </summary>
	public void OnModalTapped()
	{
		if (!isReady)
		{
			return;
		}

		selectedRole = TeamRoles.None;
		UpdateRoles();
	}

	public void OnConfirmTapped()
	{
		if (!isReady)
		{
			return;
		}

		if (selectedRole == TeamRoles.None)
		{
			return;
		}

		StartCoroutine(CloseSequence());
	}

	public void OnCancelTapped()
	{
		if (!isReady)
		{
			return;
		}

		selectedRole = TeamRoles.None;
		StartCoroutine(CloseSequence());
	}

	#endregion

	#region Tutorial
	/// <summary>
	/// Shows eight localized lines as one priestess dialogue and hands Tutorial_FirstTime_2 to
	/// ModalCharacterDialogue.Show. When that method runs it marks the tutorial complete, so later
	/// OpenSequence runs skip the dialogue.
	/// </summary>
	private void Tutorial_FirstTime()
	{
		ModalCharacterDialogue.Show(new CharacterDialogue[]{
			new CharacterDialogue(DialogueCharacters.Priestess, new string[]{
				Localization.GetString(2500),
				Localization.GetString(2501),
				Localization.GetString(2502),
				Localization.GetString(2503),
				Localization.GetString(2504),
				Localization.GetString(2505),
				Localization.GetString(2506),
				Localization.GetString(2507)}, Alignment.RIGHT)},
			Tutorial_FirstTime_2, true);
	}

	private void Tutorial_FirstTime_2()
	{
		Account.ContextualTutorialCompleted(ContextualTutorials.Alliance_FirstRoles);
	}
	#endregion
}
