using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Web;

namespace MitaNix.Shared.Localization
{
    /// <summary>
    /// Sets the culture of the current request
    /// </summary>
    public static class MitaNixLocalization
    {
        /// <summary>
        /// Sets the request thread's culture, and UI culture, to the one given or else to the
        /// browser's first Accept-Language entry
        /// </summary>
        /// <param name="culture">The culture to use; null takes the browser's</param>
        /// <param name="uiCulture">The UI culture to use; null takes the culture</param>
        /// <param name="currencySymbol">A currency symbol to use in place of the culture's; null keeps it</param>
        /// <param name="setUiCulture">Whether the UI culture is set as well</param>
        /// <param name="allowedLocales">Comma-separated cultures that may be set; null allows any</param>
        public static void SetUserLocale(string culture, string uiCulture, string currencySymbol, bool setUiCulture, string allowedLocales)
        {
            if (culture == null)
            {
                HttpContext context = HttpContext.Current;
                string[] languages = context == null ? null : context.Request.UserLanguages;
                if (languages == null || languages.Length == 0 || string.IsNullOrEmpty(languages[0]))
                {
                    return;
                }

                // An entry may carry a quality, as in "de-DE;q=0.8".
                culture = languages[0].Split(';')[0].Trim();
            }

            if (allowedLocales != null &&
                !allowedLocales.Split(',').Any(l => l.Trim().Equals(culture, StringComparison.OrdinalIgnoreCase)))
            {
                return;
            }

            CultureInfo cultureInfo;
            try
            {
                cultureInfo = CultureInfo.CreateSpecificCulture(culture);
            }
            catch (CultureNotFoundException)
            {
                // A language the runtime does not know leaves the culture as it is.
                return;
            }

            if (currencySymbol != null)
            {
                cultureInfo.NumberFormat.CurrencySymbol = currencySymbol;
            }

            Thread.CurrentThread.CurrentCulture = cultureInfo;

            if (setUiCulture)
            {
                Thread.CurrentThread.CurrentUICulture = uiCulture == null ? cultureInfo : CultureInfo.CreateSpecificCulture(uiCulture);
            }
        }
    }
}
