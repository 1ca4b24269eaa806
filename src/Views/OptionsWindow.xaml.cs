/*
 * Holds a value converter that maps graph time range values to radio button indices, plus the
 * code-behind for an options dialog. The window takes its view model from DataContext, defers the
 * view model's Initialize until the window is first rendered, fills the day, hour and minute combo
 * boxes, and mirrors the log viewer's state in a check box. Cancel asks for confirmation when
 * there are unsaved changes and restores the saved locale. Save closes the window only when
 * SaveSettings returns non-null. Import either packs resource folders into zip files on the
 * desktop or extracts a chosen zip into the startup folder.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Dchecker.ViewModels;
using Dchecker.Models;
using Dchecker.Properties;
using System.IO.Ports;
using System.Windows.Resources;
using System.IO.Packaging;
using System.Globalization;
using Microsoft.Win32;
using System.IO;

namespace Dchecker.Views
{
    /// <summary>
    /// Maps the four graph time range values 10, 20, 30 and 60 to indices 0 to 3, and maps those
    /// indices back.
    /// </summary>
    public class GraphTimeRangeConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // プロパティの値(ミリ秒を想定)をラジオボタンの選択番号に変換
            int v = (int)(double)value;
            // Any value outside the four gives -1; for example, 45 returns -1.
            int ret = -1;
            switch (v)
            {
                case 10:
                    ret = 0;
                    break;
                case 20:
                    ret = 1;
                    break;
                case 30:
                    ret = 2;
                    break;
                case 60:
                    ret = 3;
                    break;
            }
            return ret;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Starts at 10 so that an index outside 0 to 3 still yields 10; the incoming value
            // must be a boxed int.
            double ret = 10;
            // ラジオボタン選択値番号をプロパティ値(ミリ秒)に変換
            switch ((int)value)
            {
                case 0:
                    ret = 10;
                    break;
                case 1:
                    ret = 20;
                    break;
                case 2:
                    ret = 30;
                    break;
                case 3:
                    ret = 60;
                    break;
            }
            return ret;
        }
    }
    /// <summary>
    /// OptionsWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class OptionsWindow : Window
    {
        /// <summary>
        /// Set from DataContext with "as", so it is null if the DataContext is another type, and
        /// every handler that uses vm then throws NullReferenceException.
        /// </summary>
        private OptionsWindowViewModel vm;
        public OptionsWindow()
        {
            InitializeComponent();

            // ViewModelへのアクセス容易のための参照
            this.vm = this.DataContext as OptionsWindowViewModel;
            // The lambda reads vm when ContentRendered fires, so Initialize runs after the
            // window's first render rather than during construction.
            ContentRendered += (sender, e) => vm.Initialize();

            // サンプリング周期、DD、HH、MMコンボボックス項目構成（99日、23時間、59分まで） 
            for (int i = 0; i < 100; i++)
            {
                // The "00" format pads to two digits, so 5 becomes "05"; each item's index equals
                // its number, so SelectedIndex is the count itself.
                ComboBoxSampDD.Items.Add(i.ToString("00"));
            }
            ComboBoxSampDD.SelectedIndex = 0;
            for (int i = 0; i < 24; i++)
            {
                ComboBoxSampHH.Items.Add(i.ToString("00"));
            }
            ComboBoxSampHH.SelectedIndex = 0;
            for (int i = 0; i < 60; i++)
            {
                ComboBoxSampMM.Items.Add(i.ToString("00"));
            }
            ComboBoxSampMM.SelectedIndex = 0;
            // Reads the log viewer state once, at construction; later changes made outside this
            // window are not reflected here.
            CheckBoxLogViewer.IsChecked = DataProcModel.GetInstance().IsShowingLogViewer();
        }

        void buttonCancel_Click(object sender, RoutedEventArgs e)
        {
            // Only unsaved changes trigger the prompt. Result is preset to No, so closing the
            // dialog any way other than OK keeps the options window open.
            if (vm.IsChanged() == true)
            {
                var dlg = new MessageBoxEx();
                dlg.TextBlock.Inlines.Add(Dchecker.Properties.Resources.DlgMsg002); //'キャンセル'ボタン押下時：保存してないならば再確認
                dlg.Owner = System.Windows.Window.GetWindow(this);
                dlg.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                dlg.Button = MessageBoxButton.OKCancel;
                dlg.Image = MessageBoxImage.Question;
                dlg.Result = MessageBoxResult.No;
                dlg.ShowDialog();
                if (dlg.Result != MessageBoxResult.OK) return;

                // Only LocaleString is copied back from a clone of the stored settings, so the
                // view model's locale returns to its saved value before the window closes.
                SystemSettings backup = FileIO.GetInstance().SysSettings.Clone();
                vm.LocaleString = backup.LocaleString;
            }
            Close();
        }

        void buttonSave_Click(object sender, RoutedEventArgs e)
        {
            // A null result means the settings were not saved, and the window stays open after the
            // message.
            if (vm.SaveSettings(true) == null)
            {
                var dlg = new MessageBoxEx();
                dlg.TextBlock.Inlines.Add(Dchecker.Properties.Resources.DlgMsg016); //ｻﾝﾌﾟﾘﾝｸﾞ周期が0.05sec未満です。
                dlg.Owner = System.Windows.Window.GetWindow(this);
                dlg.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                dlg.Button = MessageBoxButton.OK;
                dlg.Image = MessageBoxImage.Hand;
                dlg.Result = MessageBoxResult.OK;
                dlg.ShowDialog();
                return;
            }
            Close();
        }

        void buttonImport_Click(object sender, RoutedEventArgs e)
        {
            // Holding both Left Shift and Right Ctrl while clicking switches from import to
            // resource packing.
            if (Keyboard.IsKeyDown(Key.LeftShift) && Keyboard.IsKeyDown(Key.RightCtrl))
            {
                #region リソース圧縮モード
                string[] dirs = Directory.GetDirectories(System.Windows.Forms.Application.StartupPath);
                foreach (string str in dirs)
                {
                    // An ArgumentException raised for one folder is ignored, so the loop goes on
                    // with the next folder.
                    try
                    {
                        DirectoryInfo info = new DirectoryInfo(str);
                        // A folder qualifies when it holds a file named after the executable plus
                        // ".resources.dll". For example, a folder "en" is compressed to "en.zip"
                        // on the desktop.
                        if (info.GetFiles(Path.GetFileNameWithoutExtension(System.Windows.Forms.Application.ExecutablePath) + ".resources.dll").Length > 0)
                        {
                            string sourceDir = info.FullName;
                            string archivePath = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
                            archivePath = archivePath + "\\" + Path.GetFileName(sourceDir) + ".zip";
                            FileIO.Compress(sourceDir, archivePath, this, "Dchecker3_resources");
                        }
                    }
                    catch (System.ArgumentException)
                    {
                        //NOP:無視
                    }
                }

                #endregion リソース圧縮モード
            }
            else
            {
                #region インポートモード

                string fileName = "";
                var dlg = new OpenFileDialog();
                dlg.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
                dlg.FilterIndex = 0;
                dlg.Filter = "zip file(.zip)|*.zip|All Files (*.*)|*.*";

                if (dlg.ShowDialog() == true)
                {
                    fileName = dlg.FileName;
                    bool? ret = false;
                    //OpenFileDialogを終了後つぎのコードを実行させないとスレッド不整合発生
                    Mouse.OverrideCursor = Cursors.Wait;
                    string wpath = System.Windows.Forms.Application.StartupPath;
                    string dstLanguageCode;
                    // The result has three states: null and false each lead to a different message
                    // below, and true shows nothing.
                    ret = FileIO.ZipDecompress(fileName, wpath, this, "Dchecker3_resources", out dstLanguageCode, true, false);
                    Mouse.OverrideCursor = null;

                    if (ret == null)
                    {
                        var window = new MessageBoxEx();
                        window.TextBlock.Inlines.Add(Dchecker.Properties.Resources.DlgMsg017); //Zipファイルが崩れている可能性があります。
                        window.Owner = System.Windows.Window.GetWindow(this);
                        window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                        window.Button = MessageBoxButton.OK;
                        window.Image = MessageBoxImage.Asterisk;
                        window.Result = MessageBoxResult.OK;
                        window.ShowDialog();
                    }
                    else if (ret == false)
                    {
                        var window = new MessageBoxEx();
                        window.TextBlock.Inlines.Add(Dchecker.Properties.Resources.DlgMsg018); //ZIPファイル内にリソースファイルがありませんでした。
                        window.Owner = System.Windows.Window.GetWindow(this);
                        window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                        window.Button = MessageBoxButton.OK;
                        window.Image = MessageBoxImage.Asterisk;
                        window.Result = MessageBoxResult.OK;
                        window.ShowDialog();
                    }
                }
                // Resets the cursor on every import path, including when the file dialog was
                // cancelled.
                Mouse.OverrideCursor = null;

                #endregion インポートモード
            }
        }

        private void Window_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // PreviewKeyDown tunnels, so the window sees these keys before the focused control
            // does. Raising Click on an enabled button runs the same handler as a mouse click.
            switch (e.Key)
            {
                case Key.Escape:
                    if (buttonCancel.IsEnabled == true)
                    {
                        buttonCancel.RaiseEvent(new RoutedEventArgs(System.Windows.Controls.Button.ClickEvent));
                    }
                    break;
                case Key.F1:
                    if (buttonSave.IsEnabled == true)
                    {
                        buttonSave.RaiseEvent(new RoutedEventArgs(System.Windows.Controls.Button.ClickEvent));
                    }
                    break;
            }
        }

        private void CheckBoxLogViewer_Click(object sender, RoutedEventArgs e)
        {
            DataProcModel dataProc = DataProcModel.GetInstance();
            // The viewer is shown only when the box is checked and the viewer is not already
            // showing. Every other case, including checked while already showing, goes to
            // CloseLogViewer.
            if (CheckBoxLogViewer.IsChecked == true && dataProc.IsShowingLogViewer() == false)
            {
                dataProc.ShowLogViewer();
            }
            else
            {
                dataProc.CloseLogViewer();
            }
        }
    }
}
