/*
 * Holds the intent key names, per-event UI language selection, and a WebViewClient that adds
 * headers. The chosen language is stored in AndroidSecureStorage under a key built from the
 * current app id and the "GlobalEventId" read from that storage, so each event keeps its own
 * language. onAttach reads that key and returns a Context whose configuration uses the stored
 * locale, or the device default when none is stored. setLocale also copies the language into
 * shared preferences.
 */
using Android.Content;
using Android.Content.Res;
using Android.Webkit;
using EventApp.Core.HelperClasses;
using RenleDex.Standard.HelperClasses;
using System;
using System.Collections.Generic;
using System.Text;

namespace EventApp.HelperClasses
{
    internal static class IntentConstants
    {
        internal static string EVENT_ID = "EVENT_ID";
        internal static string EVENT_CODE = "EVENT_CODE";
    }
    public class LocaleHelper
    {

        /// <summary>
        /// Captured from the JVM default locale when the class initialises. onAttach refreshes it
        /// when no language is stored.
        /// </summary>
        public static string Default_Lang = Java.Util.Locale.Default.Language;
        /// <summary>
        /// Shared-preferences key that persist writes. Nothing in this class reads it back.
        /// </summary>
        private static string SELECTED_LANGUAGE = "Locale.Helper.Selected.Language";
        /// <summary>
        /// Static fields that both public methods overwrite on every call with values freshly read
        /// from storage.
        /// </summary>
        private static int _appId;
        private static string _eventId;
        public static void changeLanguage(string LanguageCode)
        {
            _appId = AndroidSecureStorage.GetInstance().GetCurrentAppId().Result;
            _eventId = AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(_appId, "GlobalEventId")).Result;
            string selectedLanguage = Default_Lang;
            // A code that fails IsValidString stores Default_Lang instead.
            if (LanguageCode.IsValidString())
            {
                // Any code containing "en" collapses to plain English, so "en-GB" becomes "en",
                // while "fr" is stored unchanged.
                if (LanguageCode.Contains("en"))
                {
                    selectedLanguage = "en";
                }
                else
                {
                    selectedLanguage = LanguageCode;
                }
            }
            // Keyed by app and event, which is the same key onAttach reads.
            AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedEventString(_appId, _eventId, "EventLang"), selectedLanguage);
            // Changes only the JVM default. Resources of existing Contexts keep their locale until
            // onAttach wraps a new one.
            Java.Util.Locale.Default = new Java.Util.Locale(selectedLanguage);
            // The date-format helper is disposed before its Lang is set to the new code.
            DateTimeStandardFormatsHelper.Dispose();
            DateTimeStandardFormatsHelper.Lang= selectedLanguage;            
        }

        /// <summary>
        /// Reads the stored language of the current app and joined event, the key changeLanguage
        /// stores it under.
        /// </summary>
        public static Context onAttach(Context context)
        {
            _appId = AndroidSecureStorage.GetInstance().GetCurrentAppId().Result;
            _eventId = AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(_appId, "GlobalEventId")).Result;
            // Built the same way as the key changeLanguage writes.
            string lang = AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedEventString(_appId, _eventId, "EventLang")).Result;
            if (lang.IsValidString())
            {
                return setLocale(context,lang);
            }
            else
            {
                // With nothing stored, the current default language is used and Default_Lang is
                // updated to match.
                string defaultLanguage = Java.Util.Locale.Default.Language;
                LocaleHelper.Default_Lang = Java.Util.Locale.Default.Language;

                return setLocale(context, defaultLanguage);
            }

        }

        private static void persist(Context context, String language)
        {
            var sharedPreferences = context.GetSharedPreferences("RenleDexGoPrefs", FileCreationMode.Private);
            var editor = sharedPreferences.Edit();
            editor.PutString(SELECTED_LANGUAGE, language);
            // Apply updates the in-memory preferences at once and writes them to disk in the
            // background.
            editor.Apply();

        }

        public static Context setLocale(Context context, String language)
        {
            persist(context, language);
            return updateResources(context, language);
        }


        /// <summary>
        /// Changes the Configuration object taken from context.Resources, then returns a new
        /// context built on it. Callers must use the returned context, since the one passed in is
        /// not switched. SetLayoutDirection gives right-to-left layout for locales that need it.
        /// </summary>
        private static Context updateResources(Context context, string language)
        {

            Java.Util.Locale locale = new Java.Util.Locale(language);
            Java.Util.Locale.Default = locale;

            Configuration configuration = context.Resources.Configuration;
            configuration.SetLocale(locale);
            configuration.SetLayoutDirection(locale);

            return context.CreateConfigurationContext(configuration);

        }
    }


    class WebViewClientClass : WebViewClient
    {

        Dictionary<string, string> headerMap;
        Context context;
        public WebViewClientClass(Dictionary<string, string> headerMap, Context context)
        {
            this.headerMap = headerMap;
            this.context = context;
        }
        public override void OnPageStarted(WebView view, string url, Android.Graphics.Bitmap favicon)
        {
            base.OnPageStarted(view, url, favicon);
        }
        public override void OnPageFinished(WebView view, string url)
        {
            base.OnPageFinished(view, url);
        }

        /// <summary>
        /// Same origin means equal host (ignoring case), scheme and port. Android reports an
        /// unstated port as -1, so one host written once without a port and once with :443 counts
        /// as two origins.
        /// </summary>
        private static bool IsSameOrigin(string currentUrl, Android.Net.Uri target)
        {
            // With no current page URL, such as on the first load, the request is left to the
            // WebView.
            if (string.IsNullOrEmpty(currentUrl) || target == null)
            {
                return false;
            }
            Android.Net.Uri current = Android.Net.Uri.Parse(currentUrl);
            // A current URL without a host never matches.
            return current != null
                && !string.IsNullOrEmpty(current.Host)
                && string.Equals(current.Host, target.Host, StringComparison.OrdinalIgnoreCase)
                && string.Equals(current.Scheme, target.Scheme, StringComparison.OrdinalIgnoreCase)
                && current.Port == target.Port;
        }

        /// <summary>
        /// Same-origin navigations are loaded again by hand so the extra headers go with them, and
        /// true tells the WebView not to load them itself. Returning false lets the WebView load any
        /// other request as it normally would.
        /// </summary>
        public override bool ShouldOverrideUrlLoading(WebView view, IWebResourceRequest request)
        {
            // The base result is ignored, and the return value comes from the origin check alone.
            base.ShouldOverrideUrlLoading(view, request);
            if (IsSameOrigin(view.Url, request.Url))
            {
                // headerMap is attached to every same-origin navigation.
                view.LoadUrl(request.Url.ToString(), headerMap);
                return true;
            }

            return false;

        }
    }
}
