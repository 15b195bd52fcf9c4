using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Alpha;
using UnityEngine;

/// <summary>
/// Общие помощники игры: размеры экрана, форматирование денег, чтение/запись векторов,
/// и переходы игрового процесса (сброс игры, конец игры, выход на карту...).
/// Экран: мировые единицы равны пикселям, начало координат в левом нижнем углу.
/// </summary>
public static class Help
{
    /// <summary>
    /// Размер экрана, под который сверстана игра
    /// </summary>
    public static readonly Vector2 DesignSize = new Vector2(1280f, 720f);

    private static readonly System.Random _random = new System.Random();

    private static NumberFormatInfo _moneyFormat;

    #region Screen

    /// <summary>
    /// Размер экрана в мировых единицах
    /// </summary>
    public static Vector3 ScreenSize
    {
        get { return new Vector3(Screen.width, Screen.height, 0f); }
    }

    /// <summary>
    /// Центр экрана в мировых координатах
    /// </summary>
    public static Vector3 ScreenCenter
    {
        get { return ScreenSize * 0.5f; }
    }

    /// <summary>
    /// Размер области, в которой располагается интерфейс (весь видимый экран)
    /// </summary>
    public static Vector3 TargetScreenSize
    {
        get { return ScreenSize; }
    }

    /// <summary>
    /// Левый нижний угол видимой области
    /// </summary>
    public static Vector3 TargetScreenZero
    {
        get { return ScreenCenter - TargetScreenSize * 0.5f; }
    }

    /// <summary>
    /// Правый верхний угол видимой области
    /// </summary>
    public static Vector3 TargetScreenMax
    {
        get { return TargetScreenZero + TargetScreenSize; }
    }

    /// <summary>
    /// Центр видимой области
    /// </summary>
    public static Vector3 TargetScreenCenter
    {
        get { return TargetScreenZero + TargetScreenSize * 0.5f; }
    }

    /// <summary>
    /// Во сколько раз видимая область больше сверстанной
    /// </summary>
    public static Vector3 TargetScreenScale
    {
        get { return new Vector3(TargetScreenSize.x / DesignSize.x, TargetScreenSize.y / DesignSize.y, 1f); }
    }

    /// <summary>
    /// Минимальный размер области нажатия (под палец)
    /// </summary>
    public static Vector2 TouchAreaMinSize
    {
        get { return new Vector2(88f, 88f); }
    }

    /// <summary>
    /// Размер крестика в отчете о фракции
    /// </summary>
    public static Vector2 ReportCrossSize
    {
        get { return new Vector2(24f, 24f); }
    }

    #endregion

    #region Common helpers

    public static System.Random Random
    {
        get { return _random; }
    }

    /// <summary>
    /// Сдвигает точку на (x, y, z)
    /// </summary>
    public static Vector3 Translate(this Vector3 position, float x = 0f, float y = 0f, float z = 0f)
    {
        return new Vector3(position.x + x, position.y + y, position.z + z);
    }

    /// <summary>
    /// Цвет с другой прозрачностью
    /// </summary>
    public static Color SetOpacity(this Color color, float opacity)
    {
        return new Color(color.r, color.g, color.b, opacity);
    }

    /// <summary>
    /// Совпадают ли цвета (с точностью до байта на канал)
    /// </summary>
    public static bool IsTheSame(Color a, Color b)
    {
        const float eps = 1f / 255f;
        return Mathf.Abs(a.r - b.r) < eps && Mathf.Abs(a.g - b.g) < eps &&
               Mathf.Abs(a.b - b.b) < eps && Mathf.Abs(a.a - b.a) < eps;
    }

    /// <summary>
    /// Формат чисел для денег: разделитель разрядов - запятая
    /// </summary>
    public static IFormatProvider MoneyFormat
    {
        get
        {
            if (_moneyFormat == null)
            {
                _moneyFormat = (NumberFormatInfo)CultureInfo.InvariantCulture.NumberFormat.Clone();
                _moneyFormat.NumberGroupSeparator = ",";
                _moneyFormat.NumberDecimalSeparator = ".";
            }
            return _moneyFormat;
        }
    }

    /// <summary>
    /// 1234567 -> "1,234,567"
    /// </summary>
    public static string FormatMoney(int value)
    {
        return value.ToString("N0", MoneyFormat);
    }

    public static void Write(BinaryWriter writer, Vector2 value)
    {
        writer.Write(value.x);
        writer.Write(value.y);
    }

    public static Vector2 ReadVector2(BinaryReader reader)
    {
        float x = reader.ReadSingle();
        float y = reader.ReadSingle();
        return new Vector2(x, y);
    }

    /// <summary>
    /// "1.2" -> 1.2; пустая или неверная строка -> 0.0
    /// </summary>
    public static Version ToVersion(string version)
    {
        Version result;
        if (string.IsNullOrEmpty(version) || !Version.TryParse(version, out result))
            return new Version(0, 0);
        return result;
    }

    /// <summary>
    /// Добавляет значение в список, если его там еще нет
    /// </summary>
    public static bool ExclusiveAdd<T>(List<T> list, T value)
    {
        if (list.Contains(value))
            return false;
        list.Add(value);
        return true;
    }

    /// <summary>
    /// Трясет камеру
    /// </summary>
    public static void Shake(Camera camera)
    {
        if (camera == null)
            return;
        Animations.Shake(new ActionTransformTarget(camera.transform));
    }

    #endregion

    #region Game

    /// <summary>
    /// Показывает или прячет кнопку заданий
    /// </summary>
    public static void QuestControlButtonVisible(bool visible = true)
    {
        if (visible)
            QuestControl.Instance.ShowButton(true);
        else
            QuestControl.Instance.HideButton(true);
    }

    /// <summary>
    /// Запоминает оценку правления, которую дал последний ответ
    /// </summary>
    public static void SaveMark(string mark)
    {
        if (GameSession.Current == null || string.IsNullOrEmpty(mark))
            return;
        GameSession.Current.Mark = mark;
    }

    /// <summary>
    /// Объявляет достижения и таблицу рекордов игры
    /// </summary>
    public static void LoadAchievements()
    {
        AchievementsCollection achievements = Alpha.Player.RealPlayer.Achievements;
        foreach (Achievement achievement in CreateAchievements())
        {
            if (achievements.FindAchievement(achievement.Id) == null)
                achievements.DeclareAchievement(achievement);
        }

        // и таблица рекордов (ходов за игру), куда ResultControl пишет результат
        LeaderboardsCollection leaderboards = Alpha.Player.RealPlayer.Leaderboards;
        if (leaderboards.FindLeaderboard(uxAssembly.Instance.LeaderboardID_Turns) == null)
            leaderboards.DeclareLeaderboard(new Leaderboard(uxAssembly.Instance.LeaderboardID_Turns));
    }

    private static Achievement[] CreateAchievements()
    {
        return new[]
        {
            // деньги
            new Achievement("RichMan", 10000000, false),
            new Achievement("Fabulously", 100000000, false),
            new Achievement("Overbudget", 50000000, false),
            new Achievement("TexasTee", 10000000, false),
            new Achievement("Starkeeper", 100, false),
            // постройки
            new Achievement("Oligarch", 10, false),
            new Achievement("OilKing", 5, false),
            new Achievement("BlackGold", 5, true),
            new Achievement("Manowner", 5, false),
            new Achievement("Journalist", 5, false),
            new Achievement("Backer", 5, false),
            // правление
            new Achievement("Monarch", 100, true),
            new Achievement("Patriot", 500, false),
            new Achievement("Castro", 200, true),
            new Achievement("StoneWall", 50, true),
            new Achievement("Unyielding", 100, false),
            new Achievement("TrueLeader", 5, false),
            new Achievement("Brain", 10, false),
            new Achievement("Untouchable", 5, false),
            new Achievement("Risk", 10, false),
            new Achievement("Punisher", 10, false),
            new Achievement("Mediator", 50, false),
            new Achievement("Tyrant", 10, false),
            new Achievement("Adored", 1, true),
            new Achievement("Favorite", 1, true),
            new Achievement("Leader", 1, true),
            new Achievement("Righteous", 10, false),
            new Achievement("Freedom", 10, false),
            new Achievement("Visionary", 10, false),
            // войны и регионы
            new Achievement("Victory", 10, false),
            new Achievement("Invader", 1, true),
            new Achievement("Conqueror", 13, false),
            new Achievement("Armageddon", 1, true),
            new Achievement("Willpower", 5, false),
            new Achievement("Militaristic", 5, false),
            new Achievement("Commander", 10, false),
            // карты
            new Achievement("LuckyOne", 50, false),
            new Achievement("Researcher", 20, false),
        };
    }

    /// <summary>
    /// Применяет изменения репутации (по номерам фракций, как в Answer.Reputation) к фракциям региона.
    /// Консул защищает от потерь; посаженные фракции не меняются.
    /// </summary>
    public static void ApplyReputationPattern(Region region, int[] pattern, bool isActiveConsul = false)
    {
        if (region == null || pattern == null)
            return;
        int count = Mathf.Min(pattern.Length, region.Factions.Length);
        for (int i = 0; i < count; i++)
        {
            int change = pattern[i];
            if (change == 0 || (isActiveConsul && change < 0))
                continue;
            Faction faction = region.Factions[i];
            if (faction.Jailed > 0)
                continue;
            faction.Reputation += change;
        }
    }

    /// <summary>
    /// Сбрасывает текущую игру. lose = true: сразу начинается новая сессия,
    /// иначе сессии нет (игрок уходит в меню, новая создастся при входе в игру).
    /// </summary>
    public static void ResetGame(bool lose)
    {
        AchievementProgress.ResetSessionAchievements();
        QuestManager.Instance.ResetSession();
        Regions.Instance = new Regions();

        GameSession.Current = lose ? new GameSession() : null;
        if (GameSession.Current != null)
            GameSession.Current.OnMainMenu = false;

        GameSession.Save();
        Alpha.Player.RealPlayer.SaveToFile(null, true);
    }

    /// <summary>
    /// Конец правления (революция): показывает итоги
    /// </summary>
    public static void EndGame()
    {
        if (GameSession.Current == null)
            return;

        Alpha.Player.RealPlayer.Revolutions++;
        GameSession.Current.State = GameSession.States.Result;

        Gameplay gameplay = Gameplay.Instance;
        if (gameplay == null)
            return;

        System.Action showResult = () =>
        {
            ResultControl results = new GameObject("Result").AddComponent<ResultControl>();
            results.transform.parent = gameplay.transform;
            results.Load();
            gameplay.HideGui();
        };

        if (gameplay.RootControl != null)
            gameplay.RootControl.Close(showResult);
        else
            showResult();
    }

    /// <summary>
    /// Закрывает текущий экран и открывает карту мира
    /// </summary>
    public static void ExitToMap(bool endTurn = false, int lastAudienceRegion = -1)
    {
        Gameplay gameplay = Gameplay.Instance;
        if (gameplay == null)
            return;

        System.Action openMap = () => gameplay.OpenWorldMap(endTurn, lastAudienceRegion);
        if (gameplay.RootControl != null)
            gameplay.RootControl.Close(openMap);
        else
            openMap();
    }

    /// <summary>
    /// Туман на весь экран (ливень, эпидемия); появляется плавно
    /// </summary>
    public static ShurikenMesh GenerateMist(Color color)
    {
        ShurikenMesh mist = new GameObject("Mist").AddComponent<ShurikenMesh>();
        if (Gameplay.Instance != null)
            mist.transform.parent = Gameplay.Instance.transform;
        mist.ScreenWidth = TargetScreenMax.x;
        mist.ScreenHeight = TargetScreenMax.y;
        mist.Build(new Vector3(ScreenCenter.x, ScreenCenter.y, -8f), TargetScreenMax * 0.7f, color.SetOpacity(0f));
        mist.RunAction(new ActionEaseSinOut(new ActionOpacityTo(color.a, 1.5f)));
        return mist;
    }

    /// <summary>
    /// Рассеивает туман и уничтожает его
    /// </summary>
    public static void Dispel(ShurikenMesh mist)
    {
        if (mist == null)
            return;
        mist.StopAllActions();
        mist.RunAction(new ActionSequence(
            new ActionEaseSinIn(new ActionOpacityTo(0f, 1.5f)),
            new ActionDestroy(mist.gameObject)));
    }

    /// <summary>
    /// Всплывающая надпись "+100,000" / "-20,000" над объектом
    /// </summary>
    public static void ShowMoneyBonus(int value, Transform parent, Vector3 position,
                                      TextLabel.VerticalAlignment verticalAlignment = TextLabel.VerticalAlignment.Center,
                                      TextLabel.HorizontalAlignment horizontalAlignment = TextLabel.HorizontalAlignment.Center)
    {
        KText text = new GameObject("MoneyBonus").AddComponent<KText>();
        text.transform.parent = parent;
        text.transform.position = new Vector3(position.x, position.y, position.z - 1f);
        text.VerticalAlignment = verticalAlignment;
        text.HorizontalAlignment = horizontalAlignment;
        text.FontPath = "Fonts/Rodchenko";
        text.FontSize = 36;
        text.Color = value >= 0 ? Palette.LightGreen : Palette.Red;
        text.Text = (value >= 0 ? "+" : "-") + FormatMoney(Math.Abs(value));
        text.Load();

        Animations.FlyAway(text, 0f,
            () => SoundManager.Instance.PlaySfx(value >= 0 ? "Audio/SFX/ui_money_increase" : "Audio/SFX/ui_digit_bonus"),
            () => UnityEngine.Object.Destroy(text.gameObject));
    }

    /// <summary>
    /// Предложение в конце правления: каждое третье завершение просит оценить игру, пока игрок ее не оценил.
    /// callback вызывается, когда предложение закрыто (или если его не было).
    /// </summary>
    public static void ShowEndSessionOffer(System.Action callback)
    {
        Alpha.Player player = Alpha.Player.RealPlayer;
        int index = player.EndSessionDialogIndex;
        player.EndSessionDialogIndex = index + 1;

        if (player.IsApplicationRated || index % 3 != 2)
        {
            if (callback != null)
                callback();
            return;
        }

        SceneController.Instance.DialogsPool.ShowDialog(Dialogs.RateGame(res =>
        {
            if (res == DialogResult.Positive)
            {
                player.IsApplicationRated = true;
                Application.OpenURL(Dialogs.StoreUrl);
            }
            if (callback != null)
                callback();
        }));
    }

    #endregion
}
