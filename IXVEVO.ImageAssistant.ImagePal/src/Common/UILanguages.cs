using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using IXVEVO.ImageAssistant.ImagePal.Resources;

namespace IXVEVO.ImageAssistant.ImagePal.Common
{
    /// <summary>
    /// The languages of the language menu and the cultures they stand for.
    /// </summary>
    public static class UILanguages
    {
        private static (string Menu, string Culture)[] Languages => new[]
        {
            (Strings.LANGUAGE_GERMAN_MENU, "de"),
            (Strings.LANGUAGE_ENGLISH_MENU, "en"),
            (Strings.LANGUAGE_SPANISH_MENU, "es"),
            (Strings.LANGUAGE_FRENCH_MENU, "fr"),
            (Strings.LANGUAGE_ITALIAN_MENU, "it"),
            (Strings.LANGUAGE_JAPANESE_MENU, "ja"),
            (Strings.LANGUAGE_KOREAN_MENU, "ko"),
            (Strings.LANGUAGE_PORTUGUESE_BRAZIL_MENU, "pt-BR"),
            (Strings.LANGUAGE_RUSSIAN_MENU, "ru"),
            (Strings.LANGUAGE_CHINESE_SIMPLIFIED_MENU, "zh-HANS"),
            (Strings.LANGUAGE_CHINESE_TRADITIONAL_MENU, "zh-HANT"),
        };

        /// <summary>
        /// The culture name of a language menu entry; null for a text that is no menu entry.
        /// </summary>
        public static string ToCulture(string language)
        {
            return Languages.FirstOrDefault(l => string.Equals(l.Menu, language, StringComparison.CurrentCultureIgnoreCase)).Culture;
        }

        /// <summary>
        /// True when the menu entry's culture is cultureName or one of its parents, so English
        /// is the current language for en-US and Chinese (Simplified) for zh-CN.
        /// </summary>
        public static bool IsCurrentLanguage(string language, string cultureName)
        {
            string languageCulture = ToCulture(language);
            if (string.IsNullOrEmpty(languageCulture) || string.IsNullOrEmpty(cultureName))
                return false;
            try
            {
                for (var culture = CultureInfo.GetCultureInfo(cultureName); !string.IsNullOrEmpty(culture.Name); culture = culture.Parent)
                {
                    if (string.Equals(culture.Name, languageCulture, StringComparison.OrdinalIgnoreCase))
                        return true;
                }
            }
            catch (CultureNotFoundException)
            {
            }
            return false;
        }

        /// <summary>
        /// The language id (LCID) of the current UI culture.
        /// </summary>
        public static int GetCurrentLangId()
        {
            return Thread.CurrentThread.CurrentUICulture.LCID;
        }
    }
}
