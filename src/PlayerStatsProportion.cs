/*
 * Per-stat multipliers that PlayerProfile applies to HP, attack and stamina points when building
 * stats and checking caps.
 */
using UnityEngine;

[System.Serializable]
public class PlayerStatsProportion
{
    public int _hp = 50;
    public int _attackPower = 1;
    public int _stamina = 2;

    public int AttackPower { get { return _attackPower; } }
    public int Hp { get { return _hp; } }
    public int Stamina { get { return _stamina; } }

	public PlayerStatsProportion()
	{
	}
}
