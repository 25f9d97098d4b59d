/*
 * Holds one stage's combo list and rarity weights, which default to 0.6, 0.3 and 0.1.
 */
using UnityEngine;

public class EnemyStageData : ScriptableObject
{
    public EnemyComboData[] StageCombos;
    public float CommonComboProbability = 0.6f;
    public float UncommonComboProbability = 0.3f;
    public float RareComboProbability = 0.1f;
}
