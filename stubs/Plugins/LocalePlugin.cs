// Stand-in for the native locale plug-in: the device locale from CultureInfo, or the CB_LOCALE setting (e.g. "fr_FR").
using System;
using System.Globalization;

namespace LocalePlugin
{
    public static class LocaleWrapper
    {
        // The native side needs starting; the culture needs nothing.
        public static void initPlugin()
        {
        }

        public static string GetLocaleCode()
        {
            string code = Environment.GetEnvironmentVariable("CB_LOCALE");
            if (string.IsNullOrEmpty(code))
            {
                code = CultureInfo.CurrentCulture.Name.Replace('-', '_');
            }
            return code.Length > 0 ? code : "en_US";
        }

        public static string GetLanguageCode()
        {
            return GetLocaleCode().Split('_')[0];
        }

        public static string GetCountryCode()
        {
            string[] parts = GetLocaleCode().Split('_');
            return parts.Length > 1 ? parts[parts.Length - 1] : string.Empty;
        }
    }
}
