/*
 * Spawns a loot bag above a defeated character and credits its gold to the battle total at once.
 * It then plays a drop, idle and shake timeline and opens the bag automatically. A static list
 * tracks live bags so that PopAllLootBags can open them one after another. The progress state
 * gates every path to OpenSequence: tap, timer and pop request each require Dropped. OpenSequence
 * sets Opened before anything else, so a bag opens only once. Opening shows floating gold text,
 * removes the bag from the list and destroys it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TorlaNex.MightAndMayhem.Client.Data;
using Random = System.Random;

using TorlaNex.MightAndMayhem.Client.Models;
public class BattleLootBag : MonoBehaviour
{
	private enum Progressions
	{
		Init,
		Dropped,
		Opened,
		Completed
	}
	[HideInInspector]
	public CharacterManager Owner;
	/// <summary>
	/// Bags join this list in Init and leave it in OpenSequence. Destroyed bags compare equal to
	/// null in Unity, which is why PopAllLootBags skips null entries.
	/// </summary>
	public static List<BattleLootBag> ActiveLootBags = new List<BattleLootBag>();
	int LootValue;
	Progressions progress = Progressions.Init;

	public static void PopAllLootBags()
    {
        float delay = 0f;
        foreach(BattleLootBag bag in ActiveLootBags)
        {
            if (bag != null)
            {
                // The delays stack per live bag, so three bags open after 0.3, 0.6 and 0.9
                // seconds.
                delay += 0.3f;
                bag.PopOnDemand(delay);
            }
        }
    }

    public static void Show(CharacterManager cm)
    {
        if (cm == null)
            return;

        // The prefab is loaded and instantiated. If it lacks the component, the component is added
        // before Owner is set and Init runs.
        GameObject obj = Instantiate(Resources.Load("UI/Prefabs/Assets/Lootbag") as GameObject);
        if (obj != null)
        {
            obj.SetActive(true);
            BattleLootBag bag = obj.GetComponent<BattleLootBag>();
            if (bag == null)
            {
                bag = obj.AddComponent<BattleLootBag>();
            }
            bag.Owner = cm;
            bag.Init();
        }
    }
	public void Init()
	{
		ParticleSystem[] systems = gameObject.GetComponentsInChildren<ParticleSystem>();
		for (int i = 0; i < systems.Length; i++)
		{
			var emission = systems[i].emission;
			emission.enabled = false;
			systems[i].Stop();
		}

		SkinnedMeshRenderer smr = gameObject.GetComponentInChildren<SkinnedMeshRenderer>();
		smr.enabled = true;

		// Front-page battles base loot on half the player's level, rounded and capped by the
		// tournament default level. For example, player level 30 gives 15, or the cap if the cap
		// is lower. Other battles use the owner's level.
		if(BattleSystem.CurrentBattle.BattleData.BattleType == TorlaNex.MightAndMayhem.Client.Models.BattleSystem.BattleTypes.FrontPage)
		{
            LootValue = CharacterData.GetLootValue(System.Math.Min(EliteTournament.DefaultCharacterLevel,
                Mathf.RoundToInt(Account.account.PlayerLevel * 0.5f)));
        }
		else
        {
			LootValue = CharacterData.GetLootValue(Owner.CachedCharacter.Level);
		}

		// The gold is credited when the bag spawns, not when it opens.
		BattleManager.Instance.GoldLooted += LootValue;
		ActiveLootBags.Add(this);
		StartCoroutine(Begin());
	}

    public void PopOnDemand(float delay)
    {
        StartCoroutine(PopOnDemand_Sequence(delay));
    }

    private IEnumerator PopOnDemand_Sequence(float delay)
    {
        yield return new WaitForSeconds(delay);
        // This waits for Begin to reach Dropped. If the bag is already Opened, nothing more
        // happens.
        while(progress == Progressions.Init)
        {
            yield return null;
        }

        if (progress == Progressions.Dropped)
        {
            StartCoroutine(OpenSequence());
        }
    }
	IEnumerator Begin()
	{
		if (Owner == null)
			yield break;

		Transform t = gameObject.transform;
		Transform ct = Owner.GetWorldObject().transform;

		if (t == null)
			yield break;
		if (ct == null)
			yield break;

		progress = Progressions.Init;

		t.localEulerAngles = Vector3.zero;

        //Scale lootbag drop effect to 0.01% of current size to prevent cases of creating a lootbag and immediately destroying it, there by keeping the lootbag in the victory screen.
        t.localScale = Vector3.one * 0.0001f;
		Vector3 ctp = ct.position;
		// The bag is placed 4.56 units above the character, with its z position halved.
		t.position = new Vector3(ctp.x, ctp.y + 4.56f, ctp.z / 2);

		gameObject.layer = LayerMask.NameToLayer("Default");
		DisplayUtils.SetLayerRecursively(t, "Default");

		BlobShadow.Create(t);
		gameObject.name = "Lootbag_" + Owner.CachedCharacter.GetName();

		// The timeline runs 2 s hidden, a 1 s fall, 5 s idle and a 1 s shake, then opens about 9 s
		// after spawning.
		yield return new WaitForSeconds(2f);

		ParticleSystem[] systems = gameObject.GetComponentsInChildren<ParticleSystem>();
		for (int i = 0; i < systems.Length; i++)
		{
			var emission = systems[i].emission;
			emission.enabled = true;
			systems[i].Play();
		}

		t.localScale = Vector3.one;
		gameObject.GetComponentInChildren<Animation>().Play("fall");
		yield return new WaitForSeconds(1f);

		gameObject.GetComponentInChildren<Animation>().Play("idle");
		progress = Progressions.Dropped;

		yield return new WaitForSeconds(5f);

		LeanTween.shakeRotation(gameObject, 20f, 1f, true);

		yield return new WaitForSeconds(1f);

		// The state is checked again because a tap or a pop request may have opened the bag during
		// the waits.
		if (progress == Progressions.Dropped)
		{
			StartCoroutine(OpenSequence());
		}

	}
	IEnumerator FlashSequence()
	{
		Renderer r = gameObject.GetComponentInChildren<SkinnedMeshRenderer>();
		float customWait = .2f;
		while (progress == Progressions.Dropped)
		{
			if (customWait > 0f)
			{
				if (r != null)
				{
					r.enabled = !r.enabled;
				}
				yield return new WaitForSeconds(customWait);
				// Each toggle shortens the wait by 0.01 s, starting from 0.2 s. After about 20
				// flashes the wait reaches 0 and the bag opens.
				customWait -= .01f;
			}
			else
			{
				StartCoroutine(OpenSequence());
			}
		}
	}
	IEnumerator OpenSequence()
	{
		// The state is set first so that any later tap, pop or timer check sees Opened and does
		// not start a second open.
		progress = Progressions.Opened;
		ParticleSystem[] systems = gameObject.GetComponentsInChildren<ParticleSystem>();
		for (int i = 0; i < systems.Length; i++)
		{
			var emission = systems[i].emission;
			emission.enabled = false;
		}

		gameObject.GetComponentInChildren<Animation>().Play("open");
		yield return new WaitForSeconds(.3f);

		Renderer r = gameObject.GetComponentInChildren<SkinnedMeshRenderer>();
		r.enabled = false;

		DisplayUtils.AttachParticle("Battle_LootBag_Open", transform.Find("Model/b_Origin/b_Sack"), false);
		// The floating text shows the loot value followed by the gold currency icon, for example
		// "+25" and the icon.
		BattleHUD.ShowFloatingText(Owner, string.Format("+{0}{1}", LootValue.ToString(), DisplayUtils.GetCurrencyIcon(CurrencyTypes.Gold)), QueuedTextTriggers.Immediate);

		yield return new WaitForSeconds(.35f);

		for (int i = 0; i < systems.Length; i++)
		{
			var emission = systems[i].emission;
			emission.enabled = false;
			systems[i].Stop();
		}

		if (ActiveLootBags.Contains(this))
		{
			ActiveLootBags.Remove(this);
		}

		if (gameObject != null)
			Destroy(gameObject);
	}

	/// <summary>
	/// Only a bag in the Dropped state reacts to a tap.
	/// </summary>
	public void OnMouseUpAsButton()
	{
		if (progress == Progressions.Init)
		{
			//nothing
		}
		else if (progress == Progressions.Dropped)
		{
			StartCoroutine(OpenSequence());
		}
		else if (progress == Progressions.Opened)
		{
			//nothing
		}
		else if (progress == Progressions.Completed)
		{
			//nothing
		}
	}
}
