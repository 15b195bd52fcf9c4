/// <summary>
/// Объект, который обрабатывает нажатие кнопки "назад".
/// Регистрируется в BackButtonHelper; нажатие получает только последний зарегистрированный.
/// </summary>
public interface IBackCatcher
{
    /// <summary>
    /// Действие по нажатию назад; null, если сейчас нажатие нужно проигнорировать
    /// </summary>
    System.Action OnBackButtonPressed { get; }
}
