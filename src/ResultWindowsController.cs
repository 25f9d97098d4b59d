/*
 * Finds the victory and defeat window controllers in Awake and hides all five result banners, so
 * Init and the Set methods only work after Awake has run. The Set methods pass callbacks on, to
 * both windows or, for restarting and ending combat, only to the defeat window. The banners are
 * switched on and off with SetActiveRecursively, and the result windows receive their data objects
 * unchanged.
 */
using System;
using UnityEngine;

/// <summary>
/// Owns the fight's result banners and the victory and defeat windows, which sit on this object
/// or its children, and hands CombatController's events on to them.
/// </summary>
public class ResultWindowsController : MonoBehaviour
{
	public GameObject _victoryFeedback;
	public GameObject _invictusFeedback;
	public GameObject _tournamentVictoryFeedback;
	public GameObject _tournamentInvictusFeedback;
	public GameObject _defeatFeedback;

	private CombatVictoryWindowController _victoryWindow;
	private CombatDefeatWindowController _defeatWindow;

	void Awake()
	{
		// GetComponentInChildren also searches this object itself, so the windows may sit here or
		// on any child.
		_victoryWindow = GetComponentInChildren<CombatVictoryWindowController>();
		_defeatWindow = GetComponentInChildren<CombatDefeatWindowController>();
		// Every banner field is touched here, so all five must be assigned before Awake runs.
		HideVictoryFeedback();
		HideTournamentVictoryFeedback();
		HideDefeatFeedback();
	}

	public void Init(TournamentData tournament, LevelTable levelTable, int currentLevel)
	{
		_victoryWindow.Init(tournament, levelTable, currentLevel);
		_defeatWindow.Init(tournament, levelTable, currentLevel);
	}

	public void SetEventRestartBattle(Action restartBattle)
	{
		// Only the defeat window offers a restart, so the victory window gets no such callback.
		_defeatWindow.EventRestartBattle = restartBattle;
	}

	public void SetEventGoToEnemySelection(Action goToEnemySelection)
	{
		_victoryWindow.EventGoToEnemySelection = goToEnemySelection;
		_defeatWindow.EventGoToEnemySelection = goToEnemySelection;
	}

	public void SetEventGoToLeagueMenu(Action goToLeagueMenu)
	{
		_victoryWindow.EventGoToLeagueMenu = goToLeagueMenu;
		_defeatWindow.EventGoToLeagueMenu = goToLeagueMenu;
	}

	public void SetEventGoToStatsMenu(Action goToStatsMenu)
	{
		_victoryWindow.EventGoToStatsMenu = goToStatsMenu;
		_defeatWindow.EventGoToStatsMenu = goToStatsMenu;
	}

	public void SetEventEndCombat(Action<bool, bool, bool> endCombat)
	{
		// Only the defeat window receives the end-of-combat callback.
		_defeatWindow.EventEndCombat = endCombat;
	}

	public void ShowVictoryFeedback(bool invictus, TournamentData tournament)
	{
		(invictus ? _invictusFeedback : _victoryFeedback).SetActiveRecursively(true);
	}

	public void HideVictoryFeedback()
	{
		_victoryFeedback.SetActiveRecursively(false);
		_invictusFeedback.SetActiveRecursively(false);
	}

	public void ShowTournamentVictoryFeedback(bool invictus)
	{
		(invictus ? _tournamentInvictusFeedback : _tournamentVictoryFeedback).SetActiveRecursively(true);
	}

	public void HideTournamentVictoryFeedback()
	{
		_tournamentVictoryFeedback.SetActiveRecursively(false);
		_tournamentInvictusFeedback.SetActiveRecursively(false);
	}

	public void ShowDefeatFeedback(TournamentData tournament)
	{
		_defeatFeedback.SetActiveRecursively(true);
	}

	public void HideDefeatFeedback()
	{
		_defeatFeedback.SetActiveRecursively(false);
	}

	public void ShowResultVictoryWindow(ResultVictoryData data)
	{
		_victoryWindow.ShowResultVictoryWindow(data);
	}

	public void ShowResultLoseWindow(ResultDefeatData data)
	{
		_defeatWindow.ShowResultDefeatWindow(data);
	}
}
