/*
 * Stores the enemy's audio clip banks, which EnemyController.Init assigns one by one from the
 * enemy's fight-style data. For weak and strong attacks, it plays a clip chosen from the matching
 * bank through the shared SoundManager.
 */
using UnityEngine;

/// <summary>
/// Manages the enemy sound reproduction
/// </summary>
public class EnemySoundController : ParticipantSoundController
{
    #region Customs
    /// <summary>
    /// Only the two attack banks are declared here; the other setters fill banks inherited from
    /// ParticipantSoundController.
    /// </summary>
    public AudioClip[] _weakAttackClip;
    public AudioClip[] _strongAttackClip;
    #endregion

    public void SetWeakAttackBank(AudioClip[] bank)
    {
        _weakAttackClip = bank;
    }

    public void SetStrongAttackBank(AudioClip[] bank)
    {
        _strongAttackClip = bank;
    }

    public void SetDamageWeakBank(AudioClip[] bank)
    {
        _damageWeakClip = bank;
    }

    public void SetDamageStrongBank(AudioClip[] bank)
    {
        _damageStrongClip = bank;
    }

    public void SetBlockBank(AudioClip[] bank)
    {
        _blockClip = bank;
    }
    
    public void SetRaiseShieldBank(AudioClip[] bank)
    {
        _raiseShieldClip = bank;
    }

    public void SetSlowDownBank(AudioClip[] bank)
    {
        _slowDownClip = bank;
    }

    public void SetVoiceOverBank(AudioClip[] bank)
    {
        _voicesOver = bank;
    }

    public void SetScreamsBank(AudioClip[] bank)
    {
        _screams = bank;
    }

    public void SetEffectsBank(AudioClip[] bank)
    {
        _effects = bank;
    }

    public void SetCombatBank(AudioClip[] bank)
    {
        _combat = bank;
    }

    public void OnWeakAttack()
    {
        // The base-class helper GetRandomSFXFromBank picks the clip from the bank last given to
        // SetWeakAttackBank.
        SoundManager.Instance.PlaySoundEffect(GetRandomSFXFromBank(_weakAttackClip));
    }

    public void OnStrongAttack()
    {
        SoundManager.Instance.PlaySoundEffect(GetRandomSFXFromBank(_strongAttackClip));
    }
}
