using System;

/// <summary>
/// Игральный сценарий. Может задавать стартовые параметры игры, такие как деньги и репу фракций
/// </summary>
public class Scenario
{
    public int? StartingMoney;
    public int[] StartingReputation;
    public Action OnStart;
}
