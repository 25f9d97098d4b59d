using UnityEngine;

/// <summary>
/// One achievement: reached once its counter in AchievementsManager comes to the target.
/// </summary>
public class AchievementGoal : ScriptableObject
{
	public enum Counter
	{
		Victories,
		Defeats,
		LevelUps,
		LastAttacks,
		SpecialAttacks,
		Tournaments,
		TournamentGroups,
		Leagues
	}

	[TextId] [SerializeField] private string _nameTextId;
	[SerializeField] private Counter _counter;
	[SerializeField] private int _target = 1;

	public string NameTextId { get { return _nameTextId; } }
	public Counter CounterId { get { return _counter; } }
	public int Target { get { return _target; } }
}
