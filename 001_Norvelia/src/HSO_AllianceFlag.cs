/*
 * Paints the three flag renderers with the current alliance's primary, secondary and tertiary flag
 * materials and tints, or destroys its GameObject when the account has no alliance.
 */
using System;
using UnityEngine;

public class HSO_AllianceFlag : MonoBehaviour
{
    public MeshRenderer Flag1;
    public MeshRenderer Flag2;
    public MeshRenderer Flag3;
    private void Start()
    {
        if (Account.Alliance == null)
        {
            UnityEngine.Object.Destroy(base.gameObject);
            return;
        }
        this.Set(this.Flag1, Account.Alliance.FlagData.PrimaryId, Account.Alliance.FlagData.PrimaryTint);
        this.Set(this.Flag2, Account.Alliance.FlagData.SecondaryId, Account.Alliance.FlagData.SecondaryTint);
        this.Set(this.Flag3, Account.Alliance.FlagData.TertiaryId, Account.Alliance.FlagData.TertiaryTint);
    }
    public void Set(MeshRenderer renderer, int flagId, float[] tint)
    {
        if (!GameMetadata.AllianceFlagIcons.ContainsKey(flagId))
        {
            Debug.LogError(string.Format("HSO_AllianceFlag : Invalid Flag Id [{0}]", flagId));
            return;
        }
        // The ID must be a key of GameMetadata.AllianceFlagIcons and also have a material under
        // Textures/AllianceFlags named iAF1_ plus the ID.
        Material material = Resources.Load(string.Format("Textures/AllianceFlags/iAF1_{0}", flagId), typeof(Material)) as Material;
        if (material == null)
        {
            Debug.LogError("HSO_AllianceFlag : Material is null.");
            return;
        }
        renderer.material = material;
        // Reading renderer.material gives this renderer its own instance, so the tint leaves the
        // loaded asset unchanged; missing tint entries default to 1, so {0.5, 0.2} gives (0.5,
        // 0.2, 1, 1) and an empty array white.
        renderer.material.color = new Color((tint.Length <= 0) ? 1f : tint[0], (tint.Length <= 1) ? 1f : tint[1], (tint.Length <= 2) ? 1f : tint[2], (tint.Length <= 3) ? 1f : tint[3]);
    }
}
