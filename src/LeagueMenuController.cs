using System;
using UnityEngine;

/// <summary>
/// The league menu: lists the current league's tournaments, marks the finished ones and starts the
/// one tapped; an elite tournament asks first in the elite window.
/// </summary>
public class LeagueMenuController : MonoBehaviour
{
	/// <summary>
	/// (tournamentIndex, leagueIndex, setIndex), in that order.
	/// </summary>
	public Action<int, int, int> OnTournamentSelectionDelegate;

	public GameObject _tournamentButtonPrefab;
	public Transform _tournamentList;
	public float _tournamentSpacing;
	public GameObject _eliteWindowPrefab;

	private League[] _leagues;
	private int _currentLeagueIndex;
	private bool _eliteWindowShowed;
	private int _eliteSetIndex;
	private int _eliteTournamentIndex;

	/// <summary>
	/// True while the elite tournament window is open.
	/// </summary>
	public bool EliteWindowShowed
	{
		get { return _eliteWindowShowed; }
		set { _eliteWindowShowed = value; }
	}

	/// <summary>
	/// Called before Start.
	/// </summary>
	public void Init(League[] leagues, int currentLeagueIndex, PlayerProfile playerProfile)
	{
		_leagues = leagues;
		_currentLeagueIndex = currentLeagueIndex;
	}

	// One button per tournament of the current league, set after set; nothing without Init.
	private void Start()
	{
		if (_leagues == null)
		{
			return;
		}

		League.TournamentSet[] sets = _leagues[_currentLeagueIndex].TournamentSets;
		int count = 0;
		for (int s = 0; s < sets.Length; s++)
		{
			for (int t = 0; t < sets[s].Tournaments.Length; t++)
			{
				TournamentData tournament = sets[s].Tournaments[t];
				GameObject entry = (GameObject)Instantiate(_tournamentButtonPrefab);
				entry.name = "Tournament" + (count + 1);
				Utils.SetParent(entry.transform, _tournamentList);
				entry.transform.localPosition = new Vector3(0.0f, -_tournamentSpacing * count, 0.0f);
				count++;

				UIButton button = entry.transform.Find("Button").GetComponent<UIButton>();
				button.Text = tournament.NameTextId;
				// A tournament counts as finished once LeagueManager has seen its last tier won.
				entry.transform.Find("Finished").gameObject.SetActiveRecursively(tournament.TimesCompleted > 0);

				int setIndex = s;
				int tournamentIndex = t;
				button.AddInputDelegate(delegate(ref POINTER_INFO ptr)
				{
					if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
					{
						TournamentTapped(tournamentIndex, setIndex);
					}
				});
			}
		}
	}

	private void TournamentTapped(int tournamentIndex, int setIndex)
	{
		if (_leagues[_currentLeagueIndex].TournamentSets[setIndex].Tournaments[tournamentIndex].Elite)
		{
			_eliteSetIndex = setIndex;
			_eliteTournamentIndex = tournamentIndex;
			GameObject window = WindowManager.Instance.CreateWindow(_eliteWindowPrefab);
			UIButton fight = window.transform.Find("Fight").GetComponent<UIButton>();
			fight.scriptWithMethodToInvoke = this;
			fight.methodToInvoke = "EliteConfirmed";
			UIButton close = window.transform.Find("Close").GetComponent<UIButton>();
			close.scriptWithMethodToInvoke = this;
			close.methodToInvoke = "EliteClosed";
			_eliteWindowShowed = true;
		}
		else
		{
			SelectTournament(tournamentIndex, setIndex);
		}
	}

	private void EliteConfirmed()
	{
		EliteClosed();
		SelectTournament(_eliteTournamentIndex, _eliteSetIndex);
	}

	private void EliteClosed()
	{
		WindowManager.Instance.CloseAllWindows();
		_eliteWindowShowed = false;
	}

	private void SelectTournament(int tournamentIndex, int setIndex)
	{
		if (OnTournamentSelectionDelegate != null)
		{
			OnTournamentSelectionDelegate(tournamentIndex, _currentLeagueIndex, setIndex);
		}
	}
}
