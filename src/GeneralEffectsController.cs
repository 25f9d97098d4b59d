using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The combat's effects in one place: HUD flashes, the player's slashes, sparks, parries, damage,
/// stun, blood and potion effects. It initialises the effect controllers it holds. Disabling
/// stops hit effects; flashes, blood and potions still show.
/// </summary>
public class GeneralEffectsController : MonoBehaviour, IGeneralEffectsController
{
	public HudFlash _hudFlash;
	public PlayerEffectsController _playerEffects;
	public SparkEffectController _sparkEffects;
	public ParryEffectController _parryEffects;
	public PotionEffectsController _potionEffects;

	public GameObject _damageEffect;
	public float _damageEffectTime = 0.5f;
	public GameObject _stunEffect;
	public float _stunEffectTime = 1.0f;
	public Transform _stunSpawner;

	public GameObject _bloodPool;
	public GameObject _bloodFlowNeck;
	public GameObject _bloodFlowHead;

	public Transform _enemySparkSpawner;
	public Transform _playerSparkSpawner;
	public Transform _playerParrySpawner;
	public Transform _enemyParrySpawner;
	public Transform _playerBloodSpawner;
	public Transform _potionSpawnUp;
	public Transform _potionSpawnDown;

	private GenericEffect _damage;
	private GenericEffect _stun;
	private List<GameObject> _spawned = new List<GameObject>();
	private bool _enabled = true;

	public Transform EnemySparkSpawner { get { return _enemySparkSpawner; } set { _enemySparkSpawner = value; } }
	public Transform PlayerSparkSpawner { get { return _playerSparkSpawner; } set { _playerSparkSpawner = value; } }
	public Transform PlayerParrySpawner { get { return _playerParrySpawner; } set { _playerParrySpawner = value; } }
	public Transform EnemyParrySpawner { get { return _enemyParrySpawner; } set { _enemyParrySpawner = value; } }
	public Transform PlayerBloodSpawner { get { return _playerBloodSpawner; } set { _playerBloodSpawner = value; } }
	public Transform PotionSpawnUp { get { return _potionSpawnUp; } set { _potionSpawnUp = value; } }
	public Transform PotionSpawnDown { get { return _potionSpawnDown; } set { _potionSpawnDown = value; } }

	/// <summary>
	/// The pools are made here, before any Update uses them or CombatController disables them.
	/// </summary>
	void Awake()
	{
		_playerEffects.Init();
		_damage = new GenericEffect(_damageEffectTime, _damageEffect);
		_stun = new GenericEffect(_stunEffectTime, _stunEffect);
	}

	/// <summary>
	/// Sparks and parries take the main camera, which is looked up once every scene object exists.
	/// </summary>
	void Start()
	{
		_sparkEffects.Init();
		_parryEffects.Init();
		_potionEffects.Init();
	}

	void Update()
	{
		_damage.Animate();
		_stun.Animate();
	}

	public void QuickFlash()
	{
		_hudFlash.Flash(HudFlash.Type.Quick);
	}

	public void Flash()
	{
		_hudFlash.Flash(HudFlash.Type.Regular);
	}

	public void LongFlash()
	{
		_hudFlash.Flash(HudFlash.Type.Long);
	}

	public void Scratch(float angle, CombatEnums.Direction direction)
	{
		_playerEffects.Scratch(angle, direction);
	}

	public void Attack(float angle, CombatEnums.Direction direction)
	{
		_playerEffects.Attack(angle, direction);
	}

	public void LastAttack(float angle, CombatEnums.Direction direction)
	{
		_playerEffects.LastAttack(angle, direction);
	}

	public void CriticalAttack(float angle, CombatEnums.Direction direction)
	{
		_playerEffects.CriticalAttack(angle, direction);
	}

	public void SpecialAttackDamage(float angle, CombatEnums.SpecialCameraPosition specialCameraPosition)
	{
		_playerEffects.SpecialAttackDamage(angle, specialCameraPosition);
	}

	public void SpecialAttackStun(float angle)
	{
		if (_enabled)
			_stun.Start(angle, _stunSpawner.position);
	}

	public void SparkOnEnemy(float angle, CombatEnums.Direction direction)
	{
		if (_enabled)
			_sparkEffects.Hit(_enemySparkSpawner, angle);
	}

	public void SparkOnPlayer(float angle, CombatEnums.Direction direction)
	{
		if (_enabled)
			_sparkEffects.Hit(_playerSparkSpawner, angle);
	}

	/// <summary>
	/// The blades meet at the enemy's weapon, so the parry shows at its parry spawner.
	/// </summary>
	public void Parry(float angle, CombatEnums.Direction direction)
	{
		if (_enabled)
			_parryEffects.Hit(_enemyParrySpawner.position, angle);
	}

	/// <summary>
	/// The player is hit: a regular flash, and blood rolled toward the hit's direction (Up is 90
	/// degrees, each step clockwise 45 less) when violence is on.
	/// </summary>
	public void Damage(CombatEnums.Direction direction)
	{
		if (!_enabled)
			return;
		Flash();
		if (SettingsManager.Instance.ViolenceEnabled)
			_damage.Start(90.0f - 45.0f * (int)direction, _playerBloodSpawner.position);
	}

	public void BloodPoolOnEnemy(Transform bloodPoolNode)
	{
		SpawnBloodPool(bloodPoolNode);
	}

	public void BloodPoolOnPlayer(Transform bloodPoolNode)
	{
		SpawnBloodPool(bloodPoolNode);
	}

	public void FlowEnemyBlood(Transform bloodFlowNode, string bodyPart)
	{
		GameObject flow = GameObject.Instantiate(bodyPart == "Head" ? _bloodFlowHead : _bloodFlowNeck) as GameObject;
		Utils.SetParent(flow.transform, bloodFlowNode);
		_spawned.Add(flow);
	}

	public void SpawnPotionEffect(PlayerPotionSystem.PotionTypes type)
	{
		Transform spawner = type == PlayerPotionSystem.PotionTypes.Health ? _potionSpawnUp : _potionSpawnDown;
		_potionEffects.SpawnEffect(spawner, spawner.position, spawner.rotation, type);
	}

	public void Enable(bool enable)
	{
		_enabled = enable;
		_playerEffects.Enable(enable);
		if (!enable)
		{
			_damage.Hide();
			_stun.Hide();
		}
	}

	/// <summary>
	/// Clears every effect on screen and removes the blood left by the fight.
	/// </summary>
	public void Restart()
	{
		_playerEffects.Restart();
		_damage.Hide();
		_stun.Hide();
		for (int i = 0; i < _spawned.Count; i++)
			GameObject.Destroy(_spawned[i]);
		_spawned.Clear();
	}

	private void SpawnBloodPool(Transform bloodPoolNode)
	{
		if (!SettingsManager.Instance.ViolenceEnabled)
			return;
		GameObject pool = GameObject.Instantiate(_bloodPool, bloodPoolNode.position, bloodPoolNode.rotation) as GameObject;
		_spawned.Add(pool);
	}
}
