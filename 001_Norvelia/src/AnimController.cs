using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sits on a loaded character's root. Watches the character's animator and reports each state it
/// enters through BattleEvents.AnimationPlayed, by name, for the states the battle knows.
/// </summary>
public class AnimController : MonoBehaviour
{
    private static Dictionary<int, string> stateNames;

    private CharacterManager character;
    private Animator anim;
    private int lastStateHash;

    public void Init(CharacterManager source)
    {
        character = source;
        anim = GetComponentInChildren<Animator>();
        lastStateHash = 0;
    }

    /// <summary>
    /// Plays the state at once, whatever the animator is doing.
    /// </summary>
    public void ForcePlayAnimation(string animName)
    {
        if (anim == null)
        {
            anim = GetComponentInChildren<Animator>();
        }

        if (anim == null)
        {
            return;
        }

        anim.Play(animName);
    }

    private void Update()
    {
        if (character == null || anim == null)
        {
            return;
        }

        AnimatorStateInfo stateInfo = anim.GetCurrentAnimatorStateInfo(0);
        if (stateInfo.fullPathHash == lastStateHash)
        {
            return;
        }

        lastStateHash = stateInfo.fullPathHash;

        string animName;
        if (StateNames.TryGetValue(stateInfo.fullPathHash, out animName))
        {
            BattleEvents.AnimationPlayed(animName, character, stateInfo);
        }
    }

    /// <summary>
    /// The base-layer states the battle plays by name: the ability clips and the common ones.
    /// </summary>
    private static Dictionary<int, string> StateNames
    {
        get
        {
            if (stateNames == null)
            {
                List<string> names = new List<string>();
                names.AddRange(Enum.GetNames(typeof(BQAnimationEvent.BQAnimationNames)));
                names.AddRange(Enum.GetNames(typeof(AnimationNames)));
                names.Add("Intro");
                names.Add("Evade");

                stateNames = new Dictionary<int, string>();
                foreach (string name in names)
                {
                    int hash = Animator.StringToHash("Base Layer." + name);
                    if (!stateNames.ContainsKey(hash))
                    {
                        stateNames.Add(hash, name);
                    }
                }
            }

            return stateNames;
        }
    }
}
