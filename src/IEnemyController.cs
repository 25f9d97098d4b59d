/*
 * Declares what an enemy controller must handle as the player acts: attacks, special attacks,
 * player death and stage transitions. It also reports the enemy's own state back to callers.
 */
using UnityEngine;

public interface IEnemyController
{
    CombatEnums.AttackedResult Attacked(PlayerAttack playerAttack);
    /// <summary>
    /// Returns a result when the player only starts an attack, separate from Attacked, which
    /// handles the attack itself.
    /// </summary>
    CombatEnums.AttackedResult PlayerStartedAttack(PlayerAttack playerAttack);
    void PlayerDied();
    void PlayerStartedSpecialAttack(CombatEnums.SpecialAttackType specialAttackType);
    void PlayerFinishedSpecialAttack();
    void PlayerSpecialAttackApplyDamage(PlayerAttack playerAttack);
    void PlayerFinishedStageTransition();
    void SetVorpalWeapon(bool vorpal, ItemWeapon.WeaponTypes type);
    int TotalStageVariations();

    bool IsEnemyLastAttack();
    bool IsEnemyAlive();

    float GetTotalHitPoints();
}
