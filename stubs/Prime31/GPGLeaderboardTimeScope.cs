// Stand-in for Prime31's GPGLeaderboardTimeScope: the time span of a leaderboard query (only all-time is kept here).
public enum GPGLeaderboardTimeScope { AllTime }
