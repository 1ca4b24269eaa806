/*
 * Startup sets Livet's UI dispatcher, then either opens only the label-definition window when the
 * first argument is "LabelLibrary", or uses a named mutex so a second ordinary launch shuts down
 * instead of opening another main window.
 */
using System.Windows;
using Livet;

namespace Dchecker
{
    /// <summary>
    /// App.xaml の相互作用ロジック
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Static, so the mutex stays referenced while the app runs.
        /// </summary>
        private static System.Threading.Mutex _mutex;

        void Application_Startup(object sender, StartupEventArgs e)
        {

            Livet.DispatcherHelper.UIDispatcher = this.Dispatcher;

            // The label-library tool is a program of its own, started with this argument.
            if (e.Args.Length > 0 && e.Args[0] == "LabelLibrary")
            {
                new Views.LabelDefineSelectWindow().Show();
                return;
            }


            _mutex = new System.Threading.Mutex(false, "Dchecker-{05b8d48f-37c9-44e8-b8d7-8e712b96a69e}");


            // A zero timeout tests without waiting; false means another process already owns the
            // mutex.
            if (!_mutex.WaitOne(0, false))
            {
                _mutex.Close();
                _mutex = null;
                Shutdown();
                return;
            }

            var mainwindow = new Views.MainWindow();
            mainwindow.Show();
        }
    }
}
