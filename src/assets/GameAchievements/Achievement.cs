/*
 * Gives a GcAchievement a persisted progress value kept in the real player's data root under
 * "Achievement.<name>". The value is read back when the achievement is built and written again
 * each time the base class reports a change. A separate per-session count lives under
 * "Achievement.OneSession.<name>".
 */
using Hive.GameCenter;

public class Achievement : GcAchievement
{
  private string _caption;
  private string _description;
  private int _count;
  private string _name;
  private bool _oneSession;
  private int[] _answerIds;

  public Achievement( string name, int count, bool oneSession, params int[] answers ) :
    base( Achievements.GetAchievementId( name ), 0, count )
  {
    // For name "Wins" these become "Ach.Wins.Title" and "Ach.Wins.Description".
    _caption = string.Format( "Ach.{0}.Title", name );
    _description = string.Format( "Ach.{0}.Description", name );
    _count = count;
    _name = name;
    _oneSession = oneSession;
    _answerIds = answers;

    // An achievement with no stored entry starts from 0.
    int value = Alpha.Player.RealPlayer.DataRoot.GetInt32( "Achievement." + _name, 0 );
    InitializeValue( value );
  }

  protected override void OnValueChanged( DataSource source, int value )
  {
    // The value is saved before base handling runs, so anything the base notifies already finds it
    // stored.
    Alpha.Player.RealPlayer.DataRoot.SetInt32( "Achievement." + _name, value, true );
    base.OnValueChanged( source, value );
  }

  public string Caption
  {
    get { return _caption; }
    set { _caption = value; }
  }

  public string Desctiption
  {
    get { return _description; }
    set { _description = value; }
  }

  public int Count
  {
    get { return _count; }
    set { _count = value; }
  }

  public string Name
  {
    get { return _name; }
    set { _name = value; }
  }

  public bool OneSession
  {
    get { return _oneSession; }
    set { _oneSession = value; }
  }

  public int SessionValue
  {
    get { return Alpha.Player.RealPlayer.DataRoot.GetInt32( "Achievement.OneSession." + _name, 0 ); }
    set
    {
      Alpha.Player.RealPlayer.DataRoot.SetInt32( "Achievement.OneSession." + _name, value, true );
      // The session count is stored under its own key, then the same number is pushed into Value.
      Value = value;
    }
  }

  public int[] AnswerIds
  {
    get { return _answerIds; }
  }
}
