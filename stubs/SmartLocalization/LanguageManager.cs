// Stand-in for SmartLocalization's LanguageManager and SmartCultureInfo (SmartLocalization): the game's strings in the current language.
// Each language's strings are the TextAsset "Localization/Language.<code>" (src/Resources/Localization/Language.<code>.txt):
//   one `key=value` per line (the key ends at the first '='); in a value `\n` is a new line and `\\` a backslash;
//   lines starting with '#' and blank lines are skipped.
// The default language is "en"; the supported languages are those whose file exists. An unknown key gives null, as
// SmartLocalization's GetTextValue does.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

namespace SmartLocalization
{
    public class SmartCultureInfo
    {
        public SmartCultureInfo(string languageCode)
        {
            this.languageCode = languageCode;
        }

        public string languageCode;
    }

    public class LanguageManager
    {
        public const string DefaultLanguage = "en";
        private const string FolderPath = "Localization";
        private const string FilePrefix = "Language.";

        private static LanguageManager _instance;

        private Dictionary<string, string> _strings = new Dictionary<string, string>();
        private SmartCultureInfo _culture;

        private LanguageManager()
        {
            ChangeLanguage(DefaultLanguage);
        }

        public static LanguageManager Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new LanguageManager();
                return _instance;
            }
        }

        /// <summary>The language whose strings are loaded (null until one could be loaded).</summary>
        public SmartCultureInfo CurrentlyLoadedCulture
        {
            get { return _culture; }
        }

        /// <summary>The string of the key in the current language, or null if the key is unknown.</summary>
        public string GetTextValue(string key)
        {
            string value;
            if (key != null && _strings.TryGetValue(key, out value))
                return value;
            return null;
        }

        /// <summary>Loads the language's strings; an unsupported language is refused with a warning and the current one stays.</summary>
        public void ChangeLanguage(string languageCode)
        {
            TextAsset asset = string.IsNullOrEmpty(languageCode) ? null : Resources.Load<TextAsset>(FolderPath + "/" + FilePrefix + languageCode);
            if (asset == null)
            {
                Debug.LogWarning("LanguageManager: language '" + languageCode + "' is not supported");
                return;
            }
            _strings = Parse(asset.text);
            _culture = new SmartCultureInfo(languageCode);
        }

        public bool IsLanguageSupported(string languageCode)
        {
            foreach (SmartCultureInfo culture in GetSupportedLanguages())
            {
                if (culture.languageCode == languageCode)
                    return true;
            }
            return false;
        }

        /// <summary>The languages that have a strings file under Resources/Localization.</summary>
        public List<SmartCultureInfo> GetSupportedLanguages()
        {
            var result = new List<SmartCultureInfo>();
            string folder = Path.Combine(Engine.ResourcesPath, FolderPath);
            if (!Directory.Exists(folder))
                return result;
            var codes = new SortedSet<string>(StringComparer.Ordinal);
            foreach (string file in Directory.GetFiles(folder, FilePrefix + "*"))
            {
                string ext = Path.GetExtension(file);
                if (ext != ".txt" && ext != ".bytes")
                    continue;
                string code = Path.GetFileNameWithoutExtension(file).Substring(FilePrefix.Length);
                if (code.Length > 0)
                    codes.Add(code);
            }
            foreach (string code in codes)
                result.Add(new SmartCultureInfo(code));
            return result;
        }

        private static Dictionary<string, string> Parse(string text)
        {
            var strings = new Dictionary<string, string>();
            foreach (string raw in text.TrimStart('\uFEFF').Split('\n'))
            {
                string line = raw.TrimEnd('\r');
                if (line.Length == 0 || line.TrimStart().StartsWith("#", StringComparison.Ordinal))
                    continue;
                int eq = line.IndexOf('=');
                if (eq <= 0)
                    continue;
                strings[line.Substring(0, eq).Trim()] = Unescape(line.Substring(eq + 1));
            }
            return strings;
        }

        private static string Unescape(string value)
        {
            if (value.IndexOf('\\') < 0)
                return value;
            var sb = new StringBuilder(value.Length);
            for (int i = 0; i < value.Length; i++)
            {
                char c = value[i];
                if (c == '\\' && i + 1 < value.Length)
                {
                    char next = value[i + 1];
                    if (next == 'n')
                    {
                        sb.Append('\n');
                        i++;
                        continue;
                    }
                    if (next == '\\')
                    {
                        sb.Append('\\');
                        i++;
                        continue;
                    }
                }
                sb.Append(c);
            }
            return sb.ToString();
        }
    }
}
