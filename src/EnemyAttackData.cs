/*
 * Asset holding one authored enemy attack: its combat type and direction, which player responses
 * and hand effects are enabled, the animation clip for each phase, and the timing values for those
 * phases.
 */
using UnityEngine;

public class EnemyAttackData : ScriptableObject {
	
	public 	CombatEnums.AttackType				AttackType;
	public	CombatEnums.Direction				AttackDir				= CombatEnums.Direction.None;
	public	bool								IncreasedMiddleAttackCrossfade	= true;
	public	bool								PlayerCanBlock			= true;
	public	bool								PlayerCanDodge			= true;
	public	bool								PlayerCanParry			= true;
	public 	bool								PlayerCanMiss;
	public	bool								EnableRightHandTrailFx	= true;
	public	bool								EnableRightHandParryFx	= true;
	public	bool								EnableLeftHandTrailFx;
	public	bool								EnableLeftHandParryFx;
	
	public  AnimationClip						AnimPreparation;	
	public  AnimationClip						AnimExecution;	
	public  AnimationClip						AnimOvershoot;
	public  AnimationClip						AnimBlend;
	public  AnimationClip						AnimParry;
	
	public  float								PreparationTime;
	public  float								ExecutionTime;
	public  float								OvershootTime;
	public  float								BlendTime;
	public  float								ParryTime;
	/// <summary>
	/// Read as a fraction of ExecutionTime: the interpolator multiplies the two to get the damage
	/// moment inside execution.
	/// </summary>
	public  float								ApplyDamageTime;
	/// <summary>
	/// Divided by PreparationTime plus ExecutionTime in the interpolator to turn it into a share of
	/// the whole attack.
	/// </summary>
	public  float								ParryWindowTime;
}
