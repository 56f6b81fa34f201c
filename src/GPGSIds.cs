/// <summary>
/// Play Games leaderboard ID constants, one per tracked statistic across the solo run, elimination,
/// versus and classic modes, for use as the board ID when scores are reported.
/// </summary>
public static class GPGSIds {
	public const string leaderboard_completion_percentage_solo_run = "<LEADERBOARD_ID_COMPLETION_PERCENTAGE_SOLO_RUN>";
	public const string leaderboard_high_score_elimination = "<LEADERBOARD_ID_HIGH_SCORE_ELIMINATION>";
	public const string leaderboard_total_wins_eliminationversus = "<LEADERBOARD_ID_TOTAL_WINS_ELIMINATIONVERSUS>";
	public const string leaderboard_total_wins_classic = "<LEADERBOARD_ID_TOTAL_WINS_CLASSIC>";
	public const string leaderboard_max_level_elimination = "<LEADERBOARD_ID_MAX_LEVEL_ELIMINATION>";
}
