/*
 * Plain record of one enemy attack: power, stamina drain, which player responses are allowed, its
 * type, and a direction that defaults to none.
 */
using UnityEngine;

public class EnemyAttack{
	public float							AttackPower;
	public float							StaminaDrain;
	public bool								PlayerCanBlock;
	public bool								PlayerCanDodge;
	public bool								PlayerCanParry;
	public bool								PlayerCanMiss;
	public bool								EnemyLastAttack;
	
	public CombatEnums.AttackType			AttackType;
	public CombatEnums.Direction			AttackDir				= CombatEnums.Direction.None;
}
