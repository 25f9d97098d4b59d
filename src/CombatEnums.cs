/// <summary>
/// The fight's shared enums. Direction runs clockwise from Up at 0 to UpLeft at 7, so its value
/// indexes per-direction arrays; None lies outside that range.
/// </summary>
public static class CombatEnums
{
	public enum AttackType
	{
		Weak,
		Strong
	}

	public enum AttackedResult
	{
		None,
		Hit,
		Blocked,
		Dodged,
		Parried,
		Missed
	}

	public enum Direction
	{
		Up,
		UpRight,
		Right,
		DownRight,
		Down,
		DownLeft,
		Left,
		UpLeft,
		None
	}

	public enum DodgeDirection
	{
		Left,
		Right,
		None
	}

	public enum SpecialAttackType
	{
		Level1,
		Level2,
		Level3
	}

	public enum SpecialCameraPosition
	{
		Left,
		Right,
		Center
	}

	public enum PlayerScreenPosition
	{
		Left,
		Right
	}

	public enum Buttons
	{
		Block,
		DodgeLeft,
		DodgeRight,
		SpecialAttack,
		PotionMenu,
		HealthPotion,
		AttackPowerPotion,
		StaminaPotion,
		Pause,
		Skip
	}

	public enum EnemyComboType
	{
		Common,
		Uncommon,
		Rare
	}

	public enum FightStyles
	{
		Sword
	}
}
