/*
 * Puts the material of the account's active battle flag onto the first renderer found under this
 * object, preferring a skinned mesh renderer over a plain one. Set runs once in Start and again on
 * each Account.BattleFlagActivated event, and OnDestroy removes that handler so no event reaches a
 * destroyed component. The cached renderer and material properties look up their targets lazily,
 * and Set clears them before it assigns.
 */
using System;
using TorlaNex.MightAndMayhem.Client.Data;
using UnityEngine;

public class FlagSetter : MonoBehaviour
{
    private Material _cachedMaterial;
    private MeshRenderer _cachedMeshRenderer;
    private SkinnedMeshRenderer _cachedSkinnedMeshRenderer;
    public Material CachedMaterial
    {
        get
        {
            // Unity's null comparison also treats a destroyed object as null, so a lost renderer
            // or material is looked up again here.
            if (this._cachedMaterial == null)
            {
                if (this.CachedSkinnedMeshRenderer != null)
                {
                    this._cachedMaterial = this.CachedSkinnedMeshRenderer.material;
                }
                else if (this.CachedMeshRenderer != null)
                {
                    this._cachedMaterial = this.CachedMeshRenderer.material;
                }
            }
            return this._cachedMaterial;
        }
    }
    public MeshRenderer CachedMeshRenderer
    {
        get
        {
            if (this._cachedMeshRenderer == null)
            {
                this._cachedMeshRenderer = base.GetComponentInChildren<MeshRenderer>();
            }
            return this._cachedMeshRenderer;
        }
    }
    public SkinnedMeshRenderer CachedSkinnedMeshRenderer
    {
        get
        {
            if (this._cachedSkinnedMeshRenderer == null)
            {
                this._cachedSkinnedMeshRenderer = base.GetComponentInChildren<SkinnedMeshRenderer>();
            }
            return this._cachedSkinnedMeshRenderer;
        }
    }
    public void Set()
    {
        if (!GameMetadata.BattleFlags.ContainsKey(Account.account.ActiveBattleFlagID))
        {
            Debug.LogError("FlagSetter.Start : Invalid BattleFlag Id [" + Account.account.ActiveBattleFlagID + "]");
        }
        else
        {
            BattleFlag flag = GameMetadata.BattleFlags[Account.account.ActiveBattleFlagID];
            if (flag == null)
            {
                Debug.LogError("FlagSetter.Start : BattleFlag is null.");
            }
            else
            {
                // The path follows the flag's atlas and icon IDs; atlas 2 with icon 7 loads
                // UI/MenuFlags/Materials/iT2_7.
                Material material = Resources.Load(string.Format("UI/MenuFlags/Materials/iT{0}_{1}", flag.IconAtlasID, flag.IconID), typeof(Material)) as Material;
                if (material == null)
                {
                    Debug.LogError("FlagSetter.Start : Material is null.");
                }
                else
                {
                    // Clearing the caches forces fresh renderer lookups and keeps CachedMaterial
                    // from returning the material that is about to be replaced.
                    this._cachedMeshRenderer = null;
                    this._cachedSkinnedMeshRenderer = null;
                    this._cachedMaterial = null;
                    if (this.CachedSkinnedMeshRenderer != null)
                    {
                        this.CachedSkinnedMeshRenderer.material = material;
                    }
                    else if (this.CachedMeshRenderer != null)
                    {
                        this.CachedMeshRenderer.material = material;
                    }
                }
            }
        }
    }
    private void OnDestroy()
    {
        Account.BattleFlagActivated -= new Action(this.Set);
    }
    private void Start()
    {
        Account.BattleFlagActivated += new Action(this.Set);
        this.Set();
    }
}
