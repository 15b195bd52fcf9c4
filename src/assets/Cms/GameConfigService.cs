using Hive;
using Hive.Cms;
using Hive.Json;

/// <summary>
/// Service for custom game configuration by CMS.
/// </summary>
public class GameConfigService : CustomConfigCmsService
{
  public static bool ShowTapdaqOnStart;
  public static int TapdaqPeriodOnResult = 4;

  #region Overrides of CustomConfigCmsService

  /// <summary>
  /// Gets service identifier.
  /// </summary>
  public override string ServiceIdentifier
  {
    get { return "gameconfig"; }
  }

  /// <summary>
  /// Fills properties from downloaded data.
  /// </summary>
  /// <param name="data">Downloaded data.</param>
  protected override void FillProperties( JsonObject data )
  {
    ShowTapdaqOnStart = data.OptBoolean( "tapdaqOnStart", ShowTapdaqOnStart );
    TapdaqPeriodOnResult = data.OptInt32( "tapdaqPeriodOnResult", TapdaqPeriodOnResult );

    if ( TapdaqPeriodOnResult <= 0 )
      TapdaqPeriodOnResult = 4;
  }

  #endregion
}
