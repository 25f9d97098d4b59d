using System;
using UnityEngine;

/// <summary>
/// Light and cameras of the victory sequence for one enemy stage.
/// </summary>
[Serializable]
public class PlayerVictoryStageData
{
	public float				HoldCameraTime;
	public float				CameraMaxVelocity;
	public float				CameraAcceleration;
	public float				CameraDeceleration;
	public float				ShowVictoryTextFeedbackTime;

	public CameraTransform		VictoryFromCamera;
	public CameraTransform		VictoryToCamera;
	public CameraTransform		VictoryLevelUpCamera;

	public Vector3				LightRotation			= Vector3.zero;

	/// <summary>
	/// Builds a new EasyInOut on every read from the three camera speed fields.
	/// </summary>
	public EasyInOut CamSpeed
	{
		get { return new EasyInOut(CameraMaxVelocity, CameraAcceleration, CameraDeceleration); }
	}
}
