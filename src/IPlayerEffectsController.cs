/*
 * Declares player hit effects. Scratch, Attack and LastAttack each come in two overloads.
 */
using UnityEngine;

public interface IPlayerEffectsController
{
    void Scratch(float angle, CombatEnums.Direction direction);
    /// <summary>
    /// This overload places the effect at an explicit world position instead of by combat
    /// direction.
    /// </summary>
    void Scratch(float angle, Vector3 position);
    void Attack(float angle, CombatEnums.Direction direction);
    void Attack(float angle, Vector3 position);
    void LastAttack(float angle, CombatEnums.Direction direction);
    void LastAttack(float angle, Vector3 position);
    void SpecialAttackDamage(float angle, CombatEnums.SpecialCameraPosition specialCameraPosition);
}
