public class LeaderboardData {
}
