/*
 * Plays a spark particle burst at a transform's position, turned toward the main camera and rolled
 * by a given angle. Init creates the one reused instance, collects its emitters and caches the
 * main camera, so it must run before Hit.
 */
using UnityEngine;

public class SparkEffectController : MonoBehaviour {
	public GameObject		_sparkParticle;

	private GameObject		_sparkParticleInstance;
	private ParticleEmitter[] _sparkEmitters;
	private int				_emitersNumber;
	private Camera			_cameraMain;
	// Use this for initialization
	public void Init () {
		_cameraMain = Camera.main;			

		_sparkParticleInstance	= GameObject.Instantiate(_sparkParticle) as GameObject;
		_sparkEmitters			= _sparkParticleInstance.transform.GetComponentsInChildren<ParticleEmitter>();
		_emitersNumber			= _sparkEmitters.Length;
	}
	
	public void Hit (Transform spawnerTransfrom, float angle) {
		Transform particleTransform		= _sparkParticleInstance.transform;
		particleTransform.position		= spawnerTransfrom.position;
		// Orients like the parry effect: forward points back toward the camera and up follows the
		// camera.
		particleTransform.LookAt(particleTransform.position + _cameraMain.transform.rotation * Vector3.back,
									_cameraMain.transform.rotation * Vector3.up);
		// The roll is applied in local space after the facing so that the angle turns the burst in
		// the screen plane.
		particleTransform.Rotate(new Vector3(0.0f,0.0f,angle-90.0f),Space.Self);


		for(int i=0; i<_emitersNumber; i++){
			_sparkEmitters[i].Emit();
		}
	}
}
