using System;

/// <summary>
/// Описание игрового задания (см. QuestsLibrary).
/// </summary>
public struct QuestData
{
    /// <summary>
    /// Номер задания; текст задания - LangLibrary "Quest.{Id}"
    /// </summary>
    public int Id;

    /// <summary>
    /// Награда в звездах
    /// </summary>
    public int Reward;

    /// <summary>
    /// Значение, которого нужно достичь
    /// </summary>
    public int TargetValue;

    /// <summary>
    /// Значение считается целиком (иначе - прирост от момента выдачи задания)
    /// </summary>
    public bool SkipPreset;

    /// <summary>
    /// Задание нужно выполнить за одну игру: при новой игре прогресс начинается заново
    /// </summary>
    public bool OneSession;

    /// <summary>
    /// Текущее значение показателя
    /// </summary>
    public Func<int> Value;
}
