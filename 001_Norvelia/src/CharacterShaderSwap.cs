/*
 * Applies status looks such as frozen, stone or hologram to a character by writing shader
 * properties on the first material of each SkinnedMeshRenderer under its world object. The static
 * Set and Remove calls keep at most one component per CharacterManager in a shared dictionary,
 * adding the component to the character's GameObject when first needed. Each component also keeps
 * the list of effect types currently requested for that character. It saves each material's
 * original values, restores them before every switch, and goes back to them when the last effect
 * is removed. Update re-captures when the world object is replaced and animates some effects each
 * frame, and a character-load event forces a re-apply.
 */
using System.Collections.Generic;
using UnityEngine;

/**
 * This script swaps a character's shader to bring to them new effects.
 */
public class CharacterShaderSwap : MonoBehaviour
{
    /// <summary>
    /// Requests an effect on a character and shows it at once; a null character is ignored.
    /// </summary>
    public static void Set(CharacterManager cm, ShaderSwapTypes type)
    {
        if(cm == null) { return; }
        CharacterShaderSwap component = null;
        // The field already has an initializer, so this only matters if the dictionary was cleared
        // to null elsewhere.
        if(activeComponents == null){activeComponents = new Dictionary<CharacterManager, CharacterShaderSwap>();}
        if(activeComponents.ContainsKey(cm))
        {
            component = activeComponents[cm];
            // A destroyed Unity component compares equal to null, so a stale entry is dropped here
            // and a fresh component is built below.
            if(component == null){activeComponents.Remove(cm);}
        }
        if(component == null)
        {
            component = cm.gameObject.AddComponent<CharacterShaderSwap>();
            activeComponents.Add(cm, component);
            // Runs only after AddComponent, so the new component captures the material defaults
            // before any effect is written onto them.
            component.init(cm);
        }
        if(component.activeTypes == null){component.activeTypes = new List<ShaderSwapTypes>();}
        // Duplicate requests are not added again and keep their old place in the list, but the
        // effect is still applied on the next line.
        if(!component.activeTypes.Contains(type)){component.activeTypes.Add(type);}
        component.setType(type);
    }
    /// <summary>
    /// Withdraws one effect. If others are still active and the removed one was on screen, the last
    /// one in the list is shown next; with none left, the defaults come back.
    /// </summary>
    public static void Remove(CharacterManager cm, ShaderSwapTypes type)
    {
        // Default is the fallback state, so it is never taken out of the list through this path.
        if(type == ShaderSwapTypes.Default)
        {
            Debug.LogWarning("You are attempting to remove the default shader settings. Do not do this!");
            return;
        }
        if(cm == null) { return; }
        if(!activeComponents.ContainsKey(cm)) { return; }
        CharacterShaderSwap component = activeComponents[cm];
        if(component == null) { return; }
        if(component.activeTypes == null) { return; }
        if(component.activeTypes.Count == 0) { return; }
        if(!component.activeTypes.Contains(type)) { return; }
        component.activeTypes.Remove(type);
        if(component.activeTypes.Count == 0)
        {
            component.setType(ShaderSwapTypes.Default);
        }
        else if(component.currentType == type)
        {
            // Example: after Set(Frozen) then Set(Stone), the list is [Frozen, Stone] and Stone is
            // shown; Remove(Stone) switches to Frozen. Remove(Frozen) while Stone is shown only
            // shortens the list and leaves the visuals unchanged.
            component.setType(component.activeTypes[component.activeTypes.Count - 1]);
        }
    }
    /// <summary>
    /// Binds the component to its character and saves the current values of each first material as
    /// the defaults that setDefault restores. The old list is cleared, so a repeat call replaces
    /// the defaults rather than appending to them.
    /// </summary>
    void init(CharacterManager cm)
    {
        source = cm;
        sourceObj = cm.GetWorldObject();
        if(defaultSettings == null){defaultSettings = new List<MaterialSwapData>();}
        defaultSettings.Clear();
        foreach(SkinnedMeshRenderer smr in source.GetWorldObject().GetComponentsInChildren<SkinnedMeshRenderer>())
        {
            // Only the first material of each renderer is saved, matching the material that
            // setType and Update write to.
            if(smr.materials != null && smr.materials.Length > 0)
            {
                Material _Mat = smr.materials[0];
                if(_Mat == null){continue;}
                defaultSettings.Add(new MaterialSwapData(_Mat));
            }
        }
    }
    /// <summary>
    /// Shows one effect on all renderers. The call is skipped when that type is already current,
    /// unless force is set or the world object has changed.
    /// </summary>
    void setType(ShaderSwapTypes type, bool force = false)
    {
        if(source == null) { return; }
        if(source.GetWorldObject() == null) { return; }
        // A new world object has new materials, so the defaults are captured again and the type is
        // applied even if it matches currentType.
        if(sourceObj != source.GetWorldObject()){init(source);}
        else if (currentType == type && !force) { return; }
        // Restoring the saved values first keeps effects from stacking. For example, switching
        // from Frozen to Immunized does not leave Frozen's desaturation behind, because Immunized
        // never sets _Desaturated.
        setDefault();
        currentType = type;
        foreach(SkinnedMeshRenderer smr in source.GetWorldObject().GetComponentsInChildren<SkinnedMeshRenderer>())
        {
            if(smr.materials != null && smr.materials.Length > 0)
            {
                Material _Mat = smr.materials[0];
                if(_Mat == null){continue;}
                // Default, and any type without a branch below, keeps only the restored defaults.
                if(type == ShaderSwapTypes.Frozen)
                {
                    setFrozen(_Mat);
                }
                else if(type == ShaderSwapTypes.Immunized)
                {
                    setImmunized(_Mat);
                }
                else if(type == ShaderSwapTypes.Provoke)
                {
                    setProvoked(_Mat);
                }
                else if(type == ShaderSwapTypes.Shroud)
                {
                    setShroud(_Mat);
                }
                else if(type == ShaderSwapTypes.Stone)
                {
                    setStone(_Mat);
                }
                else if(type == ShaderSwapTypes.VoidRage)
                {
                    setVoidRage(_Mat);
                }
                else if(type == ShaderSwapTypes.Ionize)
                {
                    setIonize(_Mat);
                }
                else if(type == ShaderSwapTypes.Hologram)
                {
                    setHologram(_Mat);
                }
                else if(type == ShaderSwapTypes.Polarize_Neg)
                {
                    setPolarize_Neg(_Mat);
                }
                else if(type == ShaderSwapTypes.Polarize_Pos)
                {
                    setPolarize_Pos(_Mat);
                }
            }
        }
    }
    /// <summary>
    /// Writes the saved values back to their materials, for each property the shader has. Textures
    /// are written only when a non-null one was saved.
    /// </summary>
    void setDefault()
    {
        foreach(MaterialSwapData data in defaultSettings)
        {
            // A null entry or a destroyed material ends the whole restore, so later entries stay
            // as they are.
            if(data == null || data._Mat == null)
            {
                return;
            }
            if(data._Mat.HasProperty("_TintColor")){data._Mat.SetColor("_TintColor", data._TintColor);}
            if(data._Mat.HasProperty("_MultTex") && data._MultTex != null){data._Mat.SetTexture("_MultTex", data._MultTex);}
            if(data._Mat.HasProperty("_MultUVRepeat")){data._Mat.SetFloat("_MultUVRepeat", data._MultUVRepeat);}
            if(data._Mat.HasProperty("_MultPower")){data._Mat.SetFloat("_MultPower", data._MultPower);}
            if(data._Mat.HasProperty("_AddTex") && data._AddTex != null){data._Mat.SetTexture("_AddTex", data._AddTex);}
            if(data._Mat.HasProperty("_RimLightColor")){data._Mat.SetColor("_RimLightColor", data._RimLightColor);}
            if(data._Mat.HasProperty("_RimPower")){data._Mat.SetFloat("_RimPower", data._RimPower);}
            if(data._Mat.HasProperty("_RimSpread")){data._Mat.SetFloat("_RimSpread", data._RimSpread);}
            if(data._Mat.HasProperty("_Fresnel_Trans_Power")){data._Mat.SetFloat("_Fresnel_Trans_Power", data._Fresnel_Trans_Power);}
            if(data._Mat.HasProperty("_Fresnel_Trans_Intensity")){data._Mat.SetFloat("_Fresnel_Trans_Intensity", data._Fresnel_Trans_Intensity);}
            if(data._Mat.HasProperty("_Fresnel_Trans_Switch")){data._Mat.SetFloat("_Fresnel_Trans_Switch", data._Fresnel_Trans_Switch);}
            if(data._Mat.HasProperty("_Desaturated")){data._Mat.SetFloat("_Desaturated", data._Desaturated);}
            if(data._Mat.HasProperty("_sOffset")){data._Mat.SetFloat("_sOffset", data._sOffset);}
            if(data._Mat.HasProperty("_hOffset")){data._Mat.SetFloat("_hOffset", data._hOffset);}
            if(data._Mat.HasProperty("_XNormalMult")){data._Mat.SetFloat("_XNormalMult", data._XNormalMult);}
            if(data._Mat.HasProperty("_YNormalMult")){data._Mat.SetFloat("_YNormalMult", data._YNormalMult);}
            if(data._Mat.HasProperty("_ZNormalMult")){data._Mat.SetFloat("_ZNormalMult", data._ZNormalMult);}
        }
    }
    #region Shader Swaps
    /// <summary>
    /// Each effect below overrides only a subset of properties and relies on setDefault having
    /// reset the rest. A property is set only when the material's shader declares it.
    /// </summary>
    void setFrozen(Material _Mat)
    {
        if(_Mat.HasProperty("_RimLightColor")){_Mat.SetColor("_RimLightColor", new Color(0.72f, 0.86f, 1));}
        if(_Mat.HasProperty("_RimPower")){_Mat.SetFloat("_RimPower", 1.14f);}
        if(_Mat.HasProperty("_RimSpread")){_Mat.SetFloat("_RimSpread", 0.95f);}
        if(_Mat.HasProperty("_Fresnel_Trans_Power")){_Mat.SetFloat("_Fresnel_Trans_Power", 0.58f);}
        if(_Mat.HasProperty("_Fresnel_Trans_Intensity")){_Mat.SetFloat("_Fresnel_Trans_Intensity", 3.56f);}
        if(_Mat.HasProperty("_Fresnel_Trans_Switch")){_Mat.SetFloat("_Fresnel_Trans_Switch", 0.71f);}
        if(_Mat.HasProperty("_Desaturated")){_Mat.SetFloat("_Desaturated", 1);}
    }
    void setImmunized(Material _Mat)
    {
        if (_Mat.HasProperty("_RimLightColor")) { _Mat.SetColor("_RimLightColor", new Color(0.28f, 0.99f, 0.29f)); }
        if (_Mat.HasProperty("_RimPower")) { _Mat.SetFloat("_RimPower", 0.84f); }
        if (_Mat.HasProperty("_RimSpread")) { _Mat.SetFloat("_RimSpread", 0.89f); }
    }
    void setProvoked(Material _Mat)
    {
        if (_Mat.HasProperty("_Fresnel_Trans_Power")) { _Mat.SetFloat("_Fresnel_Trans_Power", 0.75f); }
        if (_Mat.HasProperty("_Fresnel_Trans_Switch")) { _Mat.SetFloat("_Fresnel_Trans_Switch", 0.3f); }
        if (_Mat.HasProperty("_Desaturated")) { _Mat.SetFloat("_Desaturated", 0.5f); }
        if (_Mat.HasProperty("_sOffset")) { _Mat.SetFloat("_sOffset", 0.25f); }
    }
    void setShroud(Material _Mat)
    {
        if (_Mat.HasProperty("_Fresnel_Trans_Power")) { _Mat.SetFloat("_Fresnel_Trans_Power", 0.78f); }
        if (_Mat.HasProperty("_Fresnel_Trans_Switch")) { _Mat.SetFloat("_Fresnel_Trans_Switch", 0.6f); }
        if (_Mat.HasProperty("_Desaturated")) { _Mat.SetFloat("_Desaturated", 1); }
        if (_Mat.HasProperty("_sOffset")) { _Mat.SetFloat("_sOffset", 0.75f); }
        if (_Mat.HasProperty("_YNormalMult")) { _Mat.SetFloat("_YNormalMult", 1); }
    }
    void setStone(Material _Mat)
    {
        // The statue texture is loaded from Resources by path on every call to this method.
        if (_Mat.HasProperty("_MultTex")) { _Mat.SetTexture("_MultTex", (Texture)Resources.Load("Textures/Statue_Tex", typeof(Texture))); }
        if (_Mat.HasProperty("_Desaturated")) { _Mat.SetFloat("_Desaturated", 1); }
        if (_Mat.HasProperty("_TintColor")) { _Mat.SetColor("_TintColor", new Color(0.45f, 0.48f, 0.56f)); }
        if (_Mat.HasProperty("_MultUVRepeat")) { _Mat.SetFloat("_MultUVRepeat", 3); }
        if (_Mat.HasProperty("_MultPower")) { _Mat.SetFloat("_MultPower", 0.25f); }
    }
    void setVoidRage(Material _Mat)
    {
        if (_Mat.HasProperty("_RimLightColor")) { _Mat.SetColor("_RimLightColor", new Color(0.6f, 0.2f, 1f)); }
        if (_Mat.HasProperty("_RimPower")) { _Mat.SetFloat("_RimPower", 0.84f); }
        if (_Mat.HasProperty("_RimSpread")) { _Mat.SetFloat("_RimSpread", 0.89f); }
    }
    void setIonize(Material _Mat)
    {
        if (_Mat.HasProperty("_RimLightColor")) { _Mat.SetColor("_RimLightColor", new Color(1, 0.16f, 0)); }
        if (_Mat.HasProperty("_RimPower")) { _Mat.SetFloat("_RimPower", 0.84f); }
        if (_Mat.HasProperty("_RimSpread")) { _Mat.SetFloat("_RimSpread", 0.89f); }
    }
    void setHologram(Material _Mat)
    {
        if (_Mat.HasProperty("_RimLightColor")) { _Mat.SetColor("_RimLightColor", new Color(0, 0.875f, 1)); }
        if (_Mat.HasProperty("_RimPower")) { _Mat.SetFloat("_RimPower", 1.5f); }
        if (_Mat.HasProperty("_RimSpread")) { _Mat.SetFloat("_RimSpread", 1.7f); }
        if (_Mat.HasProperty("_Fresnel_Trans_Power")) { _Mat.SetFloat("_Fresnel_Trans_Power", 0.25f); }
        if (_Mat.HasProperty("_Fresnel_Trans_Intensity")) { _Mat.SetFloat("_Fresnel_Trans_Intensity", 0.75f); }
        if (_Mat.HasProperty("_Fresnel_Trans_Switch")) { _Mat.SetFloat("_Fresnel_Trans_Switch", 1); }
        if (_Mat.HasProperty("_Desaturated")) { _Mat.SetFloat("_Desaturated", 1); }
        if (_Mat.HasProperty("_sOffset")) { _Mat.SetFloat("_sOffset", 0.75f); }
        if (_Mat.HasProperty("_YNormalMult")) { _Mat.SetFloat("_YNormalMult", 1); }
    }
    void setPolarize_Neg(Material _Mat)
    {
        if (_Mat.HasProperty("_TintColor")) { _Mat.SetColor("_TintColor", new Color(1, 0.75f, 0.75f)); }
        if (_Mat.HasProperty("_Desaturated")) { _Mat.SetFloat("_Desaturated", 0.25f); }
        if (_Mat.HasProperty("_Fresnel_Trans_Switch")) { _Mat.SetFloat("_Fresnel_Trans_Switch", 0); }
    }
    void setPolarize_Pos(Material _Mat)
    {
        if (_Mat.HasProperty("_TintColor")) { _Mat.SetColor("_TintColor", new Color(0.75f, 0.75f, 1)); }
        if (_Mat.HasProperty("_Desaturated")) { _Mat.SetFloat("_Desaturated", 0.25f); }
        if (_Mat.HasProperty("_Fresnel_Trans_Switch")) { _Mat.SetFloat("_Fresnel_Trans_Switch", 0); }
    }
    #endregion

    #region handle reset if someone swaps in someone else
    void Start()
    {
        // Subscribing in Start pairs with the unsubscribe in OnDestroy, so a destroyed component
        // leaves no handler on the static event.
        BattleEvents.OnCharacterLoaded += OnCharacterLoaded;
    }
    /// <summary>
    /// When this component's character is reloaded, the current effect is applied again with force,
    /// because the type has not changed and setType would otherwise return early.
    /// </summary>
    void OnCharacterLoaded(CharacterManager character)
    {
        if(source == null) { return; }
        if(source != character) { return; }
        setType(currentType, true);
    }
    void OnDestroy()
    {
        BattleEvents.OnCharacterLoaded -= OnCharacterLoaded;
        // Materials are returned to their saved values before the registry entry is dropped, so a
        // later Set starts from the original look.
        setDefault();
        if(source == null) { return; }
        if(!activeComponents.ContainsKey(source)) { return; }
        activeComponents.Remove(source);
    }
    #endregion

    #region Per frame operations
    /// <summary>
    /// Handles a replaced world object, then animates the pulsing effects every frame; the effects
    /// are written again each frame through the renderer's materials.
    /// </summary>
    void Update()
    {
        if(source == null){return;}
        if(source.GetWorldObject() == null){return;}
        if(sourceObj != source.GetWorldObject())
        {
            init(source);
            // init has already made sourceObj match, so force is what makes setType apply the
            // effect instead of returning early.
            setType(currentType, true);
        }
        if(currentType == ShaderSwapTypes.Immunized || currentType == ShaderSwapTypes.VoidRage || currentType == ShaderSwapTypes.Ionize)
        {
            foreach(SkinnedMeshRenderer smr in source.GetWorldObject().GetComponentsInChildren<SkinnedMeshRenderer>())
            {
                if(smr.materials != null && smr.materials.Length > 0)
                {
                    Material _Mat = smr.materials[0];
                    if(_Mat.HasProperty("_RimPower"))
                    {
                        // PingPong(t, 0.34) runs between 0 and 0.34, so the rim power swings
                        // between 0.5 and 0.84; 0.84 is the value these effects set at the start.
                        _Mat.SetFloat("_RimPower", Mathf.PingPong(Time.time, 0.34f) + 0.5f);
                    }
                }
            }
        }
        else if(currentType == ShaderSwapTypes.Hologram)
        {
            foreach(SkinnedMeshRenderer smr in source.GetWorldObject().GetComponentsInChildren<SkinnedMeshRenderer>())
            {
                if(smr.materials != null && smr.materials.Length > 0)
                {
                    Material _Mat = smr.materials[0];
                    if(_Mat.HasProperty("_RimSpread") && _Mat.HasProperty("_Desaturated"))
                    {
                        // Rim spread swings between 0.5 and 3.5 at twice the speed, while
                        // desaturation runs from 0 to 1 and back.
                        _Mat.SetFloat("_RimSpread", Mathf.PingPong(Time.time * 2, 3) + 0.5f);
                        _Mat.SetFloat("_Desaturated", Mathf.PingPong(Time.time, 1));
                    }
                }
            }
        }
        // This is a separate if rather than another else, but it cannot overlap the branches above
        // because each checks different types.
        if(currentType == ShaderSwapTypes.Polarize_Neg || currentType == ShaderSwapTypes.Polarize_Pos)
        {
            foreach(SkinnedMeshRenderer smr in source.GetWorldObject().GetComponentsInChildren<SkinnedMeshRenderer>())
            {
                if(smr.materials != null && smr.materials.Length > 0)
                {
                    Material _Mat = smr.materials[0];
                    if(_Mat.HasProperty("_Desaturated"))
                    {
                        // Sine is remapped from -1..1 into 0..1, then into 0.25..0.75. For
                        // example, at Time.time 0 the sine is 0, giving 0.5 and therefore 0.5.
                        float sinValue = Mathf.Sin(Time.time) * 0.5f + 0.5f;
                        float movingValue = Mathf.Lerp(0.25f, 0.75f, sinValue);
                        _Mat.SetFloat("_Desaturated", movingValue);
                    }
                }
            }
        }
    }
    #endregion
    #region Per-Character properties
    CharacterManager source;
    /// <summary>
    /// The world object seen at the last init; comparing it with GetWorldObject() is how a model
    /// swap is detected.
    /// </summary>
    GameObject sourceObj;
    /// <summary>
    /// Shared across all characters and holds one component per CharacterManager; entries are added
    /// by Set and removed in OnDestroy.
    /// </summary>
    static Dictionary<CharacterManager, CharacterShaderSwap> activeComponents = new Dictionary<CharacterManager, CharacterShaderSwap>();
    /// <summary>
    /// The effect now on screen. It starts as the enum's zero value until setType sets it.
    /// </summary>
    ShaderSwapTypes currentType;
    /// <summary>
    /// Requested effects in the order they were first added; Remove uses the last entry as the
    /// fallback.
    /// </summary>
    List<ShaderSwapTypes> activeTypes = new List<ShaderSwapTypes>();
    List<MaterialSwapData> defaultSettings = new List<MaterialSwapData>();
    #endregion
}
