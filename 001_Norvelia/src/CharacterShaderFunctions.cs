/*
 * Puts a character's material into one visual state (normal, boosting in three rim colours,
 * locked, ghosted, enraged, freeze, doom or invisible) by writing fixed shader property values
 * into it. Every preset writes the same group of properties: _sOffset, tint, rim colour, power and
 * spread, the three Fresnel values, the three normal multipliers and _Desaturated. Calling one
 * preset after another therefore fully replaces the earlier preset's values, and no state is kept
 * between calls. Each write is guarded by HasProperty, so a shader lacking a property is simply
 * skipped for it. MaterialSwapData reads the same properties, plus two textures and _hOffset, back
 * out of a material into a snapshot of plain fields.
 */
using UnityEngine;

using TorlaNex.MightAndMayhem.Client.Data;




/// <summary>
/// Holds no fields, and its constructor does nothing; all the work is in static methods that take
/// the target Material as their first argument.
/// </summary>
public class CharacterShaderFunctions
{		
	public CharacterShaderFunctions(){}
	/// <summary>
	/// Baseline state: white tint and rim colour, zero rim power and spread, all three Fresnel
	/// values zero, and no desaturation. The other presets are best read as departures from these
	/// values.
	/// </summary>
	public static void SetNormal( Material _Mat, Character character ){
	
		// Runs before the other writes in every preset. It touches only _sOffset, so its position
		// does not change the result.
		SetSOffset(_Mat);
		
		// The HasProperty guard means a material whose shader lacks _TintColor keeps going, and
		// only that one write is skipped; the same pattern guards every property below.
		if (_Mat.HasProperty("_TintColor")){
			_Mat.SetColor("_TintColor", new Color(1,1,1,1) );
		}

		if (_Mat.HasProperty("_RimLightColor"))
			_Mat.SetColor("_RimLightColor", new Color(1f,1f,1f,1f));
		if (_Mat.HasProperty("_RimPower"))
			_Mat.SetFloat("_RimPower", 0);
		if (_Mat.HasProperty("_RimSpread"))
			_Mat.SetFloat("_RimSpread", 0);
		
		if (_Mat.HasProperty("_Fresnel_Trans_Power"))
			_Mat.SetFloat("_Fresnel_Trans_Power", 0); 
		if (_Mat.HasProperty("_Fresnel_Trans_Intensity"))
			_Mat.SetFloat("_Fresnel_Trans_Intensity", 0); 
		if (_Mat.HasProperty("_Fresnel_Trans_Switch"))
			_Mat.SetFloat("_Fresnel_Trans_Switch", 0); 

		// These three multipliers (0.25, 0.45, 0.35) are identical in every preset, so switching
		// presets never changes them once any preset has run.
		if (_Mat.HasProperty("_XNormalMult"))
			_Mat.SetFloat("_XNormalMult", 0.25f);
		if (_Mat.HasProperty("_YNormalMult"))
			_Mat.SetFloat("_YNormalMult", 0.45f); 
		if (_Mat.HasProperty("_ZNormalMult"))
			_Mat.SetFloat("_ZNormalMult", 0.35f); 

		if (_Mat.HasProperty("_Desaturated"))
			_Mat.SetFloat("_Desaturated", 0f );
	}
	
	
	/// <summary>
	/// The caller's val goes straight into _RimPower with no clamping, while spread is fixed at
	/// 2.5. Color(r, g, b) gives alpha 1, so the rim colour here is (0, 0.733, 0.878, 1).
	/// </summary>
	public static void SetBoosting( Material _Mat, float val ){	
	
		SetSOffset(_Mat);

		if (_Mat.HasProperty("_TintColor")){
			_Mat.SetColor("_TintColor", new Color(1,1,1,1) );
		}
		if (_Mat.HasProperty("_RimLightColor"))
			_Mat.SetColor("_RimLightColor", new Color(0f,0.733f,0.878f));
		if (_Mat.HasProperty("_RimPower"))
			_Mat.SetFloat("_RimPower", val);
		if (_Mat.HasProperty("_RimSpread"))
			_Mat.SetFloat("_RimSpread", 2.5f);
		
		if (_Mat.HasProperty("_Fresnel_Trans_Power"))
			_Mat.SetFloat("_Fresnel_Trans_Power", 0); 
		if (_Mat.HasProperty("_Fresnel_Trans_Intensity"))
			_Mat.SetFloat("_Fresnel_Trans_Intensity", 0); 
		if (_Mat.HasProperty("_Fresnel_Trans_Switch"))
			_Mat.SetFloat("_Fresnel_Trans_Switch", 0); 
			
			
		if (_Mat.HasProperty("_XNormalMult"))
			_Mat.SetFloat("_XNormalMult", 0.25f);
		if (_Mat.HasProperty("_YNormalMult"))
			_Mat.SetFloat("_YNormalMult", 0.45f); 
		if (_Mat.HasProperty("_ZNormalMult"))
			_Mat.SetFloat("_ZNormalMult", 0.35f); 

			
		if (_Mat.HasProperty("_Desaturated"))
			_Mat.SetFloat("_Desaturated", 0f );
	}
	
	
	/// <summary>
	/// Same as SetBoosting except that the red and blue channels of the rim colour are swapped,
	/// giving (0.878, 0, 0.733, 1); val again drives _RimPower directly.
	/// </summary>
	public static void SetBoosting_Purple( Material _Mat, float val ){	
	
		SetSOffset(_Mat);

		if (_Mat.HasProperty("_TintColor")){
			_Mat.SetColor("_TintColor", new Color(1,1,1,1) );
		}
		if (_Mat.HasProperty("_RimLightColor"))
			_Mat.SetColor("_RimLightColor", new Color(0.878f,0f,0.733f));
		if (_Mat.HasProperty("_RimPower"))
			_Mat.SetFloat("_RimPower", val);
		if (_Mat.HasProperty("_RimSpread"))
			_Mat.SetFloat("_RimSpread", 2.5f);
		
		if (_Mat.HasProperty("_Fresnel_Trans_Power"))
			_Mat.SetFloat("_Fresnel_Trans_Power", 0); 
		if (_Mat.HasProperty("_Fresnel_Trans_Intensity"))
			_Mat.SetFloat("_Fresnel_Trans_Intensity", 0); 
		if (_Mat.HasProperty("_Fresnel_Trans_Switch"))
			_Mat.SetFloat("_Fresnel_Trans_Switch", 0); 
			
			
		if (_Mat.HasProperty("_XNormalMult"))
			_Mat.SetFloat("_XNormalMult", 0.25f);
		if (_Mat.HasProperty("_YNormalMult"))
			_Mat.SetFloat("_YNormalMult", 0.45f); 
		if (_Mat.HasProperty("_ZNormalMult"))
			_Mat.SetFloat("_ZNormalMult", 0.35f); 

			
		if (_Mat.HasProperty("_Desaturated"))
			_Mat.SetFloat("_Desaturated", 0f );
	}

	
	
	/// <summary>
	/// Same as SetBoosting except for a pure red rim colour (1, 0, 0, 1); val again becomes
	/// _RimPower unchanged.
	/// </summary>
	public static void SetBoosting_Red( Material _Mat, float val ){	
	
		SetSOffset(_Mat);

		if (_Mat.HasProperty("_TintColor")){
			_Mat.SetColor("_TintColor", new Color(1,1,1,1) );
		}
		if (_Mat.HasProperty("_RimLightColor"))
			_Mat.SetColor("_RimLightColor", new Color(1f,0f,0f));
		if (_Mat.HasProperty("_RimPower"))
			_Mat.SetFloat("_RimPower", val);
		if (_Mat.HasProperty("_RimSpread"))
			_Mat.SetFloat("_RimSpread", 2.5f);
		
		if (_Mat.HasProperty("_Fresnel_Trans_Power"))
			_Mat.SetFloat("_Fresnel_Trans_Power", 0); 
		if (_Mat.HasProperty("_Fresnel_Trans_Intensity"))
			_Mat.SetFloat("_Fresnel_Trans_Intensity", 0); 
		if (_Mat.HasProperty("_Fresnel_Trans_Switch"))
			_Mat.SetFloat("_Fresnel_Trans_Switch", 0); 
			
			
		if (_Mat.HasProperty("_XNormalMult"))
			_Mat.SetFloat("_XNormalMult", 0.25f);
		if (_Mat.HasProperty("_YNormalMult"))
			_Mat.SetFloat("_YNormalMult", 0.45f); 
		if (_Mat.HasProperty("_ZNormalMult"))
			_Mat.SetFloat("_ZNormalMult", 0.35f); 

			
		if (_Mat.HasProperty("_Desaturated"))
			_Mat.SetFloat("_Desaturated", 0f );
	}


	
	/// <summary>
	/// The only difference from SetNormal is the tint (0.12, 0.12, 0.12, 1); every other property
	/// gets the baseline value.
	/// </summary>
	public static void SetLocked( Material _Mat ){
	
		SetSOffset(_Mat);
		
		if (_Mat.HasProperty("_TintColor")){
			_Mat.SetColor("_TintColor", new Color(0.12f,0.12f,0.12f,1f) );
		}

		if (_Mat.HasProperty("_RimLightColor"))
			_Mat.SetColor("_RimLightColor", new Color(1,1,1,1));
		if (_Mat.HasProperty("_RimPower"))
			_Mat.SetFloat("_RimPower", 0);
		if (_Mat.HasProperty("_RimSpread"))
			_Mat.SetFloat("_RimSpread",0);
		
		if (_Mat.HasProperty("_Fresnel_Trans_Power"))
			_Mat.SetFloat("_Fresnel_Trans_Power", 0); 
		if (_Mat.HasProperty("_Fresnel_Trans_Intensity"))
			_Mat.SetFloat("_Fresnel_Trans_Intensity", 0); 
		if (_Mat.HasProperty("_Fresnel_Trans_Switch"))
			_Mat.SetFloat("_Fresnel_Trans_Switch", 0); 

		if (_Mat.HasProperty("_XNormalMult"))
			_Mat.SetFloat("_XNormalMult", 0.25f);
		if (_Mat.HasProperty("_YNormalMult"))
			_Mat.SetFloat("_YNormalMult", 0.45f); 
		if (_Mat.HasProperty("_ZNormalMult"))
			_Mat.SetFloat("_ZNormalMult", 0.35f); 

		if (_Mat.HasProperty("_Desaturated"))
			_Mat.SetFloat("_Desaturated", 0f);
	}
	
	
	
	/// <summary>
	/// Combines a white rim at power and spread 1.5 with _Desaturated 0.7. It also sets
	/// _Fresnel_Trans_Switch to 0.25, while Fresnel power and intensity stay zero.
	/// </summary>
	public static void SetGhosted(  Material _Mat ){
	
	
	
		SetSOffset(_Mat);

		if (_Mat.HasProperty("_TintColor")){
			_Mat.SetColor("_TintColor", new Color(1,1,1,1) );
		}

		if (_Mat.HasProperty("_RimLightColor"))
			_Mat.SetColor("_RimLightColor", new Color(1f,1f,1f,1f));
		if (_Mat.HasProperty("_RimPower"))
			_Mat.SetFloat("_RimPower",1.5f);
		if (_Mat.HasProperty("_RimSpread"))
			_Mat.SetFloat("_RimSpread",1.5f);
			
		if (_Mat.HasProperty("_Fresnel_Trans_Power"))
			_Mat.SetFloat("_Fresnel_Trans_Power", 0); 
		if (_Mat.HasProperty("_Fresnel_Trans_Intensity"))
			_Mat.SetFloat("_Fresnel_Trans_Intensity", 0); 
		// The only preset that sets the switch without also giving _Fresnel_Trans_Power a nonzero
		// value.
		if (_Mat.HasProperty("_Fresnel_Trans_Switch"))
			_Mat.SetFloat("_Fresnel_Trans_Switch", 0.25f); 
		
		if (_Mat.HasProperty("_XNormalMult"))
			_Mat.SetFloat("_XNormalMult", 0.25f);
		if (_Mat.HasProperty("_YNormalMult"))
			_Mat.SetFloat("_YNormalMult", 0.45f); 
		if (_Mat.HasProperty("_ZNormalMult"))
			_Mat.SetFloat("_ZNormalMult", 0.35f); 

		if (_Mat.HasProperty("_Desaturated"))
			_Mat.SetFloat("_Desaturated", 0.7f);
	}
	
	
	/// <summary>
	/// Every value written here matches SetNormal property by property, so after either call the
	/// material ends in the same state.
	/// </summary>
	public static void SetEnraged(  Material _Mat ){
	
		SetSOffset(_Mat);
		
		if (_Mat.HasProperty("_TintColor")){
			_Mat.SetColor("_TintColor", new Color(1,1,1,1) );
		}

		if (_Mat.HasProperty("_RimLightColor"))
			_Mat.SetColor("_RimLightColor", new Color(1f,1f,1f,1f));
		if (_Mat.HasProperty("_RimPower"))
			_Mat.SetFloat("_RimPower",0);
		if (_Mat.HasProperty("_RimSpread"))
			_Mat.SetFloat("_RimSpread",0);
		
		if (_Mat.HasProperty("_Fresnel_Trans_Power"))
			_Mat.SetFloat("_Fresnel_Trans_Power", 0); 
		if (_Mat.HasProperty("_Fresnel_Trans_Intensity"))
			_Mat.SetFloat("_Fresnel_Trans_Intensity", 0); 
		if (_Mat.HasProperty("_Fresnel_Trans_Switch"))
			_Mat.SetFloat("_Fresnel_Trans_Switch", 0); 

		if (_Mat.HasProperty("_XNormalMult"))
			_Mat.SetFloat("_XNormalMult", 0.25f);
		if (_Mat.HasProperty("_YNormalMult"))
			_Mat.SetFloat("_YNormalMult", 0.45f); 
		if (_Mat.HasProperty("_ZNormalMult"))
			_Mat.SetFloat("_ZNormalMult", 0.35f); 

		if (_Mat.HasProperty("_Desaturated"))
			_Mat.SetFloat("_Desaturated", 0.0f );
	}
	
	/// <summary>
	/// Tint keeps white RGB but drops alpha to 0.33. The rim is pure blue (0, 0, 1, 1) with power
	/// 0.75 and spread 0.25.
	/// </summary>
	public static void SetFreeze(  Material _Mat ){
	
	
		SetSOffset(_Mat);
		
		if (_Mat.HasProperty("_TintColor")){
			_Mat.SetColor("_TintColor", new Color(1,1,1,0.33f) );
		}

		if (_Mat.HasProperty("_RimLightColor"))
			_Mat.SetColor("_RimLightColor", new Color(0f,0f,1f,1f));
		if (_Mat.HasProperty("_RimPower"))
			_Mat.SetFloat("_RimPower",0.75f);
		if (_Mat.HasProperty("_RimSpread"))
			_Mat.SetFloat("_RimSpread",0.25f);
		
		if (_Mat.HasProperty("_Fresnel_Trans_Power"))
			_Mat.SetFloat("_Fresnel_Trans_Power", 0); 
		if (_Mat.HasProperty("_Fresnel_Trans_Intensity"))
			_Mat.SetFloat("_Fresnel_Trans_Intensity", 0); 
		if (_Mat.HasProperty("_Fresnel_Trans_Switch"))
			_Mat.SetFloat("_Fresnel_Trans_Switch", 0); 
		
		if (_Mat.HasProperty("_XNormalMult"))
			_Mat.SetFloat("_XNormalMult", 0.25f);
		if (_Mat.HasProperty("_YNormalMult"))
			_Mat.SetFloat("_YNormalMult", 0.45f); 
		if (_Mat.HasProperty("_ZNormalMult"))
			_Mat.SetFloat("_ZNormalMult", 0.35f); 
			
		if (_Mat.HasProperty("_Desaturated"))
			_Mat.SetFloat("_Desaturated", 0f);
	}
	
	
	/// <summary>
	/// The only preset that gives _Fresnel_Trans_Intensity a nonzero value (17), together with
	/// power 2.0 and switch 1.25. Tint and rim are both grey with reduced alpha: 0.5 for the tint
	/// and 0.75 for the rim.
	/// </summary>
	public static void SetDoom(  Material _Mat ){
	
	
		SetSOffset(_Mat);
		
		if (_Mat.HasProperty("_TintColor")){
			_Mat.SetColor("_TintColor", new Color(0.25f,0.25f,0.25f,0.5f) );
		}
		
		if (_Mat.HasProperty("_RimLightColor"))
			_Mat.SetColor("_RimLightColor", new Color(0.2f,0.2f,0.2f,0.75f));
		if (_Mat.HasProperty("_RimPower"))
			_Mat.SetFloat("_RimPower", 0.65f);
		if (_Mat.HasProperty("_RimSpread"))
			_Mat.SetFloat("_RimSpread", 0.24f);
		
		if (_Mat.HasProperty("_Fresnel_Trans_Power"))
			_Mat.SetFloat("_Fresnel_Trans_Power", 2.0f); 
		if (_Mat.HasProperty("_Fresnel_Trans_Intensity"))
			_Mat.SetFloat("_Fresnel_Trans_Intensity", 17f); 
		if (_Mat.HasProperty("_Fresnel_Trans_Switch"))
			_Mat.SetFloat("_Fresnel_Trans_Switch", 1.25f); 
		
		if (_Mat.HasProperty("_XNormalMult"))
			_Mat.SetFloat("_XNormalMult", 0.25f);
		if (_Mat.HasProperty("_YNormalMult"))
			_Mat.SetFloat("_YNormalMult", 0.45f); 
		if (_Mat.HasProperty("_ZNormalMult"))
			_Mat.SetFloat("_ZNormalMult", 0.35f); 
			
		if (_Mat.HasProperty("_Desaturated"))
			_Mat.SetFloat("_Desaturated", 0f);
	}
	
	/// <summary>
	/// Rim and tint match SetNormal. Only the Fresnel group changes: power 1 and switch 1, with
	/// intensity left at 0.
	/// </summary>
	public static void SetInvisible(  Material _Mat ){
	
	
		SetSOffset(_Mat);
		
		if (_Mat.HasProperty("_TintColor")){
			_Mat.SetColor("_TintColor", new Color(1,1,1,1) );
		}

		if (_Mat.HasProperty("_RimLightColor"))
			_Mat.SetColor("_RimLightColor", new Color(1f,1f,1f,1f));
		if (_Mat.HasProperty("_RimPower"))
			_Mat.SetFloat("_RimPower", 0f);
		if (_Mat.HasProperty("_RimSpread"))
			_Mat.SetFloat("_RimSpread", 0f);
		
		if (_Mat.HasProperty("_Fresnel_Trans_Power"))
			_Mat.SetFloat("_Fresnel_Trans_Power", 1.0f); 
		if (_Mat.HasProperty("_Fresnel_Trans_Intensity"))
			_Mat.SetFloat("_Fresnel_Trans_Intensity", 0f); 
		if (_Mat.HasProperty("_Fresnel_Trans_Switch"))
			_Mat.SetFloat("_Fresnel_Trans_Switch", 1f); 
		
		if (_Mat.HasProperty("_XNormalMult"))
			_Mat.SetFloat("_XNormalMult", 0.25f);
		if (_Mat.HasProperty("_YNormalMult"))
			_Mat.SetFloat("_YNormalMult", 0.45f); 
		if (_Mat.HasProperty("_ZNormalMult"))
			_Mat.SetFloat("_ZNormalMult", 0.35f); 
			
		if (_Mat.HasProperty("_Desaturated"))
			_Mat.SetFloat("_Desaturated", 0f);
	}
	
	/// <summary>
	/// Public and callable on its own. It always writes 1.2 whatever the material's current value,
	/// so after any preset _sOffset is 1.2 on shaders that have it.
	/// </summary>
	public static void SetSOffset(  Material _Mat ){
		if (_Mat.HasProperty("_sOffset"))
			_Mat.SetFloat("_sOffset",1.2f);
	}
}


/// <summary>
/// Snapshot of a material's shader properties, filled once in the constructor. Nothing shown writes
/// these fields back to a material.
/// </summary>
public class MaterialSwapData{
	/// <summary>
	/// A reference to the same Material object. Later changes made through it, for example by a
	/// preset, show up through _Mat but not in the fields copied below.
	/// </summary>
	public Material _Mat;
	/// <summary>
	/// The initializers on this field and on _MultUVRepeat, _MultPower, _RimLightColor, _RimPower,
	/// _RimSpread and _sOffset survive only when the shader lacks that property. Fields without
	/// initializers fall back to 0 or null.
	/// </summary>
	public Color _TintColor = Color.white;
	//multiplicative lighting (shadows)
	public Texture _MultTex;
	public float _MultUVRepeat = 1f;
	public float _MultPower = 1f;
	//colored rim lighting 
	public Texture _AddTex;
	public Color _RimLightColor = Color.white;
	public float _RimPower = 1f;
	public float _RimSpread = 1f;
	/// <summary>
	/// The Fresnel values, _Desaturated and the normal multipliers default to 0 here, which is also
	/// what SetNormal writes for Fresnel and desaturation. The normal multipliers differ, because
	/// every preset writes 0.25, 0.45 and 0.35.
	/// </summary>
	public float _Fresnel_Trans_Power;
		public float _Fresnel_Trans_Intensity;
		public float _Fresnel_Trans_Switch;
	public float _Desaturated;
	//Cutoff Outline
	public float _sOffset = 0.75f;
	/// <summary>
	/// No preset writes _hOffset; the snapshot only reads it when present.
	/// </summary>
	public float _hOffset;
		public float _XNormalMult;
		public float _YNormalMult;
		public float _ZNormalMult;
	
	/// <summary>
	/// Reads each property only if HasProperty reports it, so a partial shader yields a mix of read
	/// values and field defaults. A null material throws a NullReferenceException at the first
	/// HasProperty call.
	/// </summary>
	public MaterialSwapData( Material material ){
		_Mat = material;
			
		if (_Mat.HasProperty("_TintColor")){
			_TintColor = _Mat.GetColor("_TintColor");
		}
		// Textures are stored as references to the same Texture objects, not copies. Colors and
		// floats are value types, so they are copied at this moment.
		if (_Mat.HasProperty("_MultTex")){
			_MultTex = _Mat.GetTexture("_MultTex");
		}
		if (_Mat.HasProperty("_MultUVRepeat")){
			_MultUVRepeat = _Mat.GetFloat("_MultUVRepeat");
		}
		if (_Mat.HasProperty("_MultPower")){
			_MultPower = _Mat.GetFloat("_MultPower");
		}
		if (_Mat.HasProperty("_AddTex")){
			_AddTex = _Mat.GetTexture("_AddTex");
		}
		if (_Mat.HasProperty("_RimLightColor")){
			_RimLightColor = _Mat.GetColor("_RimLightColor");
		}
		if (_Mat.HasProperty("_RimPower")){
			_RimPower = _Mat.GetFloat("_RimPower");
			
		}
		if (_Mat.HasProperty("_RimSpread")){
			_RimSpread = _Mat.GetFloat("_RimSpread");
			
		}
		if (_Mat.HasProperty("_Fresnel_Trans_Power")){
			_Fresnel_Trans_Power = _Mat.GetFloat("_Fresnel_Trans_Power");
		}
		if (_Mat.HasProperty("_Fresnel_Trans_Intensity")){
			_Fresnel_Trans_Intensity = _Mat.GetFloat("_Fresnel_Trans_Intensity");
		}
		if (_Mat.HasProperty("_Fresnel_Trans_Switch")){
			_Fresnel_Trans_Switch = _Mat.GetFloat("_Fresnel_Trans_Switch");
		}
		if (_Mat.HasProperty("_Desaturated")){
			_Desaturated = _Mat.GetFloat("_Desaturated");
		}
		// Read last among the rim and Fresnel group, but the order does not matter because each
		// property fills its own field independently.
		if (_Mat.HasProperty("_sOffset")){
			_sOffset = _Mat.GetFloat("_sOffset");
		}
		if (_Mat.HasProperty("_hOffset")){
			_hOffset = _Mat.GetFloat("_hOffset");
		}
		if (_Mat.HasProperty("_XNormalMult")){
			_XNormalMult = _Mat.GetFloat("_XNormalMult");
		}
		if (_Mat.HasProperty("_YNormalMult")){
			_YNormalMult = _Mat.GetFloat("_YNormalMult");
		}
		if (_Mat.HasProperty("_ZNormalMult")){
			_ZNormalMult = _Mat.GetFloat("_ZNormalMult");
		}
	}
}
