/*
 * Drives an idle camera motion: each frame Update clears the CameraController's local transform,
 * then lets the idle behaviour write both transforms, and ExecuteIdle starts it with a config.
 */
using UnityEngine;

public class EnemySelectionCamera : MonoBehaviour 
{
	CameraController _controller;
	public IdleCameraBehaviour _idleCamera;
	
	public void Awake()
	{
		// Needs a CameraController on the same GameObject, because Update uses it every frame.
		_controller = GetComponent<CameraController>();
	}

	public void ExecuteIdle(IdleCameraBehaviour.IdleConfig id)
	{
		_idleCamera.Start(id);
	}

	public void Update()
	{
		_controller.LocalTransform.Reset();
		
		_idleCamera.Update(_controller.LocalTransform,_controller.GlobalTransform);
	}

	/// <summary>
	/// Resets the controller passed in, not this object's own.
	/// </summary>
	public void Reset(CameraController controller)
	{
		controller.LocalTransform.Reset();
		_idleCamera.StopBehaviour();
	}
}
