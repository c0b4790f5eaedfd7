/*
 * Starts the annotator. OnStartup hooks exception logging and claims the single instance. The
 * Startup handler then loads the language dictionary named in the registry and checks whether the
 * EULA was accepted for this file version. A matching registry value opens the main window
 * directly. Otherwise the EULA window is shown, and its result either records acceptance in HKCU
 * and opens the main window or ends the process. Later launches pass their command lines in
 * through SingleInstanceCallback, and the window's own arguments are passed on its first
 * activation.
 */
using NLog;
using System;
using System.Diagnostics;
using System.Management;
using System.Reflection;
using System.Windows;
using System.Windows.Threading;
using Microsoft.Win32;

namespace com.dormetro.annotator
{
    public partial class App : Application
    {

        /// <summary>
        /// The current main window. ReOpenAppInScreen closes it and replaces it, and initApp or
        /// ReOpenAppInScreen must assign it before OnActivated or SingleInstanceCallback can reach
        /// it through MainWindow.
        /// </summary>
        private DrawingAppMainWindow wnd;
        /// <summary>
        /// Filled in Application_Startup from the file version. It is compared with the stored
        /// eula_accept_version values and written back by EULA_result, so acceptance holds for one
        /// build only.
        /// </summary>
        string app_version = "";
        /// <summary>
        /// Cleared only once the main window has been activated, so EULA window activations do not
        /// use up the one-time hand-over of the launch arguments.
        /// </summary>
        bool first_Activate = true;
        public void GetLanguageDictionary()
        {
            // Returns the default "en" when the value is missing but the key exists. It returns
            // null when the key itself is missing, and a null string also falls to the default
            // case below.
            string sLanguage = (string)Registry.GetValue("HKEY_CURRENT_USER\\Software\\DORMETRO\\" + ProjectInfo.prjName, "language", "en");
            
            ResourceDictionary dict = new ResourceDictionary();
            // Matching is case-sensitive, so for example "ZH-TW" or an unlisted code loads
            // English.
            switch (sLanguage)
            {
                case "en":
                case "en-US":
                    dict.Source = new Uri("pack://application:,,,/com.dormetro.annotator;component/lang2/lang_en.xaml");
                    break;
                case "zh-tw":
                    dict.Source = new Uri("pack://application:,,,/com.dormetro.annotator;component/lang2/lang_zh-tw.xaml");
                    break;
                case "zh-cn":
                    dict.Source = new Uri("pack://application:,,,/com.dormetro.annotator;component/lang2/lang_zh-cn.xaml");
                    break;
                case "ja":
                    dict.Source = new Uri("pack://application:,,,/com.dormetro.annotator;component/lang2/lang_ja.xaml");
                    break;
                case "fr":
                    dict.Source = new Uri("pack://application:,,,/com.dormetro.annotator;component/lang2/lang_fr.xaml");
                    break;
                case "de":
                    dict.Source = new Uri("pack://application:,,,/com.dormetro.annotator;component/lang2/lang_de.xaml");
                    break;
                case "es":
                    dict.Source = new Uri("pack://application:,,,/com.dormetro.annotator;component/lang2/lang_es.xaml");
                    break;
                case "it":
                    dict.Source = new Uri("pack://application:,,,/com.dormetro.annotator;component/lang2/lang_it.xaml");
                    break;
                default:
                    dict.Source = new Uri("pack://application:,,,/com.dormetro.annotator;component/lang2/lang_en.xaml");
                    break;
            }



            // The language dictionary lives inside the first merged dictionary. With no merged
            // dictionaries nothing is replaced and the resources from XAML stay as they are.
            if (Resources.MergedDictionaries.Count > 0)
            {
                // Walks backwards so RemoveAt does not shift unvisited entries. Dropping every
                // earlier lang2/lang_ entry keeps repeated calls from stacking languages.
                for (int i = Resources.MergedDictionaries[0].MergedDictionaries.Count - 1; i >= 0; i--)
                {
                    if (Resources.MergedDictionaries[0].MergedDictionaries[i].Source.OriginalString.Contains("lang2/lang_"))
                    {
                        Resources.MergedDictionaries[0].MergedDictionaries.RemoveAt(i);
                    }
                }

                Resources.MergedDictionaries[0].MergedDictionaries.Add(dict);
            }
        }

        void Application_Startup(object sender, StartupEventArgs e)
        {
            GetLanguageDictionary();

            // Acceptance is stored per file version, so a build with a different version shows the
            // EULA again.
            app_version = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).FileVersion.ToString();

            // Looks in HKLM's 32-bit view first, then HKLM, then HKCU. An HKLM match goes through
            // EULA_result, which also copies the version into HKCU; only an HKCU match opens the
            // window without writing.
            object objValue = Registry.GetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\WOW6432Node\\DORMETRO\\" + ProjectInfo.prjName, "eula_accept_version", null);
            if (objValue != null && (string)objValue == app_version)
            {
                EULA_result(true);
            }
            else
            {
                object registryValue = Registry.GetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\DORMETRO\\" + ProjectInfo.prjName, "eula_accept_version", null);
                if (registryValue != null && (string)registryValue == app_version)
                {
                    EULA_result(true);
                }
                else
                {
                    object value = Registry.GetValue("HKEY_CURRENT_USER\\SOFTWARE\\DORMETRO\\" + ProjectInfo.prjName, "eula_accept_version", null);
                    if (value == null || (string)value != app_version)
                    {
                        // Shown without blocking, so startup returns and the app stays alive on
                        // this window until one of its buttons calls eula_result. This local wnd
                        // hides the field of the same name.
                        EULA_Window wnd = new EULA_Window();
                        wnd.Show();
                        wnd.Activate();
                        wnd.Topmost = true;
                        wnd.eula_result = new EULA_Window.deleEULA_result(EULA_result);
                    }
                    else
                    {
                        initApp();
                    }
                }
            }
        }

        /// <summary>
        /// Always starts on screen 0. The reopenOnScreen delegate lets the window ask the app to
        /// rebuild it on another screen.
        /// </summary>
        private void initApp()
        {
            wnd = new DrawingAppMainWindow(0);
            MainWindow = wnd;
            wnd.Show();
            wnd.reopenOnScreen = new DrawingAppMainWindow.dele_reopenOnScreen(ReOpenAppInScreen);        }

        private void EULA_result(bool accept)
        {
            if (accept)
            {
                Registry.SetValue("HKEY_CURRENT_USER\\SOFTWARE\\DORMETRO\\" + ProjectInfo.prjName, "eula_accept_version", app_version);
                initApp();
            }
            else
            {
                // Declining ends the process at once with exit code 110, skipping normal WPF
                // shutdown.
                Environment.Exit(110);
            }
        }

        /// <summary>
        /// The delegate is attached again because every call builds a fresh window that has none.
        /// </summary>
        private void ReOpenAppInScreen(int screenNum)
        {
            wnd.Close();
            wnd = new DrawingAppMainWindow(screenNum);
            MainWindow = wnd;
            wnd.Show();
            wnd.reopenOnScreen = new DrawingAppMainWindow.dele_reopenOnScreen(ReOpenAppInScreen);
        }



        /// <summary>
        /// The handlers are registered before the single-instance check, so failures there are
        /// logged too.
        /// </summary>
        protected override void OnStartup(StartupEventArgs e)
        {
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);
            DispatcherUnhandledException += new DispatcherUnhandledExceptionEventHandler(UnhandledDispatcherException);           
            // A later launch has handed its arguments to the running one (SingleInstanceCallback there) and
            // ends here, before the Startup event opens any window.
            if (!SingleInstanceApplication.ApplicationInstanceManager.CreateSingleInstance("Annotator", SingleInstanceCallback))
            {
                Shutdown();
                return;
            }
            base.OnStartup(e);
        }

        /// <summary>
        /// MainWindow is the EULA window or null until initApp runs, so only the drawing window
        /// gets the launch arguments.
        /// </summary>
        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);
            DrawingAppMainWindow m = MainWindow as DrawingAppMainWindow;
            if (m == null)
                return;
            if (first_Activate)
            {
                // Queued at ApplicationIdle, so AppendArgs runs after the window's pending startup
                // work, not inside this activation.
                Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new Action(() => m.AppendArgs(Environment.GetCommandLineArgs())));
                first_Activate = false;
            }
        }

        private void SingleInstanceCallback(object sender, SingleInstanceApplication.InstanceCallbackEventArgs args)
        {
            // May be called off the UI thread, hence the Dispatcher.Invoke below.
            if (args == null || Dispatcher == null)
                return;

            Action<bool> commandlineAction = (x) =>
            {
                var m = MainWindow as DrawingAppMainWindow;
                if (m == null)
                {
                    // The EULA window, while it is open, comes to the front as before.
                    if (MainWindow != null)
                        MainWindow.Activate();
                    return;
                }

                // The later launch's Environment.GetCommandLineArgs(): the exe's path first, as AppendArgs takes it.
                m.AppendArgs(args.CommandLineArgs);
                m.Activate(x);
            };

            // Runs the action on the UI thread, which owns MainWindow, and blocks until it
            // finishes; true becomes x.
            Dispatcher.Invoke(commandlineAction, true);
        }

        /// <summary>
        /// Creates the shared logger if the window has not yet done so, then writes the exception
        /// at Debug level.
        /// </summary>
        void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            if (DrawingAppMainWindow.myNLog == null)
            {
                DrawingAppMainWindow.myNLog = LogManager.GetLogger("-DrawingAppMainWindow-");
            }
            DrawingAppMainWindow.myNLog.Debug(sender.ToString() + "\n" + e.ExceptionObject.ToString());
        }

        /// <summary>
        /// Handled is left false, so WPF still treats the exception as unhandled after it is
        /// logged.
        /// </summary>
        void UnhandledDispatcherException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            if (DrawingAppMainWindow.myNLog == null)
            {
                DrawingAppMainWindow.myNLog = LogManager.GetLogger("-DrawingAppMainWindow-");
            }
            DrawingAppMainWindow.myNLog.Debug(sender.ToString() + "\n" + e.Exception.ToString());
        }
    }
}
