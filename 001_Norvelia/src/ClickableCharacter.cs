/*
 * Gates taps and press-and-hold input on one battle character. Start hooks battle events so that
 * CanClick turns off when an ability is confirmed, a round ends or the battle ends. On turn start
 * CanClick turns back on only for the local account's team, and charging is allowed. Init stores
 * the character's guid, and each pointer handler resolves that guid back to its CharacterManager
 * through BattleManager.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System;

public class ClickableCharacter : MonoBehaviour, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler
{
	public bool CanClick = true;


	public bool CanCharge = false;


	/// <summary>
	/// The handlers are kept in fields so that OnDestroy can remove the same delegate instances
	/// Start added; a new lambda would not unsubscribe.
	/// </summary>
	System.Action<BattleAbility> AbilityConfirmedDel;
	System.Action BattleEndInDel;
	System.Action TurnStartInDel;
	System.Action<int> RoundEndInDel;

	System.Guid SourceCharacterGuid;


	public void Start()
	{
		AbilityConfirmedDel = (BattleAbility ability) =>
		{
			CanClick = false;
		};

		RoundEndInDel = (int round) =>
		{
			CanClick = false;
		};

		BattleEndInDel = () =>
		{
			CanClick = false;
		};

		TurnStartInDel = () =>
		{
			if (BattleManager.Instance == null)
			{
				return;
			}

			// True only when the team whose turn it is matches the local account, so during the
			// other side's turn characters stay unclickable.
			CanClick = BattleManager.Instance.ActiveTeamId == Account.AccountID;

			CanCharge = true;
		};

		BattleEvents.OnAbilityConfirmed += AbilityConfirmedDel;

		BattleEvents.OnRoundEndIn += RoundEndInDel;
		BattleEvents.OnBattleEndIn += BattleEndInDel;
		BattleEvents.OnTurnStartIn += TurnStartInDel;
	}


	public void Init(CharacterManager source)
	{
		SourceCharacterGuid = source.BattleCharacterGuid;
	}


	public void OnPointerClick(PointerEventData eventData)
	{
		CharacterManager source = BattleManager.GetCharacterManager(SourceCharacterGuid);
		if (source == null)
		{
			return;
		}

		//	Clickable is controlled by turn order.
		if (CanClick == false)
		{
			return;
		}

		// A CharacterTapped listener may set this to true to claim the tap; only an unclaimed tap
		// falls through to selection.
		bool tapped = false;

		BattleEvents.CharacterTapped(source, ref tapped);

		if (tapped == false)
		{
			BattleEvents.CharacterSelected(source);
		}
	}


	/// <summary>
	/// Charging starts only after a turn start has set CanCharge, and only for a character on the
	/// local account's team.
	/// </summary>
	public void OnPointerDown(PointerEventData eventData)
	{
		if (CanCharge == false)
		{
			return;
		}

		CharacterManager source = BattleManager.GetCharacterManager(SourceCharacterGuid);
		if (source == null)
		{
			return;
		}

		if (source.TeamId != Account.AccountID)
		{
			return;
		}

		source.BeginCharging();
	}


	/// <summary>
	/// Unlike OnPointerDown, release does not check CanCharge, so for the local team's character a
	/// release always ends charging.
	/// </summary>
	public void OnPointerUp(PointerEventData eventData)
	{
		CharacterManager source = BattleManager.GetCharacterManager(SourceCharacterGuid);
		if (source == null)
		{
			return;
		}

		if (source.TeamId != Account.AccountID)
		{
			return;
		}

		source.EndCharging();
	}


	/// <summary>
	/// Each instance is reached through CharacterManager.Clickable; characters without one are
	/// skipped.
	/// </summary>
	public static void ClickAllOff()
	{
		if(BattleManager.Instance == null)
		{
			return;
		}

		foreach (CharacterManager cm in BattleManager.Instance.CharacterManagers)
		{
			if(cm.Clickable != null)
			{
				cm.Clickable.CanClick = false;
			}
		}
	}


	public static void ClickAllOn()
	{
		if (BattleManager.Instance == null)
		{
			return;
		}

		foreach (CharacterManager cm in BattleManager.Instance.CharacterManagers)
		{
			if (cm.Clickable != null)
			{
				cm.Clickable.CanClick = true;
			}
		}
	}


	public void OnDestroy()
	{
		BattleEvents.OnAbilityConfirmed -= AbilityConfirmedDel;
		BattleEvents.OnRoundEndIn -= RoundEndInDel;
		BattleEvents.OnBattleEndIn -= BattleEndInDel;
		BattleEvents.OnTurnStartIn -= TurnStartInDel;
	}
}
