/// <summary>
/// One player strike as the enemy sees it; the counterpart of EnemyAttack.
/// </summary>
public class PlayerAttack
{
	public float							AttackPower;
	public bool								LastAttack;
	public bool								CriticalAttack;
	public int								ComboIndex;
	public float							Angle;

	public CombatEnums.AttackType			AttackType;
	public CombatEnums.Direction			AttackDir				= CombatEnums.Direction.None;
}
