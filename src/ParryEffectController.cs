/*
 * Plays a parry particle burst at a world position, turned toward the main camera and rolled by a
 * given angle. Init must run before Hit: it creates the single particle instance, gathers its
 * child emitters and caches the main camera. Each Hit moves that one instance, so a new hit takes
 * over the previous one.
 */
using UnityEngine;

public class ParryEffectController : MonoBehaviour {
	public GameObject		_parryParticle;

	private GameObject		_parryParticleInstance;
	private ParticleEmitter[] _parryEmitters;
	private int				_emitersNumber;
	private Camera			_cameraMain;
	// Use this for initialization
	public void Init () {
		_parryParticleInstance	= GameObject.Instantiate(_parryParticle) as GameObject;
		_parryEmitters			= _parryParticleInstance.transform.GetComponentsInChildren<ParticleEmitter>();
		_emitersNumber			= _parryEmitters.Length;
		
		_cameraMain				= Camera.main;	
	}
	
	public void Hit (Vector3 spawnerPosition, float angle) {
		Transform particleTransform		= _parryParticleInstance.transform;
		particleTransform.position		= spawnerPosition;
		// Points the instance's forward along the camera's back direction, using the camera's up
		// as the roll reference.
		particleTransform.LookAt(particleTransform.position + _cameraMain.transform.rotation * Vector3.back,
									_cameraMain.transform.rotation * Vector3.up);
		// Rolls by the angle minus 90 around the instance's own z axis.
		particleTransform.Rotate(new Vector3(0.0f,0.0f,angle-90.0f),Space.Self);


		for(int i=0; i<_emitersNumber; i++){
			_parryEmitters[i].Emit();
		}
	}
}
