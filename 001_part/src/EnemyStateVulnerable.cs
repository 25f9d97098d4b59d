using UnityEngine;

/// <summary>
/// The opponent is open to the player's strikes, takes damage by direction and bleeds by the hit points lost.
/// </summary>
public class EnemyStateVulnerable : EnemyController.EnemyState
{
	private Renderer _damageRenderer;
	private Texture _cleanTexture;
	private Texture2D _damageTexture;

	public override void OnEnterState()
	{
		throw new System.NotImplementedException();
	}

	public override void Update()
	{
		throw new System.NotImplementedException();
	}

	public override CombatEnums.AttackedResult Attacked(PlayerAttack playerAttack)
	{
		throw new System.NotImplementedException();
	}

	public void SetDamageTexture()
	{
		throw new System.NotImplementedException();
	}

	public void ClearDamageTexture()
	{
		if (_damageRenderer != null)
		{
			_damageRenderer.material.mainTexture = _cleanTexture;
		}
	}

	public void ReEvalDamageTexture()
	{
		if (_damageRenderer != null)
		{
			_damageRenderer.material.mainTexture = _damageTexture;
		}
	}
}
