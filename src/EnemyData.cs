/*
 * Describes one enemy as a Unity asset: base stats, starting position and rotation, body-part
 * prefabs with their scales, per-stage variations, a camera config and a fight style. Several
 * asset references are stored twice, as a serialized direct field marked Late and a hidden id
 * string. The matching public property hands both to AssetId.Resolve and returns the result.
 * EnemyStageVariation lists the stages, each pointing at an EnemyStageData and carrying its own
 * vulnerability timings, transition clip and camera and light settings.
 */
using UnityEngine;

public class EnemyData : ScriptableObject {

	[System.Serializable]
	public class EnemyStatsData {
		public float Score;
		[TextId] public string NameTextId;
		public float HitPoints = 1000;
		/// <summary>
		/// The field initializers give new assets their starting values, and the strong attack and
		/// drain values default to double the weak ones (200 against 100, 20 against 10).
		/// </summary>
		public float AttackPowerWeak = 100;
		public float AttackPowerStrong = 200;
		public float StaminaDrainWeak = 10;
		public float StaminaDrainStrong = 20;
		/// <summary>
		/// Defaults to the literal prompt "Set Rank", so an unedited asset carries that text as its
		/// rank.
		/// </summary>
		public string EnemyRank = "Set Rank";
	}

	[System.Serializable]
	public class EnemyTransformData {
		/// <summary>
		/// By default the enemy sits three units along Z and is turned 180 degrees about Y.
		/// </summary>
		public Vector3 Position = new Vector3(0, 0, 3);
		public Vector3 EulerAngles = new Vector3(0, 180, 0);
	}

	[System.Serializable]
	public class EnemyVisualData {

		/// <summary>
		/// Each id field is public and therefore serialized, but hidden in the inspector, so only
		/// the GameObject field beside it is edited there.
		/// </summary>
		[HideInInspector] public string _enemyBodyId; 
		[Late] public GameObject _enemyBody;
		public Vector3 BodyScale = new Vector3(1.0f,1.0f,1.0f);
		[HideInInspector] public string _enemyHelmetId; 
		[Late] public GameObject _enemyHelmet;
		public Vector3 HelmetScale = new Vector3 (1.0f, 1.0f, 1.0f);
		[HideInInspector] public string _enemyLeftHandId; 
		[Late] public GameObject _enemyLeftHand;
		public Vector3 LeftHandScale = new Vector3 (1.0f, 1.0f, 1.0f);
		[HideInInspector] public string _enemyRightHandId; 
		[Late] public GameObject _enemyRightHand;
		public Vector3 RightHandScale = new Vector3 (1.0f, 1.0f, 1.0f);
		[HideInInspector] public string _enemyLeftBlobShadowId; 
		[Late] public GameObject _enemyLeftBlobShadow;
		public Vector3 LeftBlobShadowScale = new Vector3 (1.0f, 1.0f, 1.0f);
		[HideInInspector] public string _enemyRightBlobShadowId; 
		[Late] public GameObject _enemyRightBlobShadow;
		public Vector3 RightBlobShadowScale = new Vector3 (1.0f, 1.0f, 1.0f);
		
		/// <summary>
		/// Each getter calls AssetId.Resolve with the direct reference and its id on every read, so
		/// read these properties rather than the underscored fields.
		/// </summary>
		public GameObject EnemyBody { get { return AssetId.Resolve(_enemyBody, _enemyBodyId);}}
		public GameObject EnemyHelmet { get { return AssetId.Resolve(_enemyHelmet, _enemyHelmetId);}}
		public GameObject EnemyLeftHand { get { return AssetId.Resolve(_enemyLeftHand, _enemyLeftHandId);}}
		public GameObject EnemyRightHand { get { return AssetId.Resolve(_enemyRightHand, _enemyRightHandId);}}
		public GameObject EnemyLeftBlobShadow { get { return AssetId.Resolve(_enemyLeftBlobShadow, _enemyLeftBlobShadowId);}}
		public GameObject EnemyRightBlobShadow { get { return AssetId.Resolve(_enemyRightBlobShadow, _enemyRightBlobShadowId);}}
	}

    [System.Serializable]
    public class EnemyStageVariationData
    {
        public EnemyStageData EnemyStage;
        /// <summary>
        /// Stored as a fraction of HitPoints lost; for example 0.5 with HitPoints 1000 is 500 points of
        /// damage.
        /// </summary>
        public float HitPointsLostPercentage;
        public float Difficulty;

        /// <summary>
        /// These timings belong to the stage rather than the fight style, so the same style can
        /// behave differently in each stage.
        /// </summary>
        public float IdleStateTime;
        public float VulnerableNotPerfectTime;
        public float VulnerablePerfectTime;
        public float VulnerableParryTime;
        public float VulnerableSpecialAttackDamageTime;
        public float VulnerableSpecialAttackStunTime;
        public float VulnerableSpecialAttackStunAndDamageTime;
		
		[HideInInspector] public string _animStageTransitionId; 
		[Late] public AnimationClip _animStageTransition;
        public float AnimStageTransitionTime;

        public EnemyCameraAndLightData CameraAndLight;

        /// <summary>
        /// Resolved the same way as the visual parts, from _animStageTransition and
        /// _animStageTransitionId.
        /// </summary>
        public AnimationClip AnimStageTransition { get { return AssetId.Resolve(_animStageTransition, _animStageTransitionId); }}
    }

	public EnemyStatsData EnemyStats;
	public EnemyTransformData EnemyTransform;
	public EnemyVisualData EnemyVisual;
	public EnemyStageVariationData[] EnemyStageVariation;
	
	public CombatCameraConfig _cameraConfig;
	/// <summary>
	/// Returns the serialized field directly, without an id or AssetId.Resolve, unlike
	/// EnemyFightStyle below.
	/// </summary>
	public CombatCameraConfig CameraConfig { get { return _cameraConfig; } }
	[Late] public EnemyFightStyleData _enemyFightStyle;
	[HideInInspector] public string _enemyFightStyleId;
	public EnemyFightStyleData EnemyFightStyle { get { return AssetId.Resolve(_enemyFightStyle, _enemyFightStyleId); } }
}
