using System;

/// <summary>
/// Корневой экран игрового процесса (карта, аудиенция, отчет, армия...).
/// Gameplay хранит текущий в RootControl, закрывает его при переходе и сохраняет его состояние в сессию.
/// </summary>
public interface IGameState
{
    /// <summary>
    /// Закрывает экран, по окончании вызывает callBack
    /// </summary>
    void Close(Action callBack);

    /// <summary>
    /// Сохраняет состояние экрана в сессию
    /// </summary>
    void SaveState(GameSession session);

    /// <summary>
    /// Восстанавливает состояние экрана из сессии
    /// </summary>
    void LoadState(GameSession session);
}
