/*
 * Bundles the animation clips, timings, blood textures and sound banks for one enemy fighting
 * style, with one serializable class per combat state plus groups for selection, cross-fades and
 * sounds. Each state keeps its clips next to the float durations and blend values that go with
 * them. The taunt and death clips can come from ids, so they are exposed through properties that
 * build a new LateList over the direct array and its hidden id array on every read. FightStyle
 * records which CombatEnums.FightStyles value the asset belongs to.
 */
using UnityEngine;

public class EnemyFightStyleData : ScriptableObject {

    [System.Serializable]
    public class EnemySelectionData
    {
        public AnimationClip Idle;
        [HideInInspector] public string[] _tauntsIds;
        [Late] public AnimationClip[] _taunts;
        /// <summary>
        /// Each access constructs a fresh LateList from _taunts and _tauntsIds, so repeated reads
        /// create separate wrappers over the same two arrays.
        /// </summary>
        public LateList<AnimationClip> Taunts { get { return new LateList<AnimationClip>(_taunts, _tauntsIds);}}
        public GameObject BloodPool;
    }

    [System.Serializable]
    public class EnemyStateIdleData
    {
        public AnimationClip AnimIdle;
        public float AnimIdleTime;
    }

    [System.Serializable]
    public class EnemyStateBlockData
    {
        public AnimationClip AnimBlockStanceIn;
        public AnimationClip AnimBlockStanceOut;
        public AnimationClip AnimBlockIdle;
        public AnimationClip AnimBlockDamage;
        public float AnimStanceInTime;
        public float AnimStanceOutTime;
        public float AnimIdleTime;
        public float AnimDamageTime;
        public float BlockIdleTime;
    }

    [System.Serializable]
    public class EnemyStateAttackData
    {
        public AnimationClip AnimAttackStanceIn;
        public AnimationClip AnimAttackStanceOut;
        public float AttackStanceInTime;
        public float AttackStanceOutTime;

        /// <summary>
        /// The dodge and parry slowdowns are each split into a rate and durations, and the dodge
        /// case has a separate time for the enemy as well as one for everything.
        /// </summary>
        public float AttackDodgeSlowdownRate;
        public float AttackDodgeSlowdownAllTime;
        public float AttackDodgeSlowdownEnemyTime;
        public float AttackParrySlowdownRate;
        public float AttackParrySlowdownAllTime;
        public float AnimMiddleParryTime;
        public float AnimLastParryTime;

        /// <summary>
        /// The parry clips cover eight directions, clockwise from Up to UpLeft, once for weak and
        /// once for strong attacks, and AnimParryBreak is a separate case.
        /// </summary>
        public AnimationClip AnimParryWeakUp;
        public AnimationClip AnimParryWeakUpRight;
        public AnimationClip AnimParryWeakRight;
        public AnimationClip AnimParryWeakDownRight;
        public AnimationClip AnimParryWeakDown;
        public AnimationClip AnimParryWeakDownLeft;
        public AnimationClip AnimParryWeakLeft;
        public AnimationClip AnimParryWeakUpLeft;

        public AnimationClip AnimParryStrongUp;
        public AnimationClip AnimParryStrongUpRight;
        public AnimationClip AnimParryStrongRight;
        public AnimationClip AnimParryStrongDownRight;
        public AnimationClip AnimParryStrongDown;
        public AnimationClip AnimParryStrongDownLeft;
        public AnimationClip AnimParryStrongLeft;
        public AnimationClip AnimParryStrongUpLeft;
        
        public AnimationClip AnimParryBreak;

        /// <summary>
        /// Attack holds two blood textures, while the vulnerable state below holds four.
        /// </summary>
        public Texture2D BloodTexture0;
        public Texture2D BloodTexture1;

    }

    [System.Serializable]
    public class EnemyStateVulnerableData
    {
        public float VulnerableSubTime;
        public float VulnerableBlockSubTime;
        public float VulnerableParrySubTime;
        public float DamageWeakAnimTime;
        public float DamageStrongAnimTime;
        public float DamageIdleAnimTime;
        public float DamageBlockAnimTime;
        public float DamageParryIdleAnimTime;

        /// <summary>
        /// The damage clips cover only the four straight directions, unlike the eight-way parry
        /// clips.
        /// </summary>
        public AnimationClip AnimDamageWeakLeft;
        public AnimationClip AnimDamageWeakRight;
        public AnimationClip AnimDamageWeakUp;
        public AnimationClip AnimDamageWeakDown;
        public AnimationClip AnimDamageStrongLeft;
        public AnimationClip AnimDamageStrongRight;
        public AnimationClip AnimDamageStrongUp;
        public AnimationClip AnimDamageStrongDown;

        public AnimationClip AnimDamageIdle;
        public AnimationClip AnimDamageBlock;
        public AnimationClip AnimDamageParryIdle;

        public Texture2D BloodTexture0;
        public Texture2D BloodTexture1;
        public Texture2D BloodTexture2;
        public Texture2D BloodTexture3;
    }

    [System.Serializable]
	public class EnemyStateSpecialAttackData
    {
        public AnimationClip AnimSpecialAttack;
        public float AnimSpecialAttackTime;

    }
    
    [System.Serializable]
	public class EnemyStateStageTransitionData
    {
    }
    
    [System.Serializable]
    public class EnemyStateDeadData
    {
        public float[] AnimDeadTimes;
        [HideInInspector] public string[] _animsDeadIds;
        [Late] public AnimationClip[] _animsDead;
        /// <summary>
        /// Built the same way as Taunts, with a new LateList over _animsDead and _animsDeadIds on
        /// each read.
        /// </summary>
        public LateList<AnimationClip> AnimsDead { get { return new LateList<AnimationClip>(_animsDead, _animsDeadIds);}}
        public GameObject BloodPool;

    }

    [System.Serializable]
	public class EnemyStateVictoryData
    {
        public float AnimIdleTime;
        public float AnimVictoryTime;
        public AnimationClip AnimVictory;
        public AnimationClip IdleAnim;
    }

    [System.Serializable]
    public class EnemyStateCrossFadeData
    {
        /// <summary>
        /// Holds the blend settings for moving between the states above, named from source to
        /// target, for example IdleToAttackTime for idle into attack.
        /// </summary>
        public float IdleToAttackTime;
        public float IdleToBlockTime;
        public float AttackToIdleTime;
        public float AttackStanceInToAttackTime;
        public float AttackToVulnerableBlock;
        public float AttackToBlock;
        public float MiddleAttackBlendPercentage;
        public float LastAttackBlendPercentage;
        public float AttackParryPercentage;
        public float BlockToAttackTime;
        public float BlockIdleToBlockStanceOutTime;
        public float BlockDamageTime;
        public float VulnerableToIdleTime;
        public float VulnerableToBlockTime;
        public float VulnerableDamageTime;
        public float VulnerableDamageCancelTime;
        public float VulnerableDamageToStun;
    }

    [System.Serializable]
    public class EnemySoundsData
    {
        /// <summary>
        /// Each category is an array, so it can hold several clips or none.
        /// </summary>
        public AudioClip[] WeakSoundBank;
        public AudioClip[] StrongSoundBank;
        public AudioClip[] BlockSoundBank;
        public AudioClip[] RaiseShieldSoundBank;
        public AudioClip[] DamageWeakSoundBank;
        public AudioClip[] DamageStrongSoundBank;
        public AudioClip[] SlowDownSoundBank;
        public AudioClip[] VoiceOverSoundBank;
        public AudioClip[] ScreamsSoundBank;
        public AudioClip[] EffectsSoundBank;
        public AudioClip[] CombatSoundBank;
    }


    public CombatEnums.FightStyles FightStyle;

    public EnemySelectionData EnemySelection;
    public EnemyStateIdleData EnemyStateIdle;
    public EnemyStateBlockData EnemyStateBlock;
    public EnemyStateAttackData EnemyStateAttack;
    public EnemyStateVulnerableData EnemyStateVulnerable;
    public EnemyStateSpecialAttackData EnemyStateSpecialAttack;
    public EnemyStateStageTransitionData EnemyStateStageTransition;
    public EnemyStateDeadData EnemyStateDead;
    public EnemyStateVictoryData EnemyStateVictory;
    public EnemyStateCrossFadeData EnemyStateCrossFade;
	public EnemySoundsData EnemySounds;
}
