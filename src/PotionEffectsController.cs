/*
 * Spawns a new effect object for the potion type used, attached to a given transform.
 */
using UnityEngine;

public class PotionEffectsController : MonoBehaviour {

	
	public GameObject		_healthPotionEffect;
	public GameObject		_attackPowerPotionEffect;
	public GameObject		_staminaPotionEffect;
	
	// Use this for initialization
	public void Init () {
	}	


	/// <summary>
	/// Each call makes a new instance that is never destroyed here.
	/// </summary>
	public void SpawnEffect(Transform spawnerPosition, Vector3 initialPos, Quaternion initialRot, PlayerPotionSystem.PotionTypes type){
		GameObject instance = null;

		switch(type){
			case PlayerPotionSystem.PotionTypes.Health:
				instance				= GameObject.Instantiate(_healthPotionEffect, initialPos, initialRot) as GameObject;
				break;

			case PlayerPotionSystem.PotionTypes.AttackPowerBuff:
				instance				= GameObject.Instantiate(_attackPowerPotionEffect, initialPos, initialRot) as GameObject;
				break;

			case PlayerPotionSystem.PotionTypes.StaminaBuff:
				instance				= GameObject.Instantiate(_staminaPotionEffect, initialPos, initialRot) as GameObject;
				break;

		}



		// Parenting and then zeroing the local position puts the effect on the spawner and ignores
		// initialPos. The rotation keeps initialRot in world space and then turns 90 degrees
		// around its own x axis.
		instance.transform.parent		= spawnerPosition;
		instance.transform.localPosition= Vector3.zero;
		instance.transform.Rotate(Vector3.right,90);

	}	
}
