/*
 * Exposes a fixed identifier string for the turns leaderboard.
 */
using Alpha;
using Hive;

public static class Leaderboards
{
  public static string Turns { get { return "LEADERBOARD_ID_PLACEHOLDER"; } }
}
