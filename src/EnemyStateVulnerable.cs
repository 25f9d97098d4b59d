/*
 * Runs the opponent's open window after its own attack. OnEnterState reads the attack state's last
 * result and Perfect flag to pick the window length, the cut each strike makes to it and the first
 * animation. Update counts elapsed time, reports block or parry progress, and asks the state
 * machine for idle once the window has run out and no damage animation is playing. Attacked plays
 * a damage clip, restarts that countdown, shortens the window and refreshes the blood texture. The
 * model's renderer and clean texture are looked up on the first hit and reused by the texture
 * methods.
 */
using UnityEngine;

/// <summary>
/// After its combo the opponent is open to the player's strikes for the stage's vulnerable time: longer
/// when the player took no hit, its own time after a parry. Each strike deals its damage by direction and
/// shortens the opening; the opponent bleeds by the hit points lost.
/// </summary>
public class EnemyStateVulnerable : EnemyController.EnemyState
{
	/// <summary>
	/// Captured on entry; Update and OnEnterState both branch on it.
	/// </summary>
	private CombatEnums.AttackedResult _opening;
	private float _time;
	/// <summary>
	/// Compared against _time; each strike subtracts _subTime, so it can drop below the time
	/// already spent.
	/// </summary>
	private float _windowTime;
	private float _subTime;
	/// <summary>
	/// Remaining length of the damage animation; while positive, the window cannot close.
	/// </summary>
	private float _damageTime;

	private Renderer _damageRenderer;
	private Texture _cleanTexture;
	private Texture2D _damageTexture;

	private EnemyFightStyleData.EnemyStateVulnerableData VulnerableData
	{
		get { return _owner.EnemyDataWrapper.EnemyFightStyle.EnemyStateVulnerable; }
	}

	public override void OnEnterState()
	{
		EnemyData.EnemyStageVariationData stage = _owner.EnemyDataWrapper.EnemyStageVariation[_owner.CurrentStage];
		EnemyFightStyleData.EnemyStateCrossFadeData crossFade = _owner.EnemyDataWrapper.EnemyFightStyle.EnemyStateCrossFade;
		_opening = _owner.StateAttack.LastResult;
		_time = 0;
		_damageTime = 0;
		// A parry opening overrides this below with the stage's parry time.
		_windowTime = _owner.StateAttack.Perfect ? stage.VulnerablePerfectTime : stage.VulnerableNotPerfectTime;
		_subTime = VulnerableData.VulnerableSubTime;
		if (_opening == CombatEnums.AttackedResult.Blocked)
		{
			_subTime = VulnerableData.VulnerableBlockSubTime;
			// Set here so the window cannot close before the block animation ends and crossfades
			// to the idle loop.
			_damageTime = VulnerableData.DamageBlockAnimTime;
			_owner.AnimationWrapper.CrossFade(VulnerableData.AnimDamageBlock, crossFade.AttackToVulnerableBlock, WrapMode.Once);
		}
		else if (_opening == CombatEnums.AttackedResult.Parried)
		{
			_windowTime = stage.VulnerableParryTime;
			_subTime = VulnerableData.VulnerableParrySubTime;
			_owner.AnimationWrapper.Play(VulnerableData.AnimDamageParryIdle, WrapMode.Loop);
		}
		else
		{
			_owner.AnimationWrapper.Play(VulnerableData.AnimDamageIdle, WrapMode.Loop);
		}
	}

	public override void Update()
	{
		_time += Time.deltaTime;
		if (_opening == CombatEnums.AttackedResult.Blocked)
		{
			// Elapsed time over the animation's length: 0.25 s into a 0.5 s animation gives 0.5;
			// the ratio is not clamped at 1.
			_owner.RaiseEventVulnerableBlock(_time / VulnerableData.DamageBlockAnimTime);
		}
		else if (_opening == CombatEnums.AttackedResult.Parried)
		{
			_owner.RaiseEventVulnerableParry(_time / VulnerableData.DamageParryIdleAnimTime);
		}
		// Example: window 3 s, cut 0.5 s, hit at 2.8 s leaves 2.5 s; a 0.6 s damage animation runs
		// to 3.4 s, and the next frame finds the time past 2.5 and leaves.
		if (_damageTime > 0)
		{
			_damageTime -= Time.deltaTime;
			if (_damageTime <= 0)
			{
				// The regular idle loop follows every damage animation, including after a parry
				// opening.
				_owner.AnimationWrapper.CrossFade(VulnerableData.AnimDamageIdle, _owner.EnemyDataWrapper.EnemyFightStyle.EnemyStateCrossFade.VulnerableDamageTime, WrapMode.Loop);
			}
		}
		else if (_time >= _windowTime)
		{
			// The switch happens at the state machine's next Update.
			_fsm.SetNextState(_owner.StateIdle);
		}
	}

	public override CombatEnums.AttackedResult Attacked(PlayerAttack playerAttack)
	{
		// Any type other than Strong uses the weak clip and timing.
		bool strong = playerAttack.AttackType == CombatEnums.AttackType.Strong;
		_owner.AnimationWrapper.CrossFade(DamageClip(playerAttack.AttackDir, strong), _owner.EnemyDataWrapper.EnemyFightStyle.EnemyStateCrossFade.VulnerableDamageCancelTime, WrapMode.Once);
		_damageTime = strong ? VulnerableData.DamageStrongAnimTime : VulnerableData.DamageWeakAnimTime;
		_windowTime -= _subTime;
		_owner.SoundController.OnDamage(playerAttack.AttackType);
		HitEffect(playerAttack);
		_owner.ReduceHitPoints(playerAttack.AttackPower, playerAttack.AttackType);
		SetDamageTexture();
		return CombatEnums.AttackedResult.Hit;
	}

	// The slash of a strike that lands: a combo's last, a critical or a regular one.
	public void HitEffect(PlayerAttack playerAttack)
	{
		IGeneralEffectsController effects = _owner.EffectsController;
		if (playerAttack.LastAttack)
		{
			effects.LastAttack(playerAttack.Angle, playerAttack.AttackDir);
		}
		else if (playerAttack.CriticalAttack)
		{
			effects.CriticalAttack(playerAttack.Angle, playerAttack.AttackDir);
		}
		else
		{
			effects.Attack(playerAttack.Angle, playerAttack.AttackDir);
		}
	}

	// Left, right, up or down: the side of the strike's direction, diagonals by their sideways part.
	private AnimationClip DamageClip(CombatEnums.Direction direction, bool strong)
	{
		EnemyFightStyleData.EnemyStateVulnerableData vulnerableData = VulnerableData;
		switch (direction)
		{
			case CombatEnums.Direction.Up:
				return strong ? vulnerableData.AnimDamageStrongUp : vulnerableData.AnimDamageWeakUp;
			case CombatEnums.Direction.Down:
				return strong ? vulnerableData.AnimDamageStrongDown : vulnerableData.AnimDamageWeakDown;
			case CombatEnums.Direction.UpLeft:
			case CombatEnums.Direction.Left:
			case CombatEnums.Direction.DownLeft:
				return strong ? vulnerableData.AnimDamageStrongLeft : vulnerableData.AnimDamageWeakLeft;
			// Any value not listed above, None included, takes the right-hand clips.
			default:
				return strong ? vulnerableData.AnimDamageStrongRight : vulnerableData.AnimDamageWeakRight;
		}
	}

	// One of four blood textures by the share of hit points lost, none before the first.
	public void SetDamageTexture()
	{
		if (_damageRenderer == null)
		{
			// Searched once; if no renderer is found, nothing is cached and the next hit searches
			// again.
			_damageRenderer = _owner.EnemyModelSpawner.ModelInstance.GetComponentInChildren<Renderer>();
			if (_damageRenderer == null)
			{
				return;
			}
			// Read before any blood texture is applied, so the texture methods can restore it.
			_cleanTexture = _damageRenderer.material.mainTexture;
		}
		// A lost share of 0.4 gives (int)1.6 = 1, the second texture; at 1.0 the index 4 is capped
		// to 3.
		float lost = 1 - _owner.CurrentHitPoints / _owner.InitialHitPoints;
		Texture2D[] textures = { VulnerableData.BloodTexture0, VulnerableData.BloodTexture1, VulnerableData.BloodTexture2, VulnerableData.BloodTexture3 };
		_damageTexture = lost > 0 ? textures[Mathf.Min(3, (int)(lost * 4))] : null;
		// With violence off the texture is still chosen, so ReEvalDamageTexture can apply it
		// later.
		if (SettingsManager.Instance.ViolenceEnabled)
		{
			ReEvalDamageTexture();
		}
	}

	public void ClearDamageTexture()
	{
		if (_damageRenderer != null)
		{
			// Keeps _damageTexture, so ReEvalDamageTexture can bring the blood back.
			_damageRenderer.material.mainTexture = _cleanTexture;
		}
	}

	public void ReEvalDamageTexture()
	{
		if (_damageRenderer != null)
		{
			// Falls back to the clean texture when nothing is lost; does nothing before the
			// renderer is found.
			_damageRenderer.material.mainTexture = _damageTexture != null ? _damageTexture : _cleanTexture;
		}
	}
}
