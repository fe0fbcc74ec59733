/*
 * Tries to load the saved "da-dk" language file; any exception goes to CalbedexUtil.ReportError
 * and is not thrown to the caller.
 */
using System;
using Common.Utilities;

namespace HelpDesk.Helpers
{
    class LanguageUtilities
    {
        public static void LoadLanguage()
        {
            try
            {
                string language = "da-dk";
                Language.TryLoadFromSavedLanguageFile(language);
            }
            catch (Exception e)
            {
                CalbedexUtil.ReportError(e);
            }
        }
    }
}
