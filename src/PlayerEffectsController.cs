/*
 * Plays pooled slash effects for player and enemy attacks. Init must run first: it builds five
 * fixed-size GenericEffect pools from the inspector prefabs and durations, and copies eight
 * directional spawn points into an array. Update then advances every pooled effect each frame.
 * Each attack method picks a slot from its pool through GetAvailableEffect and starts it at an
 * angle and a position. Player overloads look up the position by direction or camera side, enemy
 * overloads take a world position, and the shared _enable flag gates every start call.
 */
using UnityEngine;

/// <summary>
/// Fixed-size pools of slash effects, one pool per attack kind, reused instead of instantiated per
/// hit.
/// </summary>
public class PlayerEffectsController : MonoBehaviour, IPlayerEffectsController {
	/// <summary>
	/// Pool sizes. They also bound the loops in Init, Update and Restart, so changing one resizes
	/// that pool everywhere.
	/// </summary>
	public const int		MAX_SCRATCH_EFFECTS				= 2;		
	public const int		MAX_ATTACK_EFFECTS				= 2;		
	public const int		MAX_LAST_ATTACK_EFFECTS			= 1;		
	public const int		MAX_CRITICAL_ATTACK_EFFECTS		= 2;		
	public const int		MAX_SPECIAL_ATTACK_EFFECTS		= 1;		


	/// <summary>
	/// Durations are handed to each GenericEffect constructor in Init as values, so editing them
	/// after Init does not change effects already built.
	/// </summary>
	public float			_scratchAnimationTime			= 0.4f;
	public GameObject		_scratchEffect;
	public float			_attackAnimationTime			= 0.4f;
	public GameObject		_attackEffect;
	public float			_lastAttackAnimationTime		= 0.6f;
	/// <summary>
	/// This prefab feeds the last-attack pool, not a separately named combo pool.
	/// </summary>
	public GameObject		_comboEffect;
	public float			_criticalAttackAnimationTime	= 0.4f;
	public GameObject		_criticalAttackEffect;
	public float			_specialAttackAnimationTime		= 0.4f;
	public GameObject		_specialAttackEffect;

	private GenericEffect[]	_scratchEffectsPool;
	private GenericEffect[]	_attackEffectsPool;
	private GenericEffect[]	_lastAttackEffectsPool;
	private GenericEffect[]	_criticalAttackEffectsPool;
	private GenericEffect[]	_specialAttackEffectsPool;


	/// <summary>
	/// The eight directional objects are read only in Init, while the three special-attack objects
	/// are read again on each SpecialAttackDamage call.
	/// </summary>
	public GameObject		_spawnPositionUp;
	public GameObject		_spawnPositionDown;
	public GameObject		_spawnPositionRight;
	public GameObject		_spawnPositionLeft;
	public GameObject		_spawnPositionUpRight;
	public GameObject		_spawnPositionUpLeft;
	public GameObject		_spawnPositionDownRight;
	public GameObject		_spawnPositionDownLeft;
	public GameObject		_spawnPositionSpecialAttackCenter;
	public GameObject		_spawnPositionSpecialAttackLeft;
	public GameObject		_spawnPositionSpecialAttackRight;
	/// <summary>
	/// Indexed by the integer value of CombatEnums.Direction, clockwise from Up at 0 to UpLeft at
	/// 7.
	/// </summary>
	private Vector3[]  		_spawnPosition;

	/// <summary>
	/// Defaults to false until Init sets it. It gates only the start calls, not Update or Restart.
	/// </summary>
	bool					_enable;


	public void Init(){
		_scratchEffectsPool				= new GenericEffect[MAX_SCRATCH_EFFECTS];
		_attackEffectsPool				= new GenericEffect[MAX_ATTACK_EFFECTS];
		_lastAttackEffectsPool			= new GenericEffect[MAX_LAST_ATTACK_EFFECTS];
		_criticalAttackEffectsPool		= new GenericEffect[MAX_CRITICAL_ATTACK_EFFECTS];
		_specialAttackEffectsPool		= new GenericEffect[MAX_SPECIAL_ATTACK_EFFECTS];

		// Positions are sampled once here, so moving the spawn objects later has no effect.
		_spawnPosition					= new Vector3[8];
		_spawnPosition[(int)CombatEnums.Direction.Up]	= _spawnPositionUp.transform.position;
		_spawnPosition[(int)CombatEnums.Direction.Down]	= _spawnPositionDown.transform.position;
		_spawnPosition[(int)CombatEnums.Direction.Right]	= _spawnPositionRight.transform.position;
		_spawnPosition[(int)CombatEnums.Direction.Left]	= _spawnPositionLeft.transform.position;

		_spawnPosition[(int)CombatEnums.Direction.UpRight]	= _spawnPositionUpRight.transform.position;
		_spawnPosition[(int)CombatEnums.Direction.UpLeft]	= _spawnPositionUpLeft.transform.position;
		_spawnPosition[(int)CombatEnums.Direction.DownRight]	= _spawnPositionDownRight.transform.position;
		_spawnPosition[(int)CombatEnums.Direction.DownLeft]	= _spawnPositionDownLeft.transform.position;

		for(int i=0; i<MAX_SCRATCH_EFFECTS; i++){
			_scratchEffectsPool[i]			= new GenericEffect(_scratchAnimationTime, _scratchEffect);
		}

		for(int i=0; i<MAX_ATTACK_EFFECTS; i++){
			_attackEffectsPool[i]			= new GenericEffect(_attackAnimationTime, _attackEffect);
		}

		for(int i=0; i<MAX_LAST_ATTACK_EFFECTS; i++){
			_lastAttackEffectsPool[i]		= new GenericEffect(_lastAttackAnimationTime, _comboEffect);
		}

		for(int i=0; i<MAX_CRITICAL_ATTACK_EFFECTS; i++){
			_criticalAttackEffectsPool[i]	= new GenericEffect(_criticalAttackAnimationTime, _criticalAttackEffect);
		}

		for(int i=0; i<MAX_SPECIAL_ATTACK_EFFECTS; i++){
			_specialAttackEffectsPool[i]	= new GenericEffect(_specialAttackAnimationTime, _specialAttackEffect);
		}

		// Init must run before Update, which would otherwise hit null pools.
		_enable							= true;
	}


	/// <summary>
	/// Every pooled effect is animated each frame whether or not _enable is set.
	/// </summary>
	void Update () {
		for(int i=0; i<MAX_SCRATCH_EFFECTS; i++){
			_scratchEffectsPool[i].Animate();
		}

		for(int i=0; i<MAX_ATTACK_EFFECTS; i++){
			_attackEffectsPool[i].Animate();
		}

		for(int i=0; i<MAX_LAST_ATTACK_EFFECTS; i++){
			_lastAttackEffectsPool[i].Animate();
		}

		for(int i=0; i<MAX_CRITICAL_ATTACK_EFFECTS; i++){
			_criticalAttackEffectsPool[i].Animate();
		}

		for(int i=0; i<MAX_SPECIAL_ATTACK_EFFECTS; i++){
			_specialAttackEffectsPool[i].Animate();
		}
	}


	/**** PLAYER ****/
	public void Scratch(float angle, CombatEnums.Direction direction){
		if(_enable){
			// Direction must cast to 0..7; a value such as None outside that range throws.
			GetAvailableEffect(_scratchEffectsPool).Start(angle, _spawnPosition[(int)direction]);
		}
	}
	
	/// <summary>
	/// Follows the same pattern as Scratch, using the attack pool.
	/// </summary>
	public void Attack(float angle, CombatEnums.Direction direction){
		if(_enable){
			GetAvailableEffect(_attackEffectsPool).Start(angle, _spawnPosition[(int)direction]);
		}
	}
	
	/// <summary>
	/// This pool has one slot, so a second call while the first effect is still playing returns
	/// that same slot and restarts it.
	/// </summary>
	public void LastAttack(float angle, CombatEnums.Direction direction){
		if(_enable){
			GetAvailableEffect(_lastAttackEffectsPool).Start(angle, _spawnPosition[(int)direction]);
		}
	}
	
	/// <summary>
	/// Follows the same pattern as Scratch, using the critical pool.
	/// </summary>
	public void CriticalAttack(float angle, CombatEnums.Direction direction){
		if(_enable){
			GetAvailableEffect(_criticalAttackEffectsPool).Start(angle, _spawnPosition[(int)direction]);
		}
	}
	
	/// <summary>
	/// Any other camera position spawns nothing.
	/// </summary>
	public void SpecialAttackDamage(float angle, CombatEnums.SpecialCameraPosition specialCameraPosition){
		if(_enable){
			// Each case draws from the one-slot special pool, so back-to-back calls restart the
			// same effect at the new position.
			switch(specialCameraPosition){
				case CombatEnums.SpecialCameraPosition.Left:
					GetAvailableEffect(_specialAttackEffectsPool).Start(angle, _spawnPositionSpecialAttackLeft.transform.position);
					break;

				case CombatEnums.SpecialCameraPosition.Right:
					GetAvailableEffect(_specialAttackEffectsPool).Start(angle, _spawnPositionSpecialAttackRight.transform.position);
					break;

				case CombatEnums.SpecialCameraPosition.Center:
					GetAvailableEffect(_specialAttackEffectsPool).Start(angle, _spawnPositionSpecialAttackCenter.transform.position);
					break;
			}
		}
	}
	

	/**** ENEMY ****/	
	public void Scratch(float angle, Vector3 position){
		if(_enable){
			GetAvailableEffect(_scratchEffectsPool).Start(angle, position);
		}
	}
	
	public void Attack(float angle, Vector3 position){
		if(_enable){
			GetAvailableEffect(_attackEffectsPool).Start(angle, position);
		}
	}
	
	public void LastAttack(float angle, Vector3 position){
		if(_enable){
			GetAvailableEffect(_lastAttackEffectsPool).Start(angle, position);
		}
	}
	
	public void CriticalAttack(float angle, Vector3 position){
		if(_enable){
			GetAvailableEffect(_criticalAttackEffectsPool).Start(angle, position);
		}
	}


	/// <summary>
	/// Returns the first finished effect; if none is finished, the one with the largest TimeStamp
	/// is reused.
	/// </summary>
	private GenericEffect GetAvailableEffect(GenericEffect[] effectsPool){
		// Example: in a busy pool of two with TimeStamps 3 and 5, index 1 is picked. If both are
		// 4, index 0 stays picked.
		int picked = 0;
		for(int i=0; i<effectsPool.Length; i++){
			if(effectsPool[i].Finished()){
				return effectsPool[i];
			}else{
				// The strict greater-than means ties keep the lower index.
				if(effectsPool[i].TimeStamp > effectsPool[picked].TimeStamp){
					picked = i;
				}
			}
		}
		// With every effect busy this restarts an effect already on screen, cutting it short.
		return effectsPool[picked]; 
	}

	/// <summary>
	/// Hides every pooled effect but leaves _enable unchanged, so new effects can start right after
	/// this call.
	/// </summary>
	public void Restart(){
		for(int i=0; i<MAX_SCRATCH_EFFECTS; i++){
			_scratchEffectsPool[i].Hide();
		}
		
		for(int i=0; i<MAX_ATTACK_EFFECTS; i++){
			_attackEffectsPool[i].Hide();
		}
		
		for(int i=0; i<MAX_LAST_ATTACK_EFFECTS; i++){
			_lastAttackEffectsPool[i].Hide();
		}
		
		for(int i=0; i<MAX_CRITICAL_ATTACK_EFFECTS; i++){
			_criticalAttackEffectsPool[i].Hide();
		}
		
		for(int i=0; i<MAX_SPECIAL_ATTACK_EFFECTS; i++){
			_specialAttackEffectsPool[i].Hide();
		}
	}

	/// <summary>
	/// Disabling also hides every pooled effect at once so nothing lingers on screen.
	/// </summary>
	public void Enable(bool enable){
		// Enabling only sets the flag. It does not rebuild pools, so Init must already have run.
		_enable = enable;
		if(!enable){
			Restart();
		}
	}
}
