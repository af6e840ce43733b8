/*
 * Reports whether the application's current translation language matches a code, ignoring case,
 * and switches the calling thread's culture and UI culture to a given code, with shortcuts for
 * English and Spanish.
 */
using PMCode.core.localizations;
using System;
namespace ValdeLio.Localization
{
public class TranslationsHelper
    {
        public static bool IsLanguage(string LanguageCode)
        {
            if (Translations._IDIOMA_.Equals(LanguageCode, StringComparison.CurrentCultureIgnoreCase))
            {
                return true;
            }
            return false;
        }
        public static void ForzeLanguage(string LanguageCode)
        {
            // A code that CultureInfo rejects throws, and the exception is caught, so the thread's
            // cultures stay as they were.
            try
            {
                System.Globalization.CultureInfo ci = new System.Globalization.CultureInfo(LanguageCode);
                System.Threading.Thread.CurrentThread.CurrentCulture = ci;
                System.Threading.Thread.CurrentThread.CurrentUICulture = ci;
            }
            catch (Exception)
            {
            }
        }
        public static void ForzeLanguageEnglish()
        {
            ForzeLanguage("EN");
        }
        public static void ForzeLanguageSpanish()
        {
            ForzeLanguage("ES");
        }
    }
}
