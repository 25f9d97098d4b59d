/*
 * Declares the calls a combat camera must provide, one per camera reaction, each configured by its
 * behaviour's own config type. ExecuteDodgeBack and ExecuteSpecialStop take no config.
 */
using UnityEngine;

public interface ICombatCamera
{
    void ExecuteIdle(IdleCameraBehaviour.IdleConfig id);
    void ExecuteAttack(float angle, CombatEnums.Direction direction, AttackCameraBehaviour.AttackConfig id);
    void ExecuteShake(ShakeCameraBehaviour.ShakeConfig id);
    void ExecuteDodge(float angle, DodgeCameraBehaviour.DodgeConfig id);
    void ExecuteDodgeBack();
    void ExecuteDamage(DamageCameraBehaiour.DamageConfig id);
    void ExecuteSpecial(SpecialAttackCameraBehaviour.SpecialAttackConfig id);
    void ExecuteSpecialStop();
}
