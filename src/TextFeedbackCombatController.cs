/*
 * Turns combat events into short words on a single shared TextFeedback. Each event picks its text
 * id and calls Show, or ShowFormatted when numbers go into the text. A new word replaces whatever
 * is showing and restarts its rise and fade. Enable and Pause gate Show independently, and words
 * sent while either gate is closed are dropped, not queued.
 */
using UnityEngine;

/// <summary>
/// Shows the combat's feedback words (blocks, dodges, parries, combos, potions) through one
/// TextFeedback. Nothing shows while disabled or paused.
/// </summary>
public class TextFeedbackCombatController : MonoBehaviour
{
	/// <summary>
	/// Every event shares this one label, so a later event cuts an earlier word short.
	/// </summary>
	public TextFeedback _textFeedback;

	[TextId] public string _specialAttackTextId;
	[TextId] public string _outOfStaminaTextId;
	[TextId] public string _blockSuccessfulTextId;
	[TextId] public string _blockFailTextId;
	[TextId] public string _lastBlockSuccessfulTextId;
	[TextId] public string _lastBlockFailTextId;
	[TextId] public string _dodgeSuccessfulTextId;
	[TextId] public string _dodgeFailTextId;
	[TextId] public string _dodgeLastSuccessfulTextId;
	[TextId] public string _dodgeLastFailTextId;
	[TextId] public string _parrySuccessfulTextId;
	[TextId] public string _parryFailTextId;
	[TextId] public string _parryLastSuccessfulTextId;
	[TextId] public string _parryLastFailTextId;
	[TextId] public string _scratchTextId;
	[TextId] public string _criticalAttackTextId;
	[TextId] public string _lastAttackTextId;
	[TextId] public string _attackMissedTextId;
	[TextId] public string _attackBlockedTextId;
	[TextId] public string _healthPotionTextId;
	[TextId] public string _attackPowerPotionTextId;
	[TextId] public string _staminaPotionTextId;
	[TextId] public string _fullHealthWarningTextId;

	private bool _enabled = true;
	private bool _paused;

	public void Special(int level)
	{
		ShowFormatted(_specialAttackTextId, level);
	}

	public void OutOfStamina(bool outOfStamina)
	{
		// False shows nothing and leaves any current word alone.
		if (outOfStamina)
			Show(_outOfStaminaTextId);
	}

	public void RegularBlockSuccessful() { Show(_blockSuccessfulTextId); }
	public void RegularBlockFail() { Show(_blockFailTextId); }
	public void LastBlockSuccessful() { Show(_lastBlockSuccessfulTextId); }
	public void LastBlockFail() { Show(_lastBlockFailTextId); }
	public void DodgeSuccessful() { Show(_dodgeSuccessfulTextId); }
	public void DodgeFail() { Show(_dodgeFailTextId); }
	public void DodgeLastSuccessful() { Show(_dodgeLastSuccessfulTextId); }
	public void DodgeLastFail() { Show(_dodgeLastFailTextId); }
	public void ParrySuccessful() { Show(_parrySuccessfulTextId); }
	public void ParryFail() { Show(_parryFailTextId); }
	public void ParryLastSuccessful() { Show(_parryLastSuccessfulTextId); }
	public void ParryLastFail() { Show(_parryLastFailTextId); }
	public void Scratch() { Show(_scratchTextId); }
	public void AttackMissed() { Show(_attackMissedTextId); }
	public void AttackBlocked() { Show(_attackBlockedTextId); }
	public void HealthPotion() { Show(_healthPotionTextId); }
	public void AttackPowerPotion() { Show(_attackPowerPotionTextId); }
	public void StaminaPotion() { Show(_staminaPotionTextId); }
	public void FullHealthWarning() { Show(_fullHealthWarningTextId); }

	/// <summary>
	/// Only a critical hit has a word; plain hits show nothing.
	/// </summary>
	public void Attack(float damage, bool critical)
	{
		if (critical)
			Show(_criticalAttackTextId);
	}

	public void LastAttack(int hits, int damage)
	{
		// hits fill {0} and damage fills {1}: with 4 and 120, a format "{0} hits {1}" shows "4
		// hits 120".
		ShowFormatted(_lastAttackTextId, hits, damage);
	}

	public void Enable(bool enable)
	{
		_enabled = enable;
		// Disabling also hides the current word; enabling again shows nothing until the next
		// event.
		if (!enable)
			Hide();
	}

	public void Pause()
	{
		// Pause blocks new words but does not hide the one already showing.
		_paused = true;
	}

	public void Resume()
	{
		_paused = false;
	}

	public void Hide()
	{
		_textFeedback.Hide();
	}

	public void Restart()
	{
		// Clears the pause but leaves the enabled flag as it was.
		_paused = false;
		Hide();
	}

	private void ShowFormatted(string textId, params object[] args)
	{
		if (string.IsNullOrEmpty(textId))
			return;
		// When no localized format is found, the id itself serves as the format; a placeholder
		// beyond the given arguments makes string.Format throw.
		Show(string.Format(LocaleManager.GetString(textId) ?? textId, args));
	}

	private void Show(string text)
	{
		// Plain events pass their text id straight through, and SpriteText resolves it.
		if (!_enabled || _paused || string.IsNullOrEmpty(text))
			return;
		_textFeedback.SetText(text);
		_textFeedback.Show();
	}
}
