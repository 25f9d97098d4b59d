using System;
using UnityEngine;

/// <summary>
/// Light and camera of the defeat sequence for one enemy stage.
/// </summary>
[Serializable]
public class PlayerLostStageData
{
	public float				HoldCameraTime;
	public float				CameraMaxVelocity;
	public float				CameraAcceleration;
	public float				CameraDeceleration;
	public float				ShowLostTextFeedbackTime;

	public CameraTransform		LostCamera;

	public Vector3				LightRotation			= Vector3.zero;

	public EasyInOut CamSpeed
	{
		get { return new EasyInOut(CameraMaxVelocity, CameraAcceleration, CameraDeceleration); }
	}
}
