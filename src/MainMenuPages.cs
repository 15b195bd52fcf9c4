/// <summary>
/// Страницы главного меню (MainMenuController.SwithToPage)
/// </summary>
public enum MainMenuPages
{
    /// <summary>
    /// General is the enum's zero and therefore its default value.
    /// </summary>
    General,
    Achievements,
    Statistic,
    Arena,
    Options
}
