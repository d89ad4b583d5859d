/// <summary>
/// Empty base type shared by leaderboard row kinds such as slots and headers.
/// </summary>
public class LeaderboardData {
}
