/*
 * Declares the combat visual effects a controller must provide: screen flashes, hit and spark
 * effects placed by angle and direction, and blood and potion effects. Spawn points are exposed as
 * settable transforms, so the caller assigns where effects appear.
 */
using UnityEngine;

public interface IGeneralEffectsController
{
    /// <summary>
    /// Each spawner is read and written through this interface, so any code holding the controller
    /// can replace a spawn point.
    /// </summary>
    Transform EnemySparkSpawner { get; set; }
    Transform PlayerSparkSpawner { get; set; }
    Transform PlayerParrySpawner { get; set; }
    Transform EnemyParrySpawner { get; set; }
    Transform PlayerBloodSpawner { get; set; }
    Transform PotionSpawnUp { get; set; }
    Transform PotionSpawnDown { get; set; }
    
    void QuickFlash();
    void Flash();
    void LongFlash();

    void Scratch(float angle, CombatEnums.Direction direction);
    void Attack(float angle, CombatEnums.Direction direction);
    void LastAttack(float angle, CombatEnums.Direction direction);
    void CriticalAttack(float angle, CombatEnums.Direction direction);
    void SpecialAttackDamage(float angle, CombatEnums.SpecialCameraPosition specialCameraPosition);
    void SpecialAttackStun(float angle);
    void SparkOnEnemy(float angle, CombatEnums.Direction direction);
    void SparkOnPlayer(float angle, CombatEnums.Direction direction);
    void Parry(float angle, CombatEnums.Direction direction);
    void Damage(CombatEnums.Direction direction);

    /// <summary>
    /// Blood effects take the node to place them at, and FlowEnemyBlood also takes a body part
    /// given as a string.
    /// </summary>
    void BloodPoolOnEnemy(Transform bloodPoolNode);
    void BloodPoolOnPlayer(Transform bloodPoolNode);
    void FlowEnemyBlood(Transform bloodFlowNode, string bodyPart);

    void SpawnPotionEffect(PlayerPotionSystem.PotionTypes type);
}
