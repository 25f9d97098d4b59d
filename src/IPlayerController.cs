/*
 * Declares how a player controller is told about enemy attacks, enemy death, parries and stage
 * changes.
 */
using UnityEngine;

public interface IPlayerController
{
    CombatEnums.AttackedResult Attacked(EnemyAttack enemyAttack);
    void EnemyDied();
    void StartParry();
    void StartedStageTransition(int nextStageIndex);
    float GetHitPointsFactor();
}
