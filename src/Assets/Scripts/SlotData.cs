/// <summary>
/// Leaderboard row with level, description, value, availability, best-time flag and leaderboard
/// string.
/// </summary>
public class SlotData : LeaderboardData {
    public int level;
    public string desc;
    public string value;
    public bool available;
    public bool bestTimeSlot;
    public string leaderboard;
}
