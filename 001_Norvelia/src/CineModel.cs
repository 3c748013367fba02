using UnityEngine;

using Norvelia.Core.Shared.Utilities;

/**
 * Bone with the skeletal assets. Useful when bone names are randomized.
 */
public enum Bone
{
    /// <summary>
    /// Order defines implicit integer values; appending new bones keeps existing stored values
    /// stable.
    /// </summary>
    b_Origin,
    b_Root,
    b_L_Leg,
    b_L_Knee,
    b_L_Ankle,
    b_L_Toes,
    b_R_Leg,
    b_R_Knee,
    b_R_Ankle,
    b_R_Toes,
    b_Spine_01,
    b_Spine_02,
    b_Head,
    b_Jaw,
    b_L_Arm,
    b_L_Elbow,
    b_L_Wrist,
    b_L_Finger,
    b_R_Arm,
    b_R_Elbow,
    b_R_Wrist,
    b_R_Finger
}

/**
 * Animation Clip IDs.
 */
public enum AnimationNames
{
    /// <summary>
    /// Numbering starts at 1, so zero is not a valid clip ID; None follows IdleBlend with value 7.
    /// </summary>
    Ability01 = 1,
    Ability02,
    Ability03,
    Ability04,
    Ability05,
    IdleBlend,
    None
}

/**
 * Specifies the type of action the cinematic generator will generate command objects for.
 */
public enum CineModAction
{
    /// <summary>
    /// Values are implicit ordinals; insert new actions only at the end to keep saved cinematic
    /// data valid.
    /// </summary>
    PlayAnimation,
    PlayTargetAnimation,
    Impact,
    AbilityEffectComplete,
    PlaySound,
    PlayFX,
    PlayTargetFX,
    FaceTarget,
    MoveToTarget,
    MoveToDefaultPosition,
	RotateBackToDefault,
    TargetFaceAttacker,
    RotateTargetBackToDefault,
	LaunchProjectile,
	LookAtTarget,
	CameraShake,
	SlowTime,
	TargetLaunchProjectile,
	CameraMove,
	PauseAnimation,
	TargetPauseAnimation,
	SetFocus,
	CinematicCamera
}

/**
 * Specifies when the cinematic generator needs to prepare a lane in the track.
 */
public enum CineModTrigger
{
    /// <summary>
    /// Values are implicit ordinals; new triggers must be appended to avoid remapping authored
    /// lanes.
    /// </summary>
    AbilityActivated,
    AbilityEffectActivated,
    BattleStartIn,
    BattleStartOut,
    CustomTrigger,
    RoundEndIn,
    RoundEndOut,
    RoundStartIn,
    RoundStartOut,
    TappedCharacter,
    TurnStartIn,
    TurnStartOut,
	Death,
	BattleEndIn,
	BattleEndOut,
	HordeCharacterLoaded,
	AnimationPlayed,
	CharacterDefeated,
	CharacterReanimated,
	CharacterPowerModified,
	CharacterHealthModified,
	Forfeit,
	StatusEffectApplied,
	AbilityEffectLogicExecuted,
	AbilityEffectLogicFailed
}
