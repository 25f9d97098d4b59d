/*
 * Holds the player's combat state in one object. Stats and Visual are created with the config and
 * have no setters, so code holding them always sees later changes to their values. The potion
 * entries can be replaced at any time.
 */
using System;
using UnityEngine;

/// <summary>
/// The player's live combat configuration: stats, equipped models and the potion inventory entries.
/// </summary>
public class PlayerConfig
{
	[Serializable]
	public class PlayerStats
	{
		[SerializeField] private float _hp;
		[SerializeField] private float _baseHp;
		[SerializeField] private float _startingHp;
		[SerializeField] private float _attackPower;
		[SerializeField] private float _baseAttackPower;
		[SerializeField] private float _stamina;
		[SerializeField] private float _baseStamina;
		[SerializeField] private float _criticalAttackChanceFactor;
		[SerializeField] private float _xpBonusFactor;
		[SerializeField] private float _softCurrencyBonusFactor;

		/// <summary>
		/// Hp is the current value. Restart resets it to StartingHp, and healing is capped at
		/// BaseHp.
		/// </summary>
		public float Hp { get { return _hp; } set { _hp = value; } }
		public float BaseHp { get { return _baseHp; } set { _baseHp = value; } }
		public float StartingHp { get { return _startingHp; } set { _startingHp = value; } }
		public float AttackPower { get { return _attackPower; } set { _attackPower = value; } }
		public float BaseAttackPower { get { return _baseAttackPower; } set { _baseAttackPower = value; } }
		/// <summary>
		/// The fight starts by setting Stamina to BaseStamina, and blocking drains it.
		/// </summary>
		public float Stamina { get { return _stamina; } set { _stamina = value; } }
		public float BaseStamina { get { return _baseStamina; } set { _baseStamina = value; } }
		/// <summary>
		/// This is compared against Random.value, so 0.25 gives roughly one critical strike in
		/// four.
		/// </summary>
		public float CriticalAttackChanceFactor { get { return _criticalAttackChanceFactor; } set { _criticalAttackChanceFactor = value; } }
		public float XpBonusFactor { get { return _xpBonusFactor; } set { _xpBonusFactor = value; } }
		public float SoftCurrencyBonusFactor { get { return _softCurrencyBonusFactor; } set { _softCurrencyBonusFactor = value; } }
	}

	/// <summary>
	/// The model prefabs of the equipped items.
	/// </summary>
	public class PlayerVisual
	{
		public GameObject ModelBody { get; set; }
		public GameObject ModelHead { get; set; }
		public GameObject ModelLeftHand { get; set; }
		public GameObject ModelRightHand { get; set; }
	}

	private PlayerStats _stats = new PlayerStats();
	private PlayerVisual _visual = new PlayerVisual();

	public PlayerStats Stats { get { return _stats; } }
	public PlayerVisual Visual { get { return _visual; } }

	/// <summary>
	/// Drinking a potion outside the tutorial lowers Amount on these entries, and the entries also
	/// supply each potion's data and cooldown.
	/// </summary>
	public ItemInventory ItemHealthPotion { get; set; }
	public ItemInventory ItemAttackPotion { get; set; }
	public ItemInventory ItemStaminaPotion { get; set; }
}
