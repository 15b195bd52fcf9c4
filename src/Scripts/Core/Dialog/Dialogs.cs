using System;
using Alpha;
using UnityEngine;

/// <summary>
/// Причина революции (конца игры)
/// </summary>
public enum RevolutionReason {
    LostCapital,
    NoMoney,
    WasKilled,
}

/// <summary>
/// Стандартные диалоги игры. Каждый метод создает окно (MessageDialog), которое показывают через
/// SceneController.Instance.DialogsPool.ShowDialog; handler получает результат:
/// Positive (Yes/Ok/Confirm/Button1) - основная кнопка, Negative - вторая, Cancel - закрыто кнопкой "назад".
/// Тексты берутся из LangLibrary по ключам "Dialogs.&lt;Имя&gt;.Caption/Text/..."
/// </summary>
public static class Dialogs {
    /// <summary>
    /// Страница игры в магазине (для оценки)
    /// </summary>
    public const string StoreUrl = "https://play.google.com/store/apps/details?id=com.alpha.captainrevolution";

    private static string Text(string dialog, string part) {
        return LangLibrary.GetText(string.Format("Dialogs.{0}.{1}", dialog, part));
    }

    private static string RegionName(Region region) {
        return region == null ? string.Empty : region.Name;
    }

    private static string FactionName(Faction faction) {
        return faction == null ? string.Empty : faction.Name;
    }

    private static MessageDialog Create(string name, string text, string icon, DialogHandler handler) {
        MessageDialog dialog = MessageDialog.Create(Text(name, "Caption"), text, icon, handler);
        dialog.name = name + "Dialog";
        return dialog;
    }

    /// <summary>
    /// Окно-сообщение с одной кнопкой "OK"; "назад" тоже закрывает его с Ok
    /// </summary>
    private static MessageDialog Info(string name, string text, string icon, DialogHandler handler) {
        MessageDialog dialog = Create(name, text, icon, handler);
        dialog.AddButton(LangLibrary.GetText("Dialogs.Ok"), DialogResult.Ok);
        dialog.DefaultCloseAnswer = DialogResult.Ok;
        return dialog;
    }

    /// <summary>
    /// Окно-вопрос: "да" (Yes) и "нет" (No - Negative); "назад" - Cancel
    /// </summary>
    private static MessageDialog Question(string name, string text, string icon, DialogHandler handler) {
        MessageDialog dialog = Create(name, text, icon, handler);
        dialog.AddButton(Text(name, "Yes"), DialogResult.Yes, DialogButton.Resource.None, -1, Palette.MoneyGreen);
        dialog.AddButton(Text(name, "No"), DialogResult.Negative);
        dialog.DefaultCloseAnswer = DialogResult.Cancel;
        return dialog;
    }

    #region Money and purchases

    /// <summary>
    /// Казна пуста: взять в долг multiplier миллионов (Yes/Inaction) или сдаться (Negative). "Назад" не закрывает.
    /// </summary>
    public static Dialog NoMoney(int multiplier, DialogHandler handler) {
        int loan = 1000000 * multiplier;
        MessageDialog dialog = Create("NoMoney", string.Format(Text("NoMoney", "Text"), Help.FormatMoney(loan)), "MoneyBigIcon", handler);
        dialog.AddButton(string.Format(Text("NoMoney", "Yes"), Help.FormatMoney(loan)), DialogResult.Yes, DialogButton.Resource.None, -1, Palette.MoneyGreen);
        dialog.AddButton(Text("NoMoney", "No"), DialogResult.Negative);
        dialog.Cancelable = false;
        return dialog;
    }

    /// <summary>
    /// Постройка здания за деньги: Ok - построено (деньги списаны кнопкой), Cancel - отказ
    /// </summary>
    public static Dialog Build(Building building, DialogHandler handler) {
        string title = LangLibrary.GetText(building.KeyName + ".Title");
        MessageDialog dialog = Create("Build",
            string.Format(Text("Build", "Text"), title, LangLibrary.GetText(building.KeyName + ".Hint")),
            building.KeyName + "Icon", handler);
        dialog.AddButton(Text("Build", "Yes"), DialogResult.Ok, DialogButton.Resource.Money, GameConst.BUILDING_COST);
        dialog.AddButton(Text("Build", "No"), DialogResult.Cancel);
        return dialog;
    }

    /// <summary>
    /// Консул за звезды: Yes - куплено (звезды списаны кнопкой)
    /// </summary>
    public static Dialog BuyConsul(DialogHandler handler) {
        MessageDialog dialog = Create("BuyConsul", string.Format(Text("BuyConsul", "Text"), GameConst.CONSULS_IN_PACK), "ConsulIcon", handler);
        dialog.AddButton(Text("BuyConsul", "Yes"), DialogResult.Yes, DialogButton.Resource.Stars, GameConst.STARS_FOR_CONSUL);
        dialog.AddButton(Text("BuyConsul", "No"), DialogResult.Cancel);
        return dialog;
    }

    /// <summary>
    /// Использовать консула на этот вопрос: Yes
    /// </summary>
    public static Dialog UseConsul(DialogHandler handler) {
        return Question("UseConsul", Text("UseConsul", "Text"), "ConsulIcon", handler);
    }

    /// <summary>
    /// Нанять мэра на GameConst.MAYOR_LENGTH ходов: Positive - нанят (деньги списаны кнопкой), Cancel - отказ
    /// </summary>
    public static Dialog BuyMayor(DialogHandler handler) {
        MessageDialog dialog = Create("BuyMayor", string.Format(Text("BuyMayor", "Text"), GameConst.MAYOR_LENGTH), "MayorIcon", handler);
        dialog.AddButton(Text("BuyMayor", "Yes"), DialogResult.Positive, DialogButton.Resource.Money, GameConst.MAYOR_MONEY_COST);
        dialog.AddButton(Text("BuyMayor", "No"), DialogResult.Cancel);
        return dialog;
    }

    /// <summary>
    /// Нанять охрану: Ok - нанята (деньги списаны кнопкой)
    /// </summary>
    public static Dialog BuySecurity(DialogHandler handler) {
        MessageDialog dialog = Create("BuySecurity", Text("BuySecurity", "Text"), "SecurityIcon", handler);
        dialog.AddButton(Text("BuySecurity", "Yes"), DialogResult.Ok, DialogButton.Resource.Money, GameConst.SECURITY_COST);
        dialog.AddButton(Text("BuySecurity", "No"), DialogResult.Cancel);
        return dialog;
    }

    /// <summary>
    /// Оставить регион: Ok - уйти
    /// </summary>
    public static Dialog LeaveRegion(DialogHandler handler) {
        MessageDialog dialog = Create("LeaveRegion", Text("LeaveRegion", "Text"), null, handler);
        dialog.AddButton(Text("LeaveRegion", "Yes"), DialogResult.Ok, DialogButton.Resource.None, -1, Palette.Red);
        dialog.AddButton(Text("LeaveRegion", "No"), DialogResult.Cancel);
        return dialog;
    }

    #endregion

    #region Wars and troubles

    /// <summary>
    /// Фракция восстала: Button1 - воевать, Negative - уступить (репутация фракции становится 5)
    /// </summary>
    public static Dialog StartWar(Faction faction, DialogHandler handler) {
        MessageDialog dialog = Create("StartWar", string.Format(Text("StartWar", "Text"), FactionName(faction)), "WarIcon", handler);
        dialog.AddButton(Text("StartWar", "Yes"), DialogResult.Button1, DialogButton.Resource.None, -1, Palette.Red);
        dialog.AddButton(Text("StartWar", "No"), DialogResult.Negative);
        dialog.Cancelable = false;
        return dialog;
    }

    /// <summary>
    /// Восстание фракции подавлено
    /// </summary>
    public static Dialog WarVictory(Faction faction, DialogHandler handler) {
        return Info("WarVictory", string.Format(Text("WarVictory", "Text"), FactionName(faction)), "VictoryIcon", handler);
    }

    /// <summary>
    /// Восставшая фракция победила в регионе
    /// </summary>
    public static Dialog WarDefeat(Faction faction, Region region, DialogHandler handler) {
        MessageDialog dialog = Info("WarDefeat", string.Format(Text("WarDefeat", "Text"), FactionName(faction), RegionName(region)), "DefeatIcon", handler);
        dialog.Cancelable = false;
        return dialog;
    }

    /// <summary>
    /// Революция: правление окончено
    /// </summary>
    public static Dialog Revolution(RevolutionReason reason, DialogHandler handler) {
        MessageDialog dialog = Info("Revolution", LangLibrary.GetText("Dialogs.Revolution." + reason), "RevolutionIcon", handler);
        dialog.Cancelable = false;
        return dialog;
    }

    /// <summary>
    /// Эпидемия в регионе
    /// </summary>
    public static Dialog Plague(DialogHandler handler) {
        return Info("Plague", Text("Plague", "Text"), "PlagueIcon", handler);
    }

    /// <summary>
    /// Стихийное бедствие в регионе
    /// </summary>
    public static Dialog Cataclysm(DialogHandler handler) {
        return Info("Cataclysm", Text("Cataclysm", "Text"), "CataclysmIcon", handler);
    }

    /// <summary>
    /// Диверсия фракции
    /// </summary>
    public static Dialog Sabotage(Faction faction, DialogHandler handler) {
        return Info("Sabotage", string.Format(Text("Sabotage", "Text"), FactionName(faction)), "SabotageIcon", handler);
    }

    /// <summary>
    /// Покушение: предупреждение (в столице - на самого диктатора, иначе - на губернатора)
    /// </summary>
    public static Dialog Assasination(Faction faction, DialogHandler handler, bool isHome) {
        string text = string.Format(Text("Assasination", isHome ? "TextHome" : "Text"), FactionName(faction));
        return Info("Assasination", text, "AssasinationIcon", handler);
    }

    /// <summary>
    /// Покушение на диктатора: Yes - спастись, наняв охрану за звезды; Negative - погибнуть. "Назад" не закрывает.
    /// </summary>
    public static Dialog AssasinationFatal(Faction faction, DialogHandler handler) {
        MessageDialog dialog = Create("AssasinationFatal", string.Format(Text("AssasinationFatal", "Text"), FactionName(faction)), "AssasinationIcon", handler);
        dialog.AddButton(Text("AssasinationFatal", "Yes"), DialogResult.Yes, DialogButton.Resource.Stars, GameConst.STARS_FOR_SECURITY);
        dialog.AddButton(Text("AssasinationFatal", "No"), DialogResult.Negative);
        dialog.Cancelable = false;
        return dialog;
    }

    /// <summary>
    /// Народное волнение: Positive - поддержать (+1 всем), Negative - отказать (-1 всем), Cancel - решить позже
    /// </summary>
    public static Dialog PopularPassion(Faction faction, DialogHandler handler) {
        MessageDialog dialog = Create("PopularPassion", string.Format(Text("PopularPassion", "Text"), FactionName(faction)), "PassionIcon", handler);
        dialog.AddButton(Text("PopularPassion", "Yes"), DialogResult.Positive, DialogButton.Resource.None, -1, Palette.MoneyGreen);
        dialog.AddButton(Text("PopularPassion", "No"), DialogResult.Negative);
        dialog.DefaultCloseAnswer = DialogResult.Cancel;
        return dialog;
    }

    #endregion

    #region Game and menus

    /// <summary>
    /// Начать игру, когда есть сохраненная: Positive - продолжить, Negative - новая игра, Cancel - назад
    /// </summary>
    public static Dialog StartGame(DialogHandler handler) {
        MessageDialog dialog = Create("StartGame", Text("StartGame", "Text"), null, handler);
        dialog.AddButton(Text("StartGame", "Continue"), DialogResult.Positive, DialogButton.Resource.None, -1, Palette.MoneyGreen);
        dialog.AddButton(Text("StartGame", "New"), DialogResult.Negative);
        dialog.DefaultCloseAnswer = DialogResult.Cancel;
        return dialog;
    }

    /// <summary>
    /// Сброс игры: Positive - продолжить текущую, Negative - сбросить, Cancel - назад
    /// </summary>
    public static Dialog ResetGame(DialogHandler handler) {
        MessageDialog dialog = Create("ResetGame", Text("ResetGame", "Text"), null, handler);
        dialog.AddButton(Text("ResetGame", "Keep"), DialogResult.Positive, DialogButton.Resource.None, -1, Palette.MoneyGreen);
        dialog.AddButton(Text("ResetGame", "Reset"), DialogResult.Negative, DialogButton.Resource.None, -1, Palette.Red);
        dialog.DefaultCloseAnswer = DialogResult.Cancel;
        return dialog;
    }

    /// <summary>
    /// Выйти из игры в меню: Yes
    /// </summary>
    public static Dialog ExitGame(DialogHandler handler) {
        return Question("ExitGame", Text("ExitGame", "Text"), null, handler);
    }

    /// <summary>
    /// Выйти из Facebook: Positive
    /// </summary>
    public static Dialog FbLogout(DialogHandler handler) {
        return Question("FbLogout", Text("FbLogout", "Text"), null, handler);
    }

    /// <summary>
    /// Просьба оценить игру: Positive - оценить, Negative - позже
    /// </summary>
    public static Dialog RateGame(DialogHandler handler) {
        return Question("RateGame", Text("RateGame", "Text"), null, handler);
    }

    #endregion
}
