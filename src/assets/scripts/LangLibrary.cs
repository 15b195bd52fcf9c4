using System.Collections.Generic;
using SmartLocalization;
using UnityEngine;

/// <summary>
/// Тексты игры на текущем языке (SmartLocalization).
/// Если текста нет, возвращается сам ключ, чтобы его было видно на экране.
/// </summary>
public static class LangLibrary
{
    private static readonly HashSet<string> _reportedKeys = new HashSet<string>();

    /// <summary>
    /// Текст по ключу
    /// </summary>
    public static string GetText(string key)
    {
        string text = Find(key);
        if (text != null)
            return text;

        if (!string.IsNullOrEmpty(key) && _reportedKeys.Add(key))
            Debug.LogWarningFormat("Text '{0}' is not found", key);
        return key;
    }

    /// <summary>
    /// Текст с нужной формой слова для числа: ключ + "One" / "Few" / "Many"
    /// ("Building.TurnOne" = "turn", "Building.TurnMany" = "turns").
    /// Если такой формы нет, берется текст самого ключа.
    /// </summary>
    public static string GetNumeral(int number, string key)
    {
        string text = Find(key + GetNumeralForm(number));
        if (text == null && GetNumeralForm(number) == "Few")
            text = Find(key + "Many");
        return text ?? GetText(key);
    }

    /// <summary>
    /// Голос обучения на текущем языке
    /// </summary>
    public static AudioClip GetTutorial(string name)
    {
        return Resources.Load<AudioClip>(string.Format("Audio/Tutorial/{0}/{1}", Language, name));
    }

    /// <summary>
    /// Язык загруженных текстов ("en", "ru", ...)
    /// </summary>
    public static string Language
    {
        get
        {
            SmartCultureInfo culture = LanguageManager.Instance.CurrentlyLoadedCulture;
            return culture == null ? LanguageManager.DefaultLanguage : culture.languageCode;
        }
    }

    /// <summary>
    /// Загружает тексты на языке игрока (Player.Language), если такой язык есть; иначе остается текущий
    /// </summary>
    public static void LoadPlayerLanguage()
    {
        string language = Alpha.Player.RealPlayer.Language;
        if (language != Language && LanguageManager.Instance.IsLanguageSupported(language))
            LanguageManager.Instance.ChangeLanguage(language);
    }

    /// <summary>
    /// Форма слова для числа: в русском три формы (1 ход, 2 хода, 5 ходов), в остальных - две
    /// </summary>
    private static string GetNumeralForm(int number)
    {
        int n = number < 0 ? -number : number;
        if (Language == "ru")
        {
            int n10 = n % 10;
            int n100 = n % 100;
            if (n10 == 1 && n100 != 11)
                return "One";
            if (n10 >= 2 && n10 <= 4 && (n100 < 12 || n100 > 14))
                return "Few";
            return "Many";
        }
        return n == 1 ? "One" : "Many";
    }

    private static string Find(string key)
    {
        if (string.IsNullOrEmpty(key))
            return null;
        string text = LanguageManager.Instance.GetTextValue(key);
        return string.IsNullOrEmpty(text) ? null : text;
    }
}
