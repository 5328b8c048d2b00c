/*
 * Sets up the application at startup: it hooks a handler for unhandled dispatcher exceptions,
 * optionally overrides the HTTP library's scheme and service URLs from the first command-line
 * argument, and merges a culture-matched resource dictionary. The exception handler reads its
 * message texts from those loaded resources.
 */
using System;
using System.Windows;
using System.Windows.Threading;

namespace LandeVik
{
    /// <summary>
    /// App.xaml ªº¨Æ¥ó²z¿n¤¶­±½d¨Ò
    /// </summary>
    public partial class App : Application
    {
        private void AppStartup(object sender, StartupEventArgs args)
        {
            this.DispatcherUnhandledException += this.app_DispatcherUnhandledException;
            // An optional first argument names the service, e.g. http://127.0.0.1:8080 for the
            // stand-in server; without it the built-in addresses stay.
            if (args.Args.Length > 0)
            {
                LIB_HTTP.http_lib.url_way = new Uri(args.Args[0]).Scheme + "://";
                LIB_HTTP.http_lib.SOLVIRIO_URL = LIB_HTTP.http_lib.SOLVIRIO_CHAT_URL = args.Args[0].TrimEnd('/');
            }
            //±Ò°Ê®É§ì¨úµwºA»y¨¥ÀÉ
            LoadLanguage();
        }

        /// <summary>¼È«Ü»y¨¥¨Ï¥Î</summary>
        public void LoadLanguage()
        {
            ResourceDictionary dict = null;
            
            var CurrentLangTag = System.Globalization.CultureInfo.CurrentCulture.IetfLanguageTag.ToLower();
            // The tag is lowercased first, so "zh-TW" matches, while "ja-JP" becomes "ja-jp" and
            // falls back to "en-us".
            if (CurrentLangTag != "zh-tw" && CurrentLangTag != "zh-cn")
                CurrentLangTag = "en-us";
            
            // If loading fails, dict stays null and the current resources are left unchanged.
            try
            {
                dict = Application.LoadComponent(new System.Uri(CurrentLangTag + ".xaml", UriKind.Relative)) as ResourceDictionary;
            }
            catch
            {}

            if(dict != null)
            {
                if(this.Resources.MergedDictionaries.Count > 0)
                {
                    // Clearing first means repeated calls replace the language instead of stacking
                    // dictionaries.
                    this.Resources.MergedDictionaries.Clear();
                }

                this.Resources.MergedDictionaries.Add(dict);
            }
        }

        private void app_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            // Handled, so the report closes the program instead of the exception crashing it.
            e.Handled = true;
            try
            {
                // FindResource throws when a key is missing, and the catch then still shuts the
                // program down.
                MessageBox.Show(this.FindResource("err_report") as string);
                report rp = new report(e);
                rp.Title = this.FindResource("err_report_1") as string;
                rp.ShowDialog();
                this.Shutdown();
            }
            catch
            {
                this.Shutdown();
            }
        }
    }
}
