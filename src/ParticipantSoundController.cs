using UnityEngine;

/// <summary>
/// The sound banks of a fighter, each an array of interchangeable clips picked at random.
/// </summary>
public class ParticipantSoundController : MonoBehaviour
{
	protected AudioClip[] _damageWeakClip;
	protected AudioClip[] _damageStrongClip;
	protected AudioClip[] _blockClip;
	protected AudioClip[] _raiseShieldClip;
	protected AudioClip[] _slowDownClip;
	protected AudioClip[] _voicesOver;
	protected AudioClip[] _screams;
	protected AudioClip[] _effects;
	protected AudioClip[] _combat;

	// Keeps a random choice of count clips of the voice-over bank as this fighter's voice.
	public void SetUpRandomVoiceSounds(int count)
	{
		if (_voicesOver == null || _voicesOver.Length <= count)
		{
			return;
		}
		AudioClip[] voices = (AudioClip[])_voicesOver.Clone();
		for (int i = 0; i < count; i++)
		{
			int pick = Random.Range(i, voices.Length);
			AudioClip clip = voices[pick];
			voices[pick] = voices[i];
			voices[i] = clip;
		}
		_voicesOver = new AudioClip[count];
		System.Array.Copy(voices, _voicesOver, count);
	}

	public void OnBlock()
	{
		PlayRandom(_blockClip);
	}

	public void OnRaiseShield()
	{
		PlayRandom(_raiseShieldClip);
	}

	public void OnDamage(CombatEnums.AttackType attackType)
	{
		PlayRandom(attackType == CombatEnums.AttackType.Strong ? _damageStrongClip : _damageWeakClip);
	}

	public void OnSlowDown()
	{
		PlayRandom(_slowDownClip);
	}

	public void OnScream()
	{
		PlayRandom(_screams);
	}

	protected void PlayRandom(AudioClip[] bank)
	{
		SoundManager.Instance.PlaySoundEffect(GetRandomSFXFromBank(bank));
	}

	// Null for an empty or missing bank.
	protected AudioClip GetRandomSFXFromBank(AudioClip[] bank)
	{
		if (bank == null || bank.Length == 0)
		{
			return null;
		}
		return bank[Random.Range(0, bank.Length)];
	}
}
