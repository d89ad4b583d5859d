/// <summary>
/// Leaderboard row carrying a left and a right text label.
/// </summary>
public class CategoryHeaderData : LeaderboardData {
    public string leftText;
    public string rightText;
}
