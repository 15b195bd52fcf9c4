using System.IO;
using uxLib.Analytics;

/// <summary>
/// The game's analytics events, sent to GameAnalytics through uxGameAnalytics.
/// Keeps a small cache of what the player did in the current game session (saved with the session),
/// whose counts go with the events.
/// </summary>
public class AnalyticsHelper
{
    private static AnalyticsHelper _instance;

    // The game session's cache
    private GameSession _session;
    private bool _sessionLoaded;
    private int _questions;
    private int _positiveAnswers;
    private int _buildingUpgrades;
    private int _storeVisits;

    public static AnalyticsHelper Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new AnalyticsHelper();
            }
            return _instance;
        }
    }

    #region Events

    /// <summary>
    /// A question of a faction was answered.
    /// </summary>
    public void LogQuestionEvent(Faction faction, bool positive)
    {
        CheckSession();
        _questions++;
        if (positive)
        {
            _positiveAnswers++;
        }

        var factionName = faction != null ? faction.KeyName : "None";
        LogDesignEvent("Question:" + factionName + ":" + (positive ? "Yes" : "No"), _questions);
    }

    /// <summary>
    /// A building was upgraded.
    /// </summary>
    public void LogBuildingUpgradeEvent(Building building)
    {
        CheckSession();
        _buildingUpgrades++;

        if (building != null)
        {
            LogDesignEvent("Building:Upgrade:" + building.KeyName, building.Level);
        }
    }

    /// <summary>
    /// The "unlock more cards" dialog was answered; value: the cards the player took (0 when declined).
    /// </summary>
    public void LogCardsDialogEvent(int value)
    {
        LogDesignEvent("Cards:UnlockDialog", value);
    }

    /// <summary>
    /// The black market dialog ended: with the offer the player accepted, or null when closed without one.
    /// </summary>
    public void LogStoreDialogEvent(GameOffer offer)
    {
        CheckSession();
        _storeVisits++;

        var result = offer != null ? "Accepted:" + (string.IsNullOrEmpty(offer.KeyName) ? offer.name : offer.KeyName) : "Closed";
        LogDesignEvent("Store:" + result, _storeVisits);
    }

    #endregion

    #region Game session cache

    public void SerializeGameSessionCache(BinaryWriter writer)
    {
        CheckSession();
        writer.Write(_questions);
        writer.Write(_positiveAnswers);
        writer.Write(_buildingUpgrades);
        writer.Write(_storeVisits);
    }

    public void DeserializeGameSessionCache(BinaryReader reader)
    {
        _questions = reader.ReadInt32();
        _positiveAnswers = reader.ReadInt32();
        _buildingUpgrades = reader.ReadInt32();
        _storeVisits = reader.ReadInt32();

        // The session being read becomes current after it is read
        _session = null;
        _sessionLoaded = true;
    }

    /// <summary>
    /// Starts a new cache when another game session began (keeps the one just read from a save).
    /// </summary>
    private void CheckSession()
    {
        if (_session == GameSession.Current)
        {
            return;
        }

        if (!_sessionLoaded)
        {
            _questions = 0;
            _positiveAnswers = 0;
            _buildingUpgrades = 0;
            _storeVisits = 0;
        }
        _sessionLoaded = false;
        _session = GameSession.Current;
    }

    #endregion

    private static void LogDesignEvent(string eventId, float value)
    {
        uxGameAnalytics.Instance.StartSdk().LogDesignEvent(eventId, value);
    }
}
