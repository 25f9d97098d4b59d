using UnityEngine;

/// <summary>
/// The fight's clock. It stands still while paused, so timers driven by DeltaTime stop with the
/// pause menu.
/// </summary>
public class CombatTime : MonoBehaviour
{
	private bool _paused;

	public float DeltaTime
	{
		get { return _paused ? 0f : Time.deltaTime; }
	}

	public void Pause()
	{
		_paused = true;
	}

	public void Resume()
	{
		_paused = false;
	}

	public void Restart()
	{
		_paused = false;
	}
}
