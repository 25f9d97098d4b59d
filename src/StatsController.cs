using System;
using UnityEngine;

/// <summary>
/// The player stats screen: level, XP and stats, where the unspent stat points are spent one at a time.
/// </summary>
public class StatsController : MonoBehaviour
{
	public Action EventGoToLeagueMenu;
	public Action EventGoToEnemySelection;
	public Action EventOnGoToStore;
	public Action<string> EventGoToItemInStore;

	public SpriteText _levelLabel;
	public SpriteText _xpLabel;
	public SpriteText _hpLabel;
	public SpriteText _attackLabel;
	public SpriteText _staminaLabel;
	public SpriteText _statPointsLabel;

	// One per ItemEquippable.EquipType, in its order: the equipped item, which opens in the store.
	public UIButton[] _equipmentButtons;

	[TextId]
	public string _xpFormatTextId;

	private PlayerProfile _playerProfile;
	private GameObject _background;
	private bool _tournamentEnd;

	/// <summary>
	/// Called before Start.
	/// </summary>
	public void Init(PlayerProfile playerProfile, GameObject background, Texture environmentMap, bool tournamentEnd)
	{
		_playerProfile = playerProfile;
		_background = background;
		_tournamentEnd = tournamentEnd;
	}

	private void Start()
	{
		if (_playerProfile != null)
		{
			if (_background != null)
			{
				Utils.SetParent(((GameObject)Instantiate(_background)).transform, transform);
			}
			ShowEquipment();
			Refresh();
		}
	}

	private void ShowEquipment()
	{
		for (int i = 0; i < _equipmentButtons.Length; i++)
		{
			ItemEquippable item = _playerProfile.GetItemEquipped((ItemEquippable.EquipType)i);
			if (item == null)
			{
				_equipmentButtons[i].Hide(true);
				continue;
			}
			_equipmentButtons[i].Text = item.Name;
			string itemId = item.Id;
			_equipmentButtons[i].AddInputDelegate(delegate(ref POINTER_INFO ptr)
			{
				if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP && EventGoToItemInStore != null)
				{
					EventGoToItemInStore(itemId);
				}
			});
		}
	}

	// The XP label reads the XP gathered in this level against the XP this level needs.
	private void Refresh()
	{
		PlayerConfig.PlayerStats stats = _playerProfile.PlayerConfig.Stats;
		int level = _playerProfile.CurrentLevel;

		_levelLabel.Text = level.ToString();
		_xpLabel.Text = string.Format(LocaleManager.GetString(_xpFormatTextId), _playerProfile.CurrentXp, _playerProfile.LevelsInfo.Table[level].RequiredXP);
		_hpLabel.Text = ((int)stats.BaseHp).ToString();
		_attackLabel.Text = ((int)stats.AttackPower).ToString();
		_staminaLabel.Text = ((int)stats.Stamina).ToString();
		_statPointsLabel.Text = _playerProfile.StatPointsBuffer.ToString();
	}

	///! Handlers of the "+" buttons
	public void AddHp()
	{
		SpendPoint(_playerProfile.AddPointsHP);
	}

	public void AddAttack()
	{
		SpendPoint(_playerProfile.AddPointsAttack);
	}

	public void AddStamina()
	{
		SpendPoint(_playerProfile.AddPointsStamina);
	}

	// A point leaves the buffer only when the profile takes it.
	private void SpendPoint(Func<int, bool> addPoints)
	{
		if (_playerProfile.StatPointsBuffer > 0 && addPoints(1))
		{
			_playerProfile.StatPointsBuffer--;
			GameManager.Instance.Save();
		}
		Refresh();
	}

	///! Handler for the store button
	public void GoToStore()
	{
		if (EventOnGoToStore != null)
		{
			EventOnGoToStore();
		}
	}

	/// <summary>
	/// Back to the league menu after a finished tournament, else to enemy selection.
	/// </summary>
	public void Back()
	{
		if (_tournamentEnd)
		{
			if (EventGoToLeagueMenu != null)
			{
				EventGoToLeagueMenu();
			}
		}
		else if (EventGoToEnemySelection != null)
		{
			EventGoToEnemySelection();
		}
	}
}
