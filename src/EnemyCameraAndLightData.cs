/*
 * Asset holding the camera's hold time and motion limits, its staging start and end transforms,
 * and a light rotation; CamSpeed builds a new EasyInOut from the three motion values on each read.
 */
using UnityEngine;

public class EnemyCameraAndLightData : ScriptableObject {
	public float				HoldCameraTime;
	public float				CameraMaxVelocity;
	public float				CameraAcceleration;
	public float				CameraDeceleration;

	public CameraTransform		StageCameraFrom;
	public CameraTransform		StageCameraTo;

	public Vector3				LightRotation			= Vector3.zero;

	public EasyInOut CamSpeed{
		get{
			return new EasyInOut(CameraMaxVelocity, CameraAcceleration, CameraDeceleration);
		}
	}
}
