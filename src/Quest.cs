using UnityEngine;

/// <summary>
/// Выданное игроку задание и его прогресс.
/// </summary>
public class Quest
{
    private readonly QuestData _data;

    public Quest(QuestData data, int startValue, bool completed)
    {
        _data = data;
        StartValue = startValue;
        Completed = completed;
    }

    public QuestData Data
    {
        get { return _data; }
    }

    /// <summary>
    /// Значение показателя в момент выдачи задания (0, если считается целиком)
    /// </summary>
    public int StartValue { get; set; }

    public bool Completed { get; set; }

    public int TargetValue
    {
        get { return _data.TargetValue; }
    }

    /// <summary>
    /// Текущий прогресс: 0..TargetValue
    /// </summary>
    public int CurrentValue
    {
        get
        {
            if (Completed)
                return TargetValue;
            return Mathf.Clamp(ReadValue() - StartValue, 0, TargetValue);
        }
    }

    public bool IsReached
    {
        get { return CurrentValue >= TargetValue; }
    }

    public string Text
    {
        get { return string.Format(LangLibrary.GetText("Quest." + _data.Id), Help.FormatMoney(TargetValue)); }
    }

    /// <summary>
    /// Значение показателя сейчас
    /// </summary>
    public int ReadValue()
    {
        return _data.Value == null ? 0 : _data.Value();
    }

    /// <summary>
    /// Начинает отсчет прогресса заново
    /// </summary>
    public void Preset()
    {
        StartValue = _data.SkipPreset ? 0 : ReadValue();
    }
}
