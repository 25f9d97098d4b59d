using UnityEngine;

/// <summary>
/// The crowd's sound: a murmur through the fight, cheers for good moves, and a chant from the
/// victory until StopFinalCrowdChant. Silent when the crowd feedback setting is off.
/// </summary>
public class CrowdController : MonoBehaviour
{
	public AudioSource _ambience;
	public AudioSource _finalChant;
	public AudioClip[] _cheers;
	public AudioClip[] _bigCheers;

	private bool _paused;
	private bool _resumeAmbience;
	private bool _resumeChant;

	public void Init(TextFeedbackCombatController textFeedback)
	{
		_paused = false;
		_finalChant.Stop();
		if (SettingsManager.Instance.CrowdFeedback)
			_ambience.Play();
		else
			_ambience.Stop();
	}

	public void PlayRegularAttackAnimation(float damage, bool critical)
	{
		if (critical)
			Cheer(_cheers);
	}

	public void PlayLastAttackAnimation(int hits, int damage)
	{
		Cheer(_cheers);
	}

	public void PlaySpecialAttackAnimation(int level)
	{
		Cheer(_bigCheers);
	}

	public void PlayCrowdAnimation()
	{
		Cheer(_cheers);
	}

	public void ChangeStageAnimation(int currentStage, EnemyData.EnemyStageVariationData currentStageData)
	{
		if (currentStage > 0)
			Cheer(_bigCheers);
	}

	public void PlayerVictoryAnimation(PlayerVictoryStageData victoryStageData)
	{
		Cheer(_bigCheers);
		if (SettingsManager.Instance.CrowdFeedback)
			_finalChant.Play();
	}

	public void StopFinalCrowdChant()
	{
		_finalChant.Stop();
	}

	/// <summary>
	/// Pausing pauses whatever plays; resuming resumes what was paused, the murmur only while the
	/// crowd feedback setting is on.
	/// </summary>
	public void PauseCrowd(bool pause)
	{
		if (pause == _paused)
			return;
		_paused = pause;
		if (pause)
		{
			_resumeAmbience = _ambience.isPlaying;
			_resumeChant = _finalChant.isPlaying;
			_ambience.Pause();
			_finalChant.Pause();
		}
		else
		{
			if (_resumeAmbience && SettingsManager.Instance.CrowdFeedback)
				_ambience.Play();
			if (_resumeChant)
				_finalChant.Play();
		}
	}

	private void Cheer(AudioClip[] clips)
	{
		if (_paused || !SettingsManager.Instance.CrowdFeedback || clips == null || clips.Length == 0)
			return;
		SoundManager.Instance.PlaySoundEffect(clips[Random.Range(0, clips.Length)]);
	}
}
