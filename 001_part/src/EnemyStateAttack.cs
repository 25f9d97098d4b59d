using UnityEngine;

/// <summary>
/// The opponent runs a combo of the stage; its blood textures follow the violence setting.
/// </summary>
public class EnemyStateAttack : EnemyController.EnemyState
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

	public override bool IsEnemyLastAttack()
	{
		throw new System.NotImplementedException();
	}

	public void OverrideSelectedCombo(int comboIndex)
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
