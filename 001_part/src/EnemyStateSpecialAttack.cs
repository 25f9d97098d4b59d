using UnityEngine;

/// <summary>
/// The player's special attack: the opponent is stunned, takes its damage, then recovers when allowed.
/// </summary>
public class EnemyStateSpecialAttack : EnemyController.EnemyState
{
	public override void Update()
	{
		throw new System.NotImplementedException();
	}

	public override void PlayerStartedSpecialAttack(CombatEnums.SpecialAttackType specialAttackType)
	{
		throw new System.NotImplementedException();
	}

	public override void PlayerSpecialAttackApplyDamage(PlayerAttack playerAttack)
	{
		throw new System.NotImplementedException();
	}

	public override void PlayerFinishedSpecialAttack()
	{
		throw new System.NotImplementedException();
	}
}
