/*
 * Runs one ability's battle cinematic on a character. Init subscribes to BattleEvents, finds which
 * slot this component occupies, and pairs it with a BaseAbility of the same slot, adding one by
 * type if none exists. Activate either hands the sequence to that BaseAbility and marks the
 * ability as animating, or, for battle boosts, fires projectiles and source and target effects
 * itself and then calls AffectTarget after a delay. AffectTarget raises VisualImpact for the
 * cached targets once per activation, guarded by affectTargetCalled. Event handlers then update
 * target positions, move the character back to its origin and, on arrive-back, start the next
 * ability cinematic, while CachedTargets is shared by the effect and hit methods and cleared at
 * several points so it gets rebuilt.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TorlaNex.MightAndMayhem.Client.Models;


//<summary>
//Controls ability behavior for cinematic battles.
//</summary>
public class CinematicAbility : MonoBehaviour 
{
    /// <summary>
    /// Chooses which BaseAbility subclass Init adds and whether Activate takes the battle-boost
    /// path; BattleBoost skips the BaseAbility lookup entirely and leaves BaseAbilityRef unset.
    /// </summary>
    public CinematicAbilityType CineAbilityType;

    /// <summary>
    /// Source and target effects are indexed in parallel: PlayBattleBoost(i) plays entry i of both
    /// lists, and the battle-boost coroutines loop up to the longer of the two.
    /// </summary>
    public List<CinematicEffect> SourceEffect = new List<CinematicEffect>();
	public List<CinematicEffect> TargetEffect = new List<CinematicEffect>();
    /// <summary>
    /// Used only on the battle-boost path; the first entry's Time sets the delay before the boost
    /// effects and AffectTarget run, and each entry is shot once at every cached target.
    /// </summary>
    public List<CinematicProjectileEffect> ProjectileEffect = new List<CinematicProjectileEffect>();

    /// <summary>
    /// Target of ScaleObject; ScaleBy is added to its local scale on each call, so repeated calls
    /// accumulate.
    /// </summary>
    public GameObject ObjectToScale;
	public float ArriveBackEventDelay = 0f;

    /// <summary>
    /// Delay before the battle-boost hit animations, and, when there are no projectile effects, the
    /// wait between playing the boost effects and calling AffectTarget.
    /// </summary>
    [HideInInspector]
    public float BattleBoostDelay;

    [HideInInspector]
    public float moveToTime = 0.5f;

    /// <summary>
    /// Duration and delay of the tween in OnAbilityAnimationComplete that returns the character to
    /// BaseAbilityRef.OriginPos.
    /// </summary>
    [HideInInspector]
    public float moveBackTime = 0.5f;

    [HideInInspector]
    public float moveToDelay = 0.0f;

    [HideInInspector]
    public float moveBackDelay = 0.0f;

    /// <summary>
    /// Compared against Ability05 in Init to decide whether AbilitySlot is computed, and turned
    /// into a "Base Layer.&lt;name&gt;" hash so the effect and hit methods act only while that
    /// animator state is current.
    /// </summary>
    [HideInInspector]
    public AnimationNames AnimationName;

    /// <summary>
    /// One-based position of this component among the CinematicAbility components on the source's
    /// world object; used to match a BaseAbility and to reject PlayTargetEffectProjectile calls
    /// meant for another ability. Stays 0 when the slot search does not run or finds no match.
    /// </summary>
    [HideInInspector]
    public int AbilitySlot;

    [HideInInspector]
    public CharacterManager SourceCharacter;

    [HideInInspector]
    public BattleAbility SourceAbility;

    [HideInInspector]
	public Animator Anim;

    [HideInInspector]
    public BaseAbility BaseAbilityRef;

    [HideInInspector]
    public Vector3 ScaleBy;

    [HideInInspector]
    public List<GameObject> Targets = new List<GameObject>();

    /// <summary>
    /// Built lazily by GetTargets and cleared by PlayTargetEffectProjectile,
    /// OnAbilityAnimationComplete and any character defeat, so the list is recomputed from the
    /// ability's effects on its next use.
    /// </summary>
    [HideInInspector]
    public List<CharacterManager> CachedTargets = new List<CharacterManager>();

    BQAudioEvent battleBoostAudio = null;

    /// <summary>
    /// Reset by Activate and set by AffectTarget, so visual impacts fire once per activation even
    /// when both a coroutine and OnAbilityAnimationComplete reach AffectTarget.
    /// </summary>
    bool affectTargetCalled = false;


    //<summary>
    //Called on BattleCharacterManager.Init().
    //</summary>
    public void Init(CharacterManager _Source, BattleAbility _AbilityRef)
    {
        // The static event subscriptions keep this component reachable from BattleEvents until
        // OnDestroy removes them; calling Init twice would register each handler twice.
        BattleEvents.OnAbilityAnimationComplete += OnAbilityAnimationComplete;
        BattleEvents.OnAbilityComplete += OnAbilityComplete;
        BattleEvents.OnClientCharacterDefeated += OnClientCharacterDefeated;
        BattleEvents.OnCharacterArriveBack += OnCharacterArriveBack;

        SourceCharacter = _Source;
        SourceAbility = _AbilityRef;
        // Back-reference that lets the BattleAbility reach this cinematic component.
        SourceAbility.CinematicAbilityRef = this;



        // Anim is the first Animator under this object; PlaySourceEffect and PlayTargetEffect
        // return early without it.
        Anim = GetComponentInChildren<Animator>();

        //Find the slot this ability was stored in so we can reference the BaseAbility component
        if(AnimationName <= AnimationNames.Ability05)
        {
            // Counting starts at 1 and compares by reference in GetComponents order, so if this is
            // the second CinematicAbility on the world object, AbilitySlot becomes 2. Animation
            // names past Ability05 leave AbilitySlot unchanged.
            int index = 1;
            foreach(CinematicAbility cc in SourceCharacter.GetWorldObject().GetComponents<CinematicAbility>())
            {
                if(cc == this)
                {
                    AbilitySlot = index;
                    break;
                }

                index++;
            }
        }

        if(CineAbilityType != CinematicAbilityType.BattleBoost)
        {
            // The loop does not break, so the last BaseAbility whose slot matches wins. If none
            // matches, a new component of the configured type is added and initialised with this
            // component.
            BaseAbility[] abilityslots = gameObject.GetComponents<BaseAbility>();
            foreach(BaseAbility ba in abilityslots)
            {
                if(ba.AbilitySlot == AbilitySlot)
                {
                    BaseAbilityRef = ba;
                }
            }

            if( BaseAbilityRef == null)
            {
                BaseAbilityRef = AddCinematicAbilityComponent(CineAbilityType);
                BaseAbilityRef.Init(this);
            }
        }

        // The audio component is looked up only once, so a repeated Init keeps the first
        // BQAudioEvent it found.
        if(SourceAbility.IsBattleBoost && battleBoostAudio == null)
        {
            battleBoostAudio = GetComponent<BQAudioEvent>();
            battleBoostAudio.Init();
        }
    }

    /// <summary>
    /// Maps each CinematicAbilityType to the BaseAbility subclass added to this GameObject.
    /// BattleBoost falls back to a plain BaseAbility with a warning, and any other value logs an
    /// error and returns null.
    /// </summary>
    BaseAbility AddCinematicAbilityComponent(CinematicAbilityType type)
    {
        switch(type)
        {
            case CinematicAbilityType.BeamToTarget:
                return gameObject.AddComponent<BeamToTargetAbility>();
            case CinematicAbilityType.Melee:
                return gameObject.AddComponent<MeleeAbility>();
            case CinematicAbilityType.Projectile:
                return gameObject.AddComponent<ProjectileAbility>();
            case CinematicAbilityType.Ranged:
                return gameObject.AddComponent<RangedAbility>();
            case CinematicAbilityType.Self:
                return gameObject.AddComponent<SelfAbility>();
            case CinematicAbilityType.BattleBoost:
                Debug.LogWarning("Attempted to add Component [BattleBoostAbility] which does not exist. Defaulting to [BaseAbility]");
                return gameObject.AddComponent<BaseAbility>();
            default:
                Debug.LogError(string.Format("Unable to locate Component for CinematicAbilityType [{0}]", type));
                return null;
        }
    }

    //<summary>
    //Called on AbilityWindow.Attack().
    //</summary>
    public void Activate()
    {
		// Clearing the guard first lets AffectTarget run again for this new activation.
		affectTargetCalled = false;

        if( CineAbilityType != CinematicAbilityType.BattleBoost)
        {
            // Non-boost abilities delegate movement and timing to the BaseAbility subclass;
            // AbilityAnimating marks this ability as in progress until OnCharacterArriveBack
            // clears it.
            BaseAbilityRef.Activate(this);

			BattleManager.Instance.AbilityAnimating = SourceAbility;

        }
        else
        {
            if(ProjectileEffect.Count > 0)
            {
                // The first projectile's travel time is the delay before the boost effects and
                // AffectTarget run, so impacts line up with its arrival; a Time of 0.8 starts them
                // 0.8 s after the projectiles are launched in this same frame.
                StartCoroutine(_delayAffectTarget(ProjectileEffect[0].Time));

                for(int i = 0; i < ProjectileEffect.Count; i++)
                {
                    BattleBoostShoot(i);
                }
            }
            else
            {
                // Without projectiles, the effects play immediately and only AffectTarget waits
                // for BattleBoostDelay.
                StartCoroutine(_delayAffectTargetNonProjectile(BattleBoostDelay));
            }
            
            if(battleBoostAudio != null)
            {
                battleBoostAudio.PlayAudio((int)BQAudioEvent.AudioEventName.BattleBoost12);
            }
        }

		// Raised on both the boost and the non-boost path.
		BattleEvents.CinematicAbilityActivate(SourceAbility);
    }


    //Caches the BattleAbility targets
    public List<CharacterManager> GetTargets()
    {
        // The list is rebuilt only when it is empty, so a non-empty cache from an earlier call is
        // returned unchanged until one of the Clear calls empties it.
        if(CachedTargets.Count == 0)
        {
            for(int i = 0; i < SourceAbility.BattleAbilityEffects.Count; i++)
            {
				// Every target of the first effect is taken; for later effects, only targets whose
				// TeamId differs from that effect's TeamId are added. Duplicates are skipped, so a
				// character hit by effects 0 and 2 appears once.
				foreach(CharacterManager cm in SourceAbility.BattleAbilityEffects[i].cachedTargets)
                {
                    //Ignore healed allies and buffed allies. Don't ignore debuffed enemies.
                    if ( ( i == 0) || ( cm.TeamId != (SourceAbility.BattleAbilityEffects[i].TeamId) ) ) 
                    {
                        if( CachedTargets.Contains(cm) )
                        {
                            continue;   
                        }
                        CachedTargets.Add( cm );
                    }   
                }
            }
        }
        return CachedTargets;
    }

	/// <summary>
	/// Plays TargetEffect[i] on one given target, filtered by ability slot, a chance roll and the
	/// presence of a prefab. Placement prefers a child whose name matches targetBoneString, either
	/// parented to it or placed at its world position; otherwise the effect goes at the target's
	/// position plus Offset.
	/// </summary>
	public void PlayTargetEffectProjectile(int i, int abilitySlot, GameObject target)
	{
        if (abilitySlot != AbilitySlot)
        {
            Debug.Log("Wrong Ability");
            return; //Ensures this happens to correct ability
        }
        // An out-of-range index is ignored; with two target effects, i = 2 returns here.
        if (i > TargetEffect.Count - 1)
        {
            return;
        }

        if (TargetEffect[i] != null)
        {
            if(target != null)
            { 
                //Roll the dice for a chance effect
                float random = MathUtils.GetRandomFloat(0f, 1f);

                // The roll is compared with a strict less-than against Chance, so a Chance of 0
                // never plays the effect.
                if(random < TargetEffect[i].Chance)
                {
                    if (TargetEffect[i].EffectToPlay != null)
                    {
                        //If targetBone isn't none, convert it to string and cache the GameObject on the target.
                        Transform[] childTransforms = target.gameObject.GetComponentsInChildren<Transform>();
                        // The match is cached on the shared TargetEffect entry. Unlike
                        // PlayTargetEffect, this method does not reset SpawnBone first, so a value
                        // from an earlier call stays when no child matches.
                        foreach (Transform t in childTransforms)
                        {
                            if (t.name == TargetEffect[i].targetBoneString.ToString())
                            {
                                TargetEffect[i].SpawnBone = t.gameObject;
                                break;
                            }
                        }

                        Transform p;

                        //Instantiate the effect.
                        if (TargetEffect[i].SpawnBone != null)
                        {
                            //If parented, set the parent to the targetBone.
                            if (TargetEffect[i].Parented)
                            {
                                Debug.Log("Getting an effect and playing it");
                                // Passing false leaves the pooled object inactive, so its
                                // transform can be set before SetActive; a null result ends the
                                // method without clearing CachedTargets.
                                GameObject obj = CFX_SpawnSystem.Instance.GetNextObject(TargetEffect[i].EffectToPlay, false);
                                if (obj == null) { return; }
                                p = obj.transform;
                                Transform original = TargetEffect[i].EffectToPlay.transform;
                                p.SetParent(TargetEffect[i].SpawnBone.transform);
                                // When parented, the prefab's world position is reused as a local
                                // offset from the bone, and Offset is added to it.
                                p.localPosition = original.position + TargetEffect[i].Offset;
                                p.localRotation = original.rotation;
                                obj.SetActive(true);
                            }
                            else
                            {
                                GameObject obj = CFX_SpawnSystem.Instance.GetNextObject(TargetEffect[i].EffectToPlay, false);
                                if (obj == null) { return; }
                                p = obj.transform;
                                p.position = TargetEffect[i].SpawnBone.transform.position + TargetEffect[i].Offset;
                                p.rotation = TargetEffect[i].EffectToPlay.transform.rotation;
                                obj.SetActive(true);
                            }
                        }
                        else
                        {
							Debug.Log("Getting an effect and playing it");
							GameObject obj = CFX_SpawnSystem.Instance.GetNextObject(TargetEffect[i].EffectToPlay, false);
                            if (obj == null) { return; }
                            p = obj.transform;
                            p.position = target.transform.position + TargetEffect[i].Offset;
                            p.rotation = TargetEffect[i].EffectToPlay.transform.rotation;
                            obj.SetActive(true);
                        }
                    }
                    else { Debug.Log("TargetEffect[i] NULL"); }
                }
                
                else
                {
                    Debug.Log("Failed Random Check");
                }
            }
        }
        else
        {
            Debug.Log("Target Effect null");
        }

        // On the paths that reach here, the cache is emptied so the next GetTargets call rebuilds
        // it.
        CachedTargets.Clear();
    }

//<summary>
//Triggers after an ability animation has completed and returns the Source back to Origin.
//</summary>
    void OnAbilityAnimationComplete(BattleAbility ability)
    {

        // Every CinematicAbility receives this static event, so the checks below narrow it to this
        // ability and then to its own source character.
        if(SourceAbility == null)
        {
            return;
        }

        if(SourceAbility != ability)
        {
            return;
        }

        // Raises the visual impacts if nothing has called AffectTarget yet in this activation; the
        // guard prevents a second run.
        if(!affectTargetCalled)
            AffectTarget();

        // Emptied after each animation so the next activation reads fresh targets.
        CachedTargets.Clear();

		//This should only ever get called on the unit belonging to this cinematic ability
        if(SourceCharacter == null)
        {
            return;
        }

        if(SourceCharacter != ability.SourceCharacter)
        {
            return;
        }

        // A dead source is put back by its BaseAbility instead of being tweened; a living one
        // tweens its local position to OriginPos over moveBackTime after moveBackDelay.
        if(SourceCharacter.CachedCharacter.IsDead)
        {
            BaseAbilityRef.ResetPosition(this);
            return;
        }

		//If the character is still alive, move it back
        LeanTween.moveLocal(gameObject, BaseAbilityRef.OriginPos, moveBackTime).setDelay(moveBackDelay).setOnComplete(()=>
        { 
        });
    }

	/// <summary>
	/// Clears the animating marker and starts the next cinematic once this ability's source has
	/// returned; for battle boosts, AffectTarget raises this event itself.
	/// </summary>
	void OnCharacterArriveBack(BattleAbility ability)
	{
        if (SourceAbility == null)
        {
            return;
        }

        if (SourceAbility != ability)
        {
            return;
        }

        //Used for CinematicAbilities that are not not Projectiles, BeamToTarget etc
        BattleManager.Instance.AbilityAnimating = null;

		BattleManager.BeginNextAbilityCinematic();
	}

    //<summary>
    //Triggers after an ability has successfully done damage/healing. Updates the CinematicAbility.BaseAbility.OriginPos and TargetPos
    //</summary>
    void OnAbilityComplete(BattleAbility ability, CharacterManager target, bool success)
    {
        // Battle boosts have no BaseAbilityRef, so they skip the position update.
        if(CineAbilityType == CinematicAbilityType.BattleBoost)
        {
            return;
        }

        if (ability == null)
        {
            return;
        }

        if(ability.BattleAbilityEffects == null)
        {
            return;
        }

        if(ability.BattleAbilityEffects.Count<1)
        {
            return;
        }

        if(SourceAbility != ability)
        {
            return;
        }

        if(SourceCharacter == null)
        {
            return;
        }

        if(SourceCharacter != ability.SourceCharacter)
        {
            return;
        }

        if(BaseAbilityRef == null)
        {
            return;
        }

        // Origin is reset to the character's starting position each time. The target is the first
        // character among the first effect's targets that is not yet visually dead; if the first
        // cached target already shows as dead, the second one's transform is used.
        BaseAbilityRef.OriginPos = SourceCharacter.StartingPosition;

        Transform p = null;

        foreach(CharacterManager cm in ability.BattleAbilityEffects[0].cachedTargets)
        {
            if(!cm.isVisuallyDead)
            {
                p = cm.GetWorldObject().transform;
                break;
            }
        }

        // When every first-effect target is visually dead, TargetPos and TargetRot keep their
        // previous values.
        if(p == null)
        {
            Debug.Log("CinematicAbility.OnAbilityActivated::Couldn't find a target transform that is alive ["
                 + Localization.GetString(ability.AbilityData.NameId) + "]");
            return;
        }

        BaseAbilityRef.TargetPos = p.position;
        BaseAbilityRef.TargetRot = p.rotation.eulerAngles;
    }

    /// <summary>
    /// Any character's defeat empties the cache, not only this one's, so GetTargets rebuilds it on
    /// the next call.
    /// </summary>
    void OnClientCharacterDefeated(CharacterManager source)
    {
        CachedTargets.Clear();
    }

    ///<summary>
    /// Handles Battle Boost Effects
    ///</summary>
    void PlayBattleBoost(int i)
    {
        //Do source affect
        if(i < SourceEffect.Count && SourceEffect[i] != null)
        {
            // The source half plays SourceEffect[i] at this object's position plus Offset, with no
            // chance roll and no bone lookup.
            GameObject so = CFX_SpawnSystem.Instance.GetNextObject(SourceEffect[i].EffectToPlay, false);
            // The effect is placed at this unit's position plus the offset.
            if(so != null)
            {
                so.transform.position = transform.position + SourceEffect[i].Offset;
                so.SetActive(true);
            }
        }

        //Do target affect
        if(i >= TargetEffect.Count || TargetEffect[i] == null)
        {
            // When TargetEffect has fewer entries than SourceEffect, higher indices play only the
            // source effect and also skip the hit animations below.
            return;
        }

        //Get the CachedTargets
        foreach(CharacterManager cm in GetTargets())
        {
            //Continue if something is NULL
            if(TargetEffect[i].EffectToPlay == null)
            {
                continue;
            }

            if (cm == null)
            {
                continue;
            }

            if(cm.GetWorldObject() == null)
            {
                continue;
            }

            //Roll the dice and ensure the chance effect is met
            if(MathUtils.GetRandomFloat(0f, 1f) < TargetEffect[i].Chance)
            {
                //If targetBone isn't none, convert it to string and cache the GameObject on the target.
                Transform[] childTransforms = cm.GetWorldObject().GetComponentsInChildren<Transform>();

                // There is no break, so the last child with a matching name is used; when none
                // matches, SpawnBone keeps its value from earlier targets or calls.
                foreach (Transform t in childTransforms)
                {
                    if (t.name == TargetEffect[i].targetBoneString.ToString())
                    {
                        TargetEffect[i].SpawnBone = t.gameObject;
                    }
                }

                //Get the next effect, but dont activate yet
                GameObject to = CFX_SpawnSystem.Instance.GetNextObject(TargetEffect[i].EffectToPlay, false);

                //Set the transform of the effect
                if(to != null)
                {
                    Transform o;

                    if (TargetEffect[i].SpawnBone != null)
                    {
                        if (TargetEffect[i].Parented)
                        {
                            o = to.transform;
                            Transform t = TargetEffect[i].EffectToPlay.transform;
                            o.SetParent(TargetEffect[i].SpawnBone.transform);
                            o.localPosition = t.position + TargetEffect[i].Offset;
                            o.localRotation = t.transform.rotation;
                        }
                        else
                        {
                            o = to.transform;
                            o.position = TargetEffect[i].SpawnBone.transform.position + TargetEffect[i].Offset;
                            o.rotation = TargetEffect[i].EffectToPlay.transform.rotation;
                        }
                    }
                    else
                    {
                        o = to.transform;
                        o.position = cm.GetWorldObject().transform.position + TargetEffect[i].Offset;
                        o.rotation = TargetEffect[i].EffectToPlay.transform.rotation;
                    }

                    //Activate the effect
                    to.SetActive(true);
                }                    
            }
        }

        // Hit animations follow the first effect's targeting method. For Self, every cached target
        // gets a Hit trigger after BattleBoostDelay; otherwise only targets whose CinematicAbility
        // source team differs from the ability's team do, and targets without a CinematicAbility
        // are skipped. This runs for each index that reaches this point, so three such entries
        // schedule three triggers per target.
        if(SourceAbility.AbilityData.EffectList[0].TargetingMethod == TargetingMethods.Self)
        {
            foreach(CharacterManager cm in GetTargets())
            {
                StartCoroutine(DelayPlayHitAnim(1, BattleBoostDelay, cm.GetWorldObject()));
            }
        }
        else
        {
            foreach(CharacterManager cm in GetTargets())
            {
                CinematicAbility ca = cm.GetWorldObject().GetComponent<CinematicAbility>();
                if(ca == null)
                {
                    continue;
                }
                if(SourceAbility.TeamId != ca.SourceCharacter.TeamId)
                {
                    StartCoroutine(DelayPlayHitAnim(1, BattleBoostDelay, cm.GetWorldObject()));
                }
            }
        }       
    }


    //Runs the Ienumerator to spawn and activate a projectile effect and animate it to the parent object
    void BattleBoostShoot(int i)
    {
        // An index past the end is ignored; with three projectile effects, i = 3 returns here.
        if(i+1 > ProjectileEffect.Count)
        {
            return;
        }

        // One projectile is spawned for each cached target for this entry.
        var list = GetTargets();

        foreach(CharacterManager cm in list)
        {
            if(ProjectileEffect[i] != null)
            {
                if(ProjectileEffect[i].EffectToPlay != null)
                {
                    //Spawn the projectile
                    GameObject p = CFX_SpawnSystem.Instance.GetNextObject(ProjectileEffect[i].EffectToPlay, false);
                    Transform o = p.transform;
                    
                    o.rotation = ProjectileEffect[i].EffectToPlay.transform.rotation;
                    // The destination defaults to the target's root position and is replaced by
                    // the last child whose name matches targetBoneString.
                    Vector3 meshToAnimateTo = cm.GetWorldObject().transform.position;

                    //Spawn and animate it to the correct location
                    Transform[] childTransforms = cm.GetWorldObject().GetComponentsInChildren<Transform>();
                    
                    foreach (Transform t in childTransforms)
                    {
                        if (t.name == ProjectileEffect[i].targetBoneString.ToString())
                        {
                            meshToAnimateTo = t.position;
                        }
                    }

					//If it spawns before the character can cast their spell, the effect will be wrong
                    o.position = meshToAnimateTo + new Vector3(0,ProjectileEffect[i].YOffset,0) + ProjectileEffect[i].Offset;

                    p.SetActive(true);
                    // The projectile starts YOffset above the destination plus Offset and moves
                    // linearly over Time; with a YOffset of 5 and a zero Offset, it starts 5 units
                    // above the bone.
                    LeanTween.moveLocal(p, meshToAnimateTo, ProjectileEffect[i].Time).setEase(LeanTweenType.linear);
                    StartCoroutine(TurnOffProjectile(p, ProjectileEffect[i].Time));
                }
            }
        }
    }

    /// <summary>
    /// After the flight time, hands the projectile to DelayStopParticleEmission. Delay is set only
    /// when the component is newly added, so a pooled object used again keeps its first Delay.
    /// </summary>
    IEnumerator TurnOffProjectile(GameObject projectile, float delay)
    {
        yield return new WaitForSeconds(delay);

        if(projectile != null)
        { 
            DelayStopParticleEmission p = projectile.GetComponent<DelayStopParticleEmission>();
            if(p == null)
            {
                p = projectile.AddComponent<DelayStopParticleEmission>();
                p.Delay = delay;
            }
        }
    }

    ///<summary>
    /// We want to make sure the targets play their "Hit" stances upon Projectile Collision. PlayHitAnim can't be used because
    /// coroutines should not be called of inactive objects
    ///</summary>
    IEnumerator DelayPlayHitAnim(int anim, float delay, GameObject target)
    {
        // Waiting first means the null and death checks see the target's state at hit time. The
        // anim value selects the trigger: 0 HitWeak, 1 Hit, 2 Death. The hit triggers are skipped
        // when the animator speed is at or below 0.01, while Death is set regardless.
        yield return new WaitForSeconds(delay);

        if(target != null)
        {
            Animator tAnim = target.GetComponentInChildren<Animator>();

            if(tAnim == null)
            {
                yield break;
            }

            CinematicAbility targetCinematic = target.GetComponent<CinematicAbility>();

            // A target already shown as dead gets no trigger.
            if(targetCinematic != null && targetCinematic.SourceCharacter != null && targetCinematic.SourceCharacter.isVisuallyDead)
            {
                yield break;
            }

            switch(anim)
            {
                case 0:
                    if(tAnim.speed > 0.01f)
                    {
                        tAnim.SetTrigger("HitWeak");
                    }
                    break;
                case 1:
                    if(tAnim.speed > 0.01f)
                    {
                        tAnim.SetTrigger("Hit");
                    }
                    break;
                case 2:
                    tAnim.SetTrigger("Death");
                    break;
            }
        }
    }

    /// <summary>
    /// Waits first, then plays every effect index before AffectTarget. rangeMax is the longer
    /// list's count, so 2 target and 3 source effects give indices 0 to 2.
    /// </summary>
    IEnumerator _delayAffectTarget(float delay)
    {
        yield return new WaitForSeconds(delay);

        int i = 0;
        int rangeMax = TargetEffect.Count > SourceEffect.Count? TargetEffect.Count : SourceEffect.Count;
        for(i = 0; i < rangeMax; i++)
        {
            PlayBattleBoost(i);
        }

        i = 0;
        AffectTarget();
    }

    /// <summary>
    /// Unlike the projectile variant, this plays the effects at once and waits only before
    /// AffectTarget.
    /// </summary>
    IEnumerator _delayAffectTargetNonProjectile(float delay)
    {
        int i = 0;
        int rangeMax = TargetEffect.Count > SourceEffect.Count? TargetEffect.Count : SourceEffect.Count;

        for(i = 0; i < rangeMax; i++)
        {
            PlayBattleBoost(i);
        }

        i = 0;

        yield return new WaitForSeconds(delay);
        AffectTarget();
    }

    //<summary>
    //Unsubscribes from the battle events and deactivates the base ability.
    //</summary>
    public void OnDestroy()
    {        
        // Removing the static handlers stops events from reaching a destroyed component.
        BattleEvents.OnAbilityAnimationComplete -= OnAbilityAnimationComplete;
        BattleEvents.OnAbilityComplete -= OnAbilityComplete;
        BattleEvents.OnClientCharacterDefeated -= OnClientCharacterDefeated;
        BattleEvents.OnCharacterArriveBack -= OnCharacterArriveBack;

        if(BaseAbilityRef != null)
        {
            BaseAbilityRef.Deactivate();
        }
    }

    //<summary>
    //Plays Ability source effect.
    //</summary>
    public void PlaySourceEffect(int i)
    {
        // Spawns SourceEffect[i] only while the animator's base layer is in the state named by
        // AnimationName; here the roll passes when it is less than or equal to Chance.
        if(Anim == null)
        {
            return;
        }

        if (i > SourceEffect.Count - 1)
        {
            return;
        }

        float random = MathUtils.GetRandomFloat(0f, 1f);

        if(random <= SourceEffect[i].Chance)
        {
            if (Anim == null)
            {
                return;
            }

            //Check for animator status and ensure the player's not setttings a trigger for an animation that isn't playing
			AnimatorStateInfo stateInfo = Anim.GetCurrentAnimatorStateInfo(0);
            // The hash uses the full path "Base Layer." plus the enum name, so it matches only a
            // layer-0 state with exactly that name.
            int currentAnimationID = Animator.StringToHash("Base Layer." + AnimationName.ToString());

            if (stateInfo.fullPathHash == currentAnimationID && SourceEffect[i].EffectToPlay != null)
            {
                //If SpawnBone is not null, set parent to SpawnBone if Parented is true, otherwise just assign the effects transform to SpawnBone.
                if (SourceEffect[i].SpawnBone != null)
                {
                    // Source effects use the configured SpawnBone directly; no lookup of a bone by
                    // name happens here.
                    if (SourceEffect[i].Parented)
                    {
                        GameObject p = CFX_SpawnSystem.Instance.GetNextObject(SourceEffect[i].EffectToPlay, false);
                        if (p == null) { return; }
                        Transform o = p.transform;
                        o.SetParent(SourceEffect[i].SpawnBone.transform);
                        o.localPosition = SourceEffect[i].EffectToPlay.transform.position + SourceEffect[i].Offset;
                        o.localRotation = SourceEffect[i].EffectToPlay.transform.rotation;
                        p.SetActive(true);
                    }

                    else
                    {
                        GameObject p = CFX_SpawnSystem.Instance.GetNextObject(SourceEffect[i].EffectToPlay, false);
                        if (p == null) { return; }
                        Transform o = p.transform;
                        o.position = SourceEffect[i].SpawnBone.transform.position + SourceEffect[i].Offset;
                        o.rotation = SourceEffect[i].EffectToPlay.transform.rotation;
                        p.SetActive(true);
                    }
                }

                //If it is null, simply spawn it at the default position.
                else
                {
                    GameObject p = CFX_SpawnSystem.Instance.GetNextObject(SourceEffect[i].EffectToPlay, false);
                    if (p == null) { return; }
                    Transform o = p.transform;
                    o.position = transform.position + SourceEffect[i].Offset;
                    o.rotation = SourceEffect[i].EffectToPlay.transform.rotation;
                    p.SetActive(true);
                }
            }
        }
    }


    //<summary>
    //Plays Ability target effect.
    //</summary>
    public void PlayTargetEffect(int i)
    {
        // Plays TargetEffect[i] on every cached target while the ability animation is current,
        // with a separate chance roll for each target.
        if(Anim == null)
        {
            return;
        }

        if (i > TargetEffect.Count - 1)
        {
            return;
        }

        if (TargetEffect[i] != null)
        {
            //Check for animator status and ensure the player's not setttings a trigger for an animation that isn't playing
			AnimatorStateInfo stateInfo = Anim.GetCurrentAnimatorStateInfo(0);
            int currentAnimationID = Animator.StringToHash("Base Layer." + AnimationName.ToString());

            if (stateInfo.fullPathHash == currentAnimationID)
            {
                foreach(CharacterManager target in GetTargets())
                {
                    //Roll the dice for a chance effect
                    float random = MathUtils.GetRandomFloat(0f,1f);

                    if(random < TargetEffect[i].Chance)
                    {
                        if (TargetEffect[i].EffectToPlay != null)
                        {
                            //Reset the SpawnBone to null
                            TargetEffect[i].SpawnBone = null;

                            // SpawnBone is cleared before each target, so a bone from a previous
                            // target is not reused when this one lacks the named child.
                            if (target == null)
                            {
                                Debug.Log("Target charactermanager is null");
                                continue;
                            }

                            if (target.GetWorldObject() == null)
                            {
                                Debug.Log("WorldObject is null");
                                continue;
                            }

                            //If targetBone isn't none, convert it to string and cache the GameObject on the target.
                            Transform[] childTransforms = target.GetWorldObject().GetComponentsInChildren<Transform>();
                            foreach (Transform t in childTransforms)
                            {
                                if (t.name == TargetEffect[i].targetBoneString.ToString())
                                {
                                    TargetEffect[i].SpawnBone = t.gameObject;
                                    break;
                                }
                            }

                            Transform p;

                            //Instantiate the effect.
                            if (TargetEffect[i].SpawnBone != null)
                            {
                                //If parented, set the parent to the targetBone.
                                if (TargetEffect[i].Parented)
                                {
                                    GameObject obj = CFX_SpawnSystem.Instance.GetNextObject(TargetEffect[i].EffectToPlay, false);
                                    // A null pooled object ends the whole loop, so the remaining
                                    // targets get no effect.
                                    if (obj == null) { return; }
                                    p = obj.transform;
                                    Transform original = TargetEffect[i].EffectToPlay.transform;
                                    p.SetParent(TargetEffect[i].SpawnBone.transform);
                                    p.localPosition = original.position + TargetEffect[i].Offset;
                                    p.localRotation = original.rotation;
                                    obj.SetActive(true);
                                }
                                else
                                {
                                    GameObject obj = CFX_SpawnSystem.Instance.GetNextObject(TargetEffect[i].EffectToPlay, false);
                                    if (obj == null) { return; }
                                    p = obj.transform;
                                    p.position = TargetEffect[i].SpawnBone.transform.position + TargetEffect[i].Offset;
                                    p.rotation = TargetEffect[i].EffectToPlay.transform.rotation;
                                    obj.SetActive(true);
                                }
                            }
                            else
                            {
                                GameObject obj = CFX_SpawnSystem.Instance.GetNextObject(TargetEffect[i].EffectToPlay, false);
                                if (obj == null) { return; }
                                p = obj.transform;
                                p.position = target.GetWorldObject().transform.position + TargetEffect[i].Offset;
                                p.rotation = TargetEffect[i].EffectToPlay.transform.rotation;
                                obj.SetActive(true);
                            }
                        }
                        else { Debug.Log("TargetEffect[i] NULL"); }
                    }
                    else
                    {
                        Debug.Log("Failed Random Check");
                    }
                }
            }
        }
        else
        {
            Debug.Log("Target Effect null");
        }
    }

    /// <summary>
    /// Calls MultiplyTimescale with a factor of 0.1 for the given length for each first-effect
    /// target that is dead in data but not yet shown as dead; two such targets make two calls.
    /// </summary>
    public void SlowTimeIfKillingBlow(float length)
    {
        foreach(CharacterManager cm in SourceAbility.BattleAbilityEffects[0].cachedTargets)
        {
            //So If target is really dead, but visually dead, flag the bullet time effect
            if(cm.CachedCharacter.IsDead && !cm.isVisuallyDead)
            {
                TimeManager.MultiplyTimescale(0.1f, length);
            }
        }
    }

    ///<summary>
    /// Calls Visual Impact Event. Set as public function. had to change the main function to public because delayAffectTarget coroutine has +1 frame delay
    ///and causes the health bar to change later than it should
    ///</summary>
    public void AffectTarget()
    {
        // The guard is set before the SourceAbility null check, so a call without an ability still
        // uses up this activation's single run.
        if(affectTargetCalled)
        {
            return;
        }
        
        affectTargetCalled = true;

        if(SourceAbility == null)
        {
            return;
        }

        //Pass the targets as parameters so we can pass those to bullet time and visual impacts
        foreach(BattleAbilityEffect bae in SourceAbility.BattleAbilityEffects)
        {
            // A character listed under several effects receives one VisualImpact per effect,
            // unlike GetTargets, which removes duplicates.
            foreach(CharacterManager cm in bae.cachedTargets)
            {
                BattleEvents.VisualImpact(SourceAbility, cm);
            }
        }

        // Battle boosts have no BaseAbility to finish the sequence, so they raise the
        // animation-complete and arrive-back events here, and the arrive-back handler starts the
        // next cinematic.
        if(CineAbilityType == CinematicAbilityType.BattleBoost)
        {
            BattleEvents.AbilityAnimationComplete(SourceAbility);
            BattleEvents.CharacterArriveBack(SourceAbility);
            return;
        }
    }

    //<summary>
    //Plays the hit animation on the current target.
    //</summary>
    public void PlayHitAnim(int i)
    {
        // Triggers hit animations on cached targets that are not visually dead, but only while
        // this ability's animation state is current; i uses the same 0/1/2 mapping as
        // DelayPlayHitAnim. A target without an Animator ends the loop for all remaining targets.
        AnimatorStateInfo stateInfo = Anim.GetCurrentAnimatorStateInfo(0);
        int currentAnimationID = Animator.StringToHash("Base Layer." + AnimationName.ToString());

        if (stateInfo.fullPathHash == currentAnimationID)
        {
            foreach(CharacterManager target in GetTargets())
            {
                if(target != null)
                {
                    if(target.isVisuallyDead)
                    {
                        continue;
                    }
                }

                Animator eAnim = target.GetWorldObject().GetComponentInChildren<Animator>();

                if (eAnim == null)
                {
                    return;
                }

                switch (i)
                {
                    case 0:
                        if (eAnim.speed > 0.01f)
                        {
                            eAnim.SetTrigger("HitWeak");
                        }
                        break;
                    case 1:
                        if (eAnim.speed > 0.01f)
                        {
                            eAnim.SetTrigger("Hit");
                        }
                        break;
                    case 2:
                        eAnim.SetTrigger("Death");
                        break;
                }
            }
        }
    }

    //<summary>
    //Scales the assigned object.
    //</summary>
    public void ScaleObject()
    {
        // Adds rather than multiplies: a ScaleBy of (1,1,1) on a unit-scale object gives (2,2,2)
        // after one call and (3,3,3) after two.
        ObjectToScale.transform.localScale+=ScaleBy;
    }

    //<summary>
    //Rumbles the camera.
    //</summary>
    public void ShakeCamera()
    {
        BattleCamera.ShakeCamera(2f, 0.35f);
    }
}
