/*
 * Asset naming a combo type and its ordered list of attack assets.
 */
using UnityEngine;

public class EnemyComboData : ScriptableObject {
	public CombatEnums.EnemyComboType			ComboType;
	public EnemyAttackInterpolatorData[]		ComboAttacks;
}
