using System;
using Alpha;
using UnityEngine;

/// <summary>
/// Приложение: объект первой сцены, который живет между сценами.
/// Загружает игрока и сохраненную игру (GameSession.Load переходит из первой сцены в меню или в игру),
/// сохраняет их при выходе и сворачивании,
/// считает время в игре (Player.InGameTicks).
/// </summary>
public class AppDelegate : AppDelegateBase
{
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

        GameSession.Load();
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
}
