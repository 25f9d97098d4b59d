using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Base of the combat result windows: the reward rows' coin and XP count-up, the XP bar with its
/// level-ups from the LevelTable, the level-up window and the "more games" button. The count-up
/// adds each slot's reward to what the slot already shows, so a second run after a boost shows
/// only the extra amount.
/// </summary>
public abstract class CombatWindowController : MonoBehaviour
{
	protected const int REWARD_SLOTS = 4;

	public GameObject _levelUpWindowPrefab;
	public float _countUpTime = 1.5f;

	public Action EventGoToLeagueMenu;
	public Action EventGoToEnemySelection;
	public Action EventGoToStatsMenu;

	protected bool _ready;
	protected bool _animateProgressBar;
	protected PlayerProfile _playerProfile;
	protected BuyHelper _buyHelper;
	protected TournamentData _tournament;

	protected int _scTotal;
	protected int _xpCurrent;

	protected bool _levelUp;
	protected int _level;
	protected int _statsRewarded;
	protected int _hardCurrencyRewarded;

	protected SpriteText _txtTotalSc;
	protected SpriteText[] _txtScReward;
	protected SpriteText[] _txtXpReward;
	protected int[] _scReward;
	protected int[] _scPartial;
	protected int[] _xpReward;
	protected int[] _xpPartial;
	protected bool[] _scAnimationFinished;

	private LevelTable _levelTable;
	private UIProgressBar _xpBar;
	private bool _xpAnimationFinished;

	protected void Init()
	{
		_txtScReward = new SpriteText[REWARD_SLOTS];
		_txtXpReward = new SpriteText[REWARD_SLOTS];
		_scReward = new int[REWARD_SLOTS];
		_scPartial = new int[REWARD_SLOTS];
		_xpReward = new int[REWARD_SLOTS];
		_xpPartial = new int[REWARD_SLOTS];
		_scAnimationFinished = new bool[REWARD_SLOTS];
	}

	/// <summary>
	/// The tournament, and the level the XP bar starts from. Later count-ups carry the level on.
	/// </summary>
	public void Init(TournamentData tournament, LevelTable levelTable, int currentLevel)
	{
		_tournament = tournament;
		_levelTable = levelTable;
		_level = currentLevel;
	}

	/// <summary>
	/// Called once every running count-up has finished or been skipped.
	/// </summary>
	protected abstract void EnableButtons();

	protected void SetupXpBar(GameObject window)
	{
		_xpBar = window.GetComponentInChildren<UIProgressBar>();
		UpdateXpBar();
	}

	protected IEnumerator AnimateSoftCurrency(int firstSlot, int slotCount)
	{
		for (int i = 0; i < REWARD_SLOTS; i++)
			_scAnimationFinished[i] = i < firstSlot || i >= firstSlot + slotCount;
		yield return StartCoroutine(CountUp(_scReward, _scPartial, _txtScReward, firstSlot, slotCount, AddSc, () => _txtTotalSc.Text = _scTotal.ToString()));
		for (int i = firstSlot; i < firstSlot + slotCount; i++)
			_scAnimationFinished[i] = true;
		CheckAnimationsFinished();
	}

	protected IEnumerator AnimateXpBar(int firstSlot, int slotCount)
	{
		_xpAnimationFinished = false;
		yield return StartCoroutine(CountUp(_xpReward, _xpPartial, _txtXpReward, firstSlot, slotCount, AddXp, UpdateXpBar));
		_xpAnimationFinished = true;
		CheckAnimationsFinished();
	}

	/// <summary>
	/// Each frame, every slot with a reward shows its start amount plus the share of the reward for
	/// the time passed (all of it once skipped); add takes the slot's increase, refresh runs after.
	/// </summary>
	private IEnumerator CountUp(int[] reward, int[] partial, SpriteText[] labels, int firstSlot, int slotCount, Action<int> add, Action refresh)
	{
		int[] start = (int[])partial.Clone();
		float time = 0.0f;
		float progress = 0.0f;
		while (progress < 1.0f)
		{
			yield return null;
			time += Time.deltaTime;
			progress = _animateProgressBar ? Mathf.Clamp01(time / _countUpTime) : 1.0f;
			for (int i = firstSlot; i < firstSlot + slotCount; i++)
			{
				if (reward[i] == 0)
					continue;
				int value = start[i] + (int)(reward[i] * progress);
				add(value - partial[i]);
				partial[i] = value;
				labels[i].Text = "+" + value;
			}
			refresh();
		}
	}

	protected void MoreGames(ref POINTER_INFO inf)
	{
		if (inf.evt == POINTER_INFO.INPUT_EVENT.TAP)
			PlayhavenManager.Instance.ShowMoreGames();
	}

	/// <summary>
	/// Shows the level reached (numbered as the stats screen numbers it), the stat points and hard
	/// currency it gave; its button leads to the stats screen to spend the points.
	/// </summary>
	protected void ShowLevelUp(int level, int statsRewarded, int hardCurrencyRewarded)
	{
		GameObject window = WindowManager.Instance.CreateWindow(_levelUpWindowPrefab);
		window.transform.Find("LevelLabel").GetComponent<SpriteText>().Text = level.ToString();
		window.transform.Find("StatPointsLabel").GetComponent<SpriteText>().Text = "+" + statsRewarded;
		window.transform.Find("HardCurrencyLabel").GetComponent<SpriteText>().Text = "+" + hardCurrencyRewarded;
		window.transform.Find("buttonBackAnchor/buttonBack").GetComponent<UIButton>().AddInputDelegate(GoToStatsMenu);
	}

	private void GoToStatsMenu(ref POINTER_INFO inf)
	{
		if (inf.evt == POINTER_INFO.INPUT_EVENT.TAP && EventGoToStatsMenu != null)
		{
			WindowManager.Instance.CloseAllWindows();
			EventGoToStatsMenu();
		}
	}

	private void AddSc(int sc)
	{
		_scTotal += sc;
	}

	/// <summary>
	/// Levels up the way PlayerProfile.AddXP does: each level reached gives that level's stat
	/// points and hard currency, and the last level of the table is never passed.
	/// </summary>
	private void AddXp(int xp)
	{
		_xpCurrent += xp;
		int maxLevel = _levelTable.Table.Length - 1;
		while (_level < maxLevel && _xpCurrent >= _levelTable.Table[_level].RequiredXP)
		{
			_xpCurrent -= _levelTable.Table[_level].RequiredXP;
			_level++;
			_levelUp = true;
			_statsRewarded += _levelTable.Table[_level].AdditionalStatPoints;
			_hardCurrencyRewarded += _levelTable.Table[_level].LevelReward.HardCurrency;
		}
	}

	private void UpdateXpBar()
	{
		int required = _levelTable.Table[_level].RequiredXP;
		_xpBar.Value = required > 0 ? Mathf.Clamp01((float)_xpCurrent / required) : 1.0f;
	}

	private void CheckAnimationsFinished()
	{
		if (!_xpAnimationFinished)
			return;
		for (int i = 0; i < REWARD_SLOTS; i++)
		{
			if (!_scAnimationFinished[i])
				return;
		}
		EnableButtons();
	}
}
