/*
 * Pairs an easy and a hard EnemyAttackData and answers queries about the attack at a given
 * difficulty. Flags, type, direction, clips and parry time come from the easy asset alone. Phase
 * timings are blended with Mathf.Lerp using the difficulty, which Lerp clamps to 0..1, so 0 gives
 * the easy values and 1 the hard ones. The parry window methods build on the timing getters, so
 * both assets must be assigned.
 */
using UnityEngine;

public class EnemyAttackInterpolatorData : ScriptableObject {
	public EnemyAttackData	AttackEasy;	
	public EnemyAttackData	AttackHard;	

	
	public EnemyAttackData GetAttackEasy(){
		return AttackEasy;
	}

	public EnemyAttackData GetAttackHard(){
		return AttackHard;
	}
	
	public bool GetIncreasedMiddleAttackCrossfade(){
		return AttackEasy.IncreasedMiddleAttackCrossfade;
	}

	public bool GetPlayerCanBlock(){
		return AttackEasy.PlayerCanBlock;
	}
	
	public bool GetPlayerCanDodge(){
		return AttackEasy.PlayerCanDodge;
	}
	
	public bool GetPlayerCanParry(){
		return AttackEasy.PlayerCanParry;
	}
	
	public bool GetEnableRightHandParryFx(){
		return AttackEasy.EnableRightHandParryFx;
	}
	
	public bool GetEnableLeftHandParryFx(){
		return AttackEasy.EnableLeftHandParryFx;
	}

	public bool GetPlayerCanMiss(){
		return AttackEasy.PlayerCanMiss;
	}
	
	public bool GetEnableRightTrailFx(){
		return AttackEasy.EnableRightHandTrailFx;
	}
	
	public bool GetEnableLeftTrailFx(){
		return AttackEasy.EnableLeftHandTrailFx;
	}
	
	public CombatEnums.AttackType GetAttackType(){
		return AttackEasy.AttackType;
	}
	
	public CombatEnums.Direction GetAttackDir(){
		return AttackEasy.AttackDir;
	}
	
	public AnimationClip GetAnimPreparation(){
		return AttackEasy.AnimPreparation;
	}
	
	public AnimationClip GetAnimExecution(){
		return AttackEasy.AnimExecution;
	}
	
	public AnimationClip GetAnimOvershoot(){
		return AttackEasy.AnimOvershoot;
	}
	
	public AnimationClip GetAnimBlend(){
		return AttackEasy.AnimBlend;
	}
	
	public AnimationClip GetAnimParry(){
		return AttackEasy.AnimParry;
	}
	
	/// <summary>
	/// Example: easy 1.0 and hard 0.5 at difficulty 0.5 give 0.75; a difficulty above 1 still gives
	/// 0.5.
	/// </summary>
	public float GetPreparationTime(float difficulty){
		return Mathf.Lerp(AttackEasy.PreparationTime, AttackHard.PreparationTime, difficulty);
	}
	
	public float GetExecutionTime(float difficulty){
		return Mathf.Lerp(AttackEasy.ExecutionTime, AttackHard.ExecutionTime, difficulty);
	}
	
	public float GetOvershootTime(float difficulty){
		return Mathf.Lerp(AttackEasy.OvershootTime, AttackHard.OvershootTime, difficulty);
	}
	
	public float GetBlendTime(float difficulty){
		return Mathf.Lerp(AttackEasy.BlendTime, AttackHard.BlendTime, difficulty);
	}
	
	public float GetParryTime(){
		return AttackEasy.ParryTime;
	}
	
	/// <summary>
	/// Each asset's damage fraction is first turned into seconds, then those seconds are blended.
	/// Example: easy 0.5 of 0.4 is 0.2, hard 0.5 of 0.2 is 0.1, difficulty 0.5 gives 0.15.
	/// </summary>
	public float GetDamageTimeInExecution(float difficulty){
		float damageTimeEasy	= AttackEasy.ApplyDamageTime * AttackEasy.ExecutionTime;
		float damageTimeHard	= AttackHard.ApplyDamageTime * AttackHard.ExecutionTime;

		return Mathf.Lerp(damageTimeEasy, damageTimeHard, difficulty);
	}
	
	/// <summary>
	/// The window is blended as a share of preparation plus execution, then applied to the blended
	/// length. Example: easy 0.5 of 2.0 is 25%, hard 0.5 of 1.0 is 50%; at difficulty 0.5 the share
	/// is 37.5% of 1.5, giving 0.5625.
	/// </summary>
	public float GetParryWindowDuration(float difficulty){		
		float durationEasy	= GetPreparationTime(0) + GetExecutionTime(0);
		float durationHard	= GetPreparationTime(1.0f) + GetExecutionTime(1.0f);

		// Guards the divisions below against a zero or negative length; callers then get an empty
		// window.
		if(durationEasy <= 0 || durationHard <= 0) {
			Debug.LogError("EnemyAttackInterpolatorAsset: Problem with the attack animation time");
			return 0;
		}
		
		float windowPctEasy = AttackEasy.ParryWindowTime/durationEasy;
		float windowPctHard = AttackHard.ParryWindowTime/durationHard;
		
		float windowPctInterp = Mathf.Lerp(windowPctEasy, windowPctHard, difficulty);

		float durationInterp = GetPreparationTime(difficulty) + GetExecutionTime(difficulty);

		return windowPctInterp * durationInterp;
	}
	
	/// <summary>
	/// Places the window so it ends when execution ends; with the example above it starts at 1.5
	/// minus 0.5625, which is 0.9375.
	/// </summary>
	public float GetParryWindowStart(float difficulty){		
		return GetPreparationTime(difficulty) + GetExecutionTime(difficulty) - GetParryWindowDuration(difficulty);
	}
}
