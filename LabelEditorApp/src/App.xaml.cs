/*
 * Starts the WPF application from a hand-written Main, which clears the CacheTemp folder under the
 * application directory, shows a splash image chosen by the saved Language setting, and then runs
 * the app. On startup the same setting becomes the thread culture. LoadLanguage then merges two
 * resource dictionaries named after that culture into the application resources, falling back to
 * zh-CN for the style dictionary. Unhandled dispatcher exceptions are reported in a message box,
 * and the cache folder is cleared again on exit.
 */
using System;
using System.Windows;

using CommonLibrary.Comm;
using Beldator.Helpers;
using System.Diagnostics;


using System.Globalization;
using System.Threading;
using LabelEditorApp.Properties;



namespace LabelEditorApp
{
	/// <summary>
	/// App.xaml 的交互逻辑
	/// </summary>
	public partial class App : Application
	{
        /// <summary>
        /// 软件注册表路径
        /// </summary>
        public static readonly string RegPath = @"HKEY_CURRENT_USER\Software\LabelEditor\SolroVia_Label\";

        /// <summary>
        /// 软件文件格式后缀
        /// </summary>
        public static readonly string EditFileExtension = ".wdf";

        static App()
        {
            // Runs once before any App instance is built, so MyMessageBox.ApplicationTitle is
            // already an empty string when the first box can be shown.
            MyMessageBox.ApplicationTitle ="";  
        }

        #region Startup & Exit

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            // The setting must be a culture name such as en-US, since an unknown name makes the
            // CultureInfo constructor throw. It has to be applied before LoadLanguage, which
            // builds its resource URIs from CultureInfo.CurrentCulture.
            var culture = new CultureInfo((string)LabelEditorApp.Properties.Settings.Default["Language"]);
            Thread.CurrentThread.CurrentCulture = culture;
            Thread.CurrentThread.CurrentUICulture = culture;
            LoadLanguage();
        }

        /// <summary>
        /// 加载语言
        /// </summary>
        private void LoadLanguage()
        {
            CultureInfo cultureInfo = CultureInfo.CurrentCulture;
            ResourceDictionary rd = null;
            try
            {
                // The empty catch lets a missing dictionary leave rd null instead of stopping
                // startup; for ru-RU this looks for /Language;component/ru-RU.xaml.
                rd = Application.LoadComponent(new Uri("/Language;component/" + cultureInfo.Name + ".xaml", UriKind.Relative)) as ResourceDictionary;
            }
            catch
            {
            }
            if (rd != null)
            {
                this.Resources.MergedDictionaries.Add(rd);
            }
            ResourceDictionary languageRd = null;
            try
            {
                languageRd = Application.LoadComponent(new Uri("/LabelEditorLibrary;component/Resources/Style/" + cultureInfo.Name + ".xaml", UriKind.Relative)) as ResourceDictionary;
            }
            catch
            {
            }
            try
            {
                // Only the style dictionary has a fallback: when no file exists for the culture,
                // the zh-CN one is loaded instead.
                if (languageRd==null)
                {
                    languageRd = Application.LoadComponent(new Uri("/LabelEditorLibrary;component/Resources/Style/zh-CN.xaml", UriKind.Relative)) as ResourceDictionary;
                }
            }
            catch
            {
            }
            if (languageRd != null)
            {
                // Later merged dictionaries win on duplicate keys, so a key present in both
                // dictionaries resolves from this style dictionary.
                this.Resources.MergedDictionaries.Add(languageRd);
            }
        }

        public App()
        {
            // Registered in the constructor so the handler is in place before Run starts the
            // dispatcher.
            DispatcherUnhandledException += new System.Windows.Threading.DispatcherUnhandledExceptionEventHandler(App_DispatcherUnhandledException);
        }

        /// <summary>
        /// 全局异常处理
        /// </summary>
        private void App_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            MyMessageBox.Show(null, e.Exception.Message + "\n\n" + e.Exception.StackTrace, MessageBoxButton.OK, MessageBoxImage.Hand);
        }

        protected override void OnExit(ExitEventArgs e)
        {
            base.OnExit(e);
            //release cache
            IOHelper.DeleteDir(AppDomain.CurrentDomain.BaseDirectory + @"CacheTemp\", false);
        }

        #endregion Startup & Exit

        #region Main

        [STAThread]
        public static void Main(string[] args)
        {
            //清除上一次残留的cache
            IOHelper.DeleteDir(AppDomain.CurrentDomain.BaseDirectory + @"CacheTemp\", false);

            string lang = (string)LabelEditorApp.Properties.Settings.Default["Language"];
            // The splash path follows the same Language setting, for example
            // images/langpic/en-US/logo_start.png, and Show(true) lets the splash close by itself
            // once the application has loaded.
            SplashScreen splashScreen = new SplashScreen("images/langpic/" + lang + "/logo_start.png");
            splashScreen.Show(true);

            App app = new App();
            // Because Main is written by hand, the App.xaml markup is loaded here explicitly,
            // before Run raises Startup and OnStartup.
            app.InitializeComponent();
            app.Run();
        }

        #endregion Main
    }
}
