/// <summary>
/// Хелпинг класс для запуска сценариев: стартовые деньги и действие при старте
/// </summary>
public static class ScenarioManager
{
    public static void StartScenario(Scenario scenario)
    {
        if (scenario.StartingMoney != null)
        {
            GameSession.Current.Money = scenario.StartingMoney.Value;
        }
        
        if (scenario.OnStart != null)
            scenario.OnStart();
    }
}
