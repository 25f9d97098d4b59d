/// <summary>
/// Carries the rewards, totals and profile ShowResultLoseWindow hands to the defeat window.
/// </summary>
public class ResultDefeatData
{
	public int CurrentXp { get; set; }
	public int CurrentSc { get; set; }
	public int BaseSoftCurrencyReward { get; set; }
	public int BaseXpReward { get; set; }
	public PlayerProfile Profile { get; set; }
}
