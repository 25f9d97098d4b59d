/// <summary>
/// Holds the current soft currency and experience totals as settable properties.
/// </summary>
public class ResultTournamentData {
    public int CurrentSc { get; set; }
    public int CurrentXp { get; set; }
    
    public ResultTournamentData()
    {
        
    }
}
