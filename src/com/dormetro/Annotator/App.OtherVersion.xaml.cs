/*
 * Creates the main window once the single-instance check passes, hands it the launch arguments on
 * first activation, and forwards arguments from later launches to it on the UI thread. Unhandled
 * exceptions are reported in a message box.
 */
using System;
using System.Windows;

namespace com.dormetro.Annotator
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Cleared after the first OnActivated so the launch arguments are appended only once.
        /// </summary>
        bool first_Activate = true;
        void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            MessageBox.Show($"{sender}\n{e.ExceptionObject}");
        }
        protected override void OnStartup(StartupEventArgs e)
        {
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
            // On false, base.OnStartup is skipped, so the Startup event wired in XAML never fires
            // and no window is created; this later launch has handed on its arguments and ends.
            if (!SingleInstanceApplication.ApplicationInstanceManager.CreateSingleInstance("com.dormetro.Annotator", SingleInstanceCallback))
            {
                Shutdown();
                return;
            }

            base.OnStartup(e);
        }
        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);
            MainWindow m = MainWindow as MainWindow;
            if (m == null)
                return;
            if (first_Activate)
            {
                // GetCommandLineArgs includes the executable path as its first element, unlike
                // e.Args.
                m.AppendArgs(Environment.GetCommandLineArgs());
                first_Activate = false;
                return;
            }
        }
        private void SingleInstanceCallback(object sender, SingleInstanceApplication.InstanceCallbackEventArgs args)
        {
            if (args == null || Dispatcher == null)
                return;

            Action<bool> commandlineAction = (x) =>
            {
                var m = MainWindow as MainWindow;
                if (m == null)
                    return;

                m.AppendArgs(args.CommandLineArgs);
                m.Activate(x);
            };

            // Runs the action on the UI thread, which owns MainWindow, and blocks until it
            // finishes; true becomes x.
            Dispatcher.Invoke(commandlineAction, true);

            return;
        }

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            MainWindow mainWindow = new MainWindow();

            // Only exactly one argument is treated as a file to open; zero or several are ignored
            // here.
            if (e.Args.Length == 1)
            {
                mainWindow.Open_IWA_File(e.Args[0]);
            }

            mainWindow.Show();
        }
    }
}
