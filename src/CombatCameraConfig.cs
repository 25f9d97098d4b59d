/*
 * Holds one opponent's six camera behaviours as serialized instances. CombatCameraController
 * reaches them through these getters, starting them on fight events and updating them each frame.
 * The same instances are returned every time, so the timers and offsets set by Start last until
 * the following Updates.
 */
using UnityEngine;

/// <summary>
/// One opponent's tuning of the combat camera: the behaviours CombatCameraController runs.
/// </summary>
public class CombatCameraConfig : ScriptableObject
{
	/// <summary>
	/// Each behaviour is created with its defaults, so a new asset already has all six before any
	/// tuning in the editor.
	/// </summary>
	[SerializeField] private IdleCameraBehaviour _idle = new IdleCameraBehaviour();
	[SerializeField] private AttackCameraBehaviour _attack = new AttackCameraBehaviour();
	[SerializeField] private ShakeCameraBehaviour _shake = new ShakeCameraBehaviour();
	[SerializeField] private DodgeCameraBehaviour _dodge = new DodgeCameraBehaviour();
	[SerializeField] private DamageCameraBehaiour _damage = new DamageCameraBehaiour();
	[SerializeField] private SpecialAttackCameraBehaviour _specialAttack = new SpecialAttackCameraBehaviour();

	public IdleCameraBehaviour Idle { get { return _idle; } }
	public AttackCameraBehaviour Attack { get { return _attack; } }
	public ShakeCameraBehaviour Shake { get { return _shake; } }
	public DodgeCameraBehaviour Dodge { get { return _dodge; } }
	public DamageCameraBehaiour Damage { get { return _damage; } }
	public SpecialAttackCameraBehaviour SpecialAttack { get { return _specialAttack; } }
}
