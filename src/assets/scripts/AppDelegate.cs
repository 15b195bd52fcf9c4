using System;
using Alpha;
using UnityEngine;

/// <summary>
/// Приложение: объект, который игрок (Unity) добавляет при старте и держит между сценами.
/// Загружает игрока и сохраненную игру, сохраняет их при выходе и сворачивании,
/// считает время в игре (Player.InGameTicks).
/// </summary>
public class AppDelegate : AppDelegateBase
{
    private const string SESSION_FILE = "session";

    private static AppDelegate _instance;
    private static long _sessionTicks = DateTime.UtcNow.Ticks;

    public static AppDelegate Instance
    {
        get { return _instance; }
    }

    /// <summary>
    /// Момент (DateTime.Ticks, UTC), с которого идет текущий отрезок времени в игре;
    /// время до него уже добавлено в Player.InGameTicks
    /// </summary>
    public static long SessionTicks
    {
        get { return _sessionTicks; }
    }

    #region Unity

    private void Awake()
    {
        if (_instance != null && _instance != this)
        {
            Destroy(gameObject);
            return;
        }
        _instance = this;
        DontDestroyOnLoad(gameObject);

        ApplicationInit();
    }

    private void OnApplicationQuit()
    {
        if (_instance == this)
            ApplicationQuit();
    }

    private void OnApplicationPause(bool paused)
    {
        if (_instance != this)
            return;
        if (paused)
            ApplicationResignActive();
        else
            ApplicationBecomeActive();
    }

    private void OnDestroy()
    {
        if (_instance == this)
            _instance = null;
    }

    #endregion

    #region AppDelegateBase

    protected internal override void ApplicationInit()
    {
        IsActive = true;

        // Достижения объявляются до загрузки игрока: их прогресс читается в объявленные
        Help.LoadAchievements();
        Player.RealPlayer.LoadFromFile();
        Player.RealPlayer.AchievementComplete += OnAchievementComplete;
        QuestManager quests = QuestManager.Instance;
        LangLibrary.LoadPlayerLanguage();

        // Уведомления о заданиях: игрок согласился на них в обучении заданиям (QuestControl)
        if (!Player.RealPlayer.QuestsTutorialEnabled)
            uxLib.LocalNotifications.Instance.Init();

        // Служебные объекты, живущие все время: звук (с настройками игрока) и кнопка "назад"
        SoundManager sound = SoundManager.Instance;
        BackButtonHelper backButton = BackButtonHelper.Instance;

        // uxLib: магазин, аналитика и рекламные сети (ответы приходят в следующих кадрах)
        uxLib.InAppPurchases.uxIapManager.Instance.StartSdk();
        uxLib.Analytics.uxGameAnalytics.Instance.StartSdk();
        AdHelper.StartAdNetworks();

        LoadSession();
        _sessionTicks = DateTime.UtcNow.Ticks;
    }

    protected internal override void ApplicationQuit()
    {
        SaveStates();
    }

    protected internal override void ApplicationBecomeActive()
    {
        IsActive = true;
        _sessionTicks = DateTime.UtcNow.Ticks;
    }

    protected internal override void ApplicationResignActive()
    {
        SaveStates();
        IsActive = false;
    }

    #endregion

    /// <summary>
    /// Полученное достижение показывается диалогом (из него им можно поделиться)
    /// </summary>
    private static void OnAchievementComplete(Achievement achievement)
    {
        SceneController.Instance.DialogsPool.ShowDialog(AchievementDialog.Show(achievement));
    }

    /// <summary>
    /// Сохраняет игрока и текущую игру; добавляет прошедшее время к времени в игре
    /// </summary>
    public static void SaveStates()
    {
        long now = DateTime.UtcNow.Ticks;
        if (now > _sessionTicks)
            Player.RealPlayer.InGameTicks += now - _sessionTicks;
        _sessionTicks = now;

        GameSession.Save();
        Player.RealPlayer.SaveToFile();
    }

    /// <summary>
    /// Загружает сохраненную игру (если есть) в GameSession.Current; поврежденный файл - из старой копии,
    /// а если и она повреждена, игра сбрасывается. Сцены загружает игрок, не мы.
    /// </summary>
    private static void LoadSession()
    {
        if (!Storage.FileExists(SESSION_FILE))
            return;

        // The session's parts read GameSession.Current while it loads (e.g. Faction reads its Version)
        GameSession session = GameSession.Current = new GameSession();
        if (!Storage.Load(session, SESSION_FILE, false))
        {
            Debug.LogWarning("Session save file is corrupted! Trying to load from backup...");
            session = GameSession.Current = new GameSession();
            if (!Storage.Load(session, SESSION_FILE, true))
            {
                Help.ResetGame(false);
                return;
            }
        }
        GameSession.Current = session;
    }
}
