// Stand-in for the I2 localization asset: English texts from the term table Resources/I2Languages.json.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace I2.Loc
{
    public static class LocalizationManager
    {
        static Dictionary<string, string> _terms;

        /// <summary>
        /// Every term comes from one table, whatever the current language, unlike I2, which
        /// translates into the selected language.
        /// </summary>
        public static string GetTermTranslation(string term)
        {
            if (_terms == null)
            {
                string path = Path.Combine(AppContext.BaseDirectory, "Resources", "I2Languages.json");
                _terms = File.Exists(path) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path)) : new Dictionary<string, string>();
            }
            return term != null && _terms.TryGetValue(term, out var text) ? text : term;
        }
    }

    [Serializable]
    public struct LocalizedString
    {
        public string mTerm;

        public static implicit operator string(LocalizedString s) => LocalizationManager.GetTermTranslation(s.mTerm);

        public static implicit operator LocalizedString(string term) => new LocalizedString { mTerm = term };
    }
}
