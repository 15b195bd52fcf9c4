/*
 * Gives a GcLeaderboard a score persisted in the real player's data under "Leaderboards.<key>".
 * The score is loaded at construction, defaulting to 0, and saved on each change before base
 * handling.
 */
using System;
using Alpha;
using Alpha.Player;
using Hive.GameCenter;

public class Leaderboard : GcLeaderboard
{
  private string _key;

  public Leaderboard( string keyName, string identifier ) :
    base( identifier )
  {
    // A null or empty key is rejected, since it would leave only the bare "Leaderboards." path.
    if ( string.IsNullOrEmpty( keyName ) )
      throw new ArgumentNullException( "keyName" );

    _key = keyName;

    long value = RealPlayer.DataRoot.GetInt64( "Leaderboards." + _key, 0L );
    Initialize( value );
  }

  protected override void OnScoreChanged( DataSource source, long score )
  {
    RealPlayer.DataRoot.SetInt64( "Leaderboards." + _key, score, true );
    base.OnScoreChanged( source, score );
  }

  public string NodePath
  {
    get { return _key; }
  }
}
