using System;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;

using System.Windows.Controls;
using Dchecker.ViewModels;
using Dchecker.Models;
using System.Windows.Threading;
using Dchecker.Properties;



namespace Dchecker.Views
{
    /// <summary>
    /// MainWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class MainWindow : Window
    {
        private MainWindowViewModel vm = null;
        private DataProcModel dataProc = DataProcModel.GetInstance();
        private string lastOldDcheckerDataPath = "";
        
        public MainWindow()
        {
            this.InitializeComponent();
            this.vm = this.DataContext as MainWindowViewModel;
            ContentRendered += (sender, e) => vm.Initialize();

            this.MouseLeftButtonDown += (sender, e) =>
                                 {
                                     this.DragMove();
                                 };
            
            string prefix = "";
#if DEBUG
            prefix = "_d";
#endif
            Version ver = Assembly.GetExecutingAssembly().GetName().Version;
            labelVersion.Content += " " + ver + prefix;

            checkSSPerson();
        }

        private void checkSSPerson()
        {
            bool enabled = true;
            string message = "";
            //SSPersonの設定がなければ、ボタン類無効
            SystemSettings settings = FileIO.GetInstance().SysSettings.Clone();
            if ( string.IsNullOrEmpty(settings.SSPerson) || string.IsNullOrEmpty(settings.SSName)) {
                message = Properties.Resources.DlgMsg008;
                enabled = false;
            }
            Button1.IsEnabled = enabled;
            Button2.IsEnabled = enabled;
            Button3.IsEnabled = enabled;
            Button35.IsEnabled = enabled;
            Button4.IsEnabled = enabled;
            this.vm.ErrorMessage = message;
        }

        private void checkDiskSpace()
        {
            bool enabled = true;
            string message = "";
            //ディスク残量が少なければ、ボタン類無効
            if ( FileIO.GetCurrentDriveFreeSpace() < 1024) {
                message = Properties.Resources.DlgMsg020;
                enabled = false;
            }
            if (Button1.IsEnabled) {
                Button1.IsEnabled = enabled;
            }
            if (Button2.IsEnabled) {
                Button2.IsEnabled = true;//状態表示用
            }
            if (Button3.IsEnabled) {
                Button3.IsEnabled = enabled;
            }
            if (Button35.IsEnabled) {
                Button35.IsEnabled = enabled;
            }
            if (Button4.IsEnabled) {
                Button4.IsEnabled = enabled;
            }
            if (string.IsNullOrEmpty( this.vm.ErrorMessage)) {
                this.vm.ErrorMessage = message;
            }
        }

        #region イベントハンドラ
        private void ButtonExit_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            if (this.IsActive == false) return;
            MessageBoxEx dlg = new MessageBoxEx
            {
                TextBlock = { Inlines = { Properties.Resources.DlgMsg001 }},
                Owner = Window.GetWindow(this),
                WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner,
                Button = MessageBoxButton.OKCancel, Image = MessageBoxImage.Question, Result = MessageBoxResult.No
            };
            dlg.ShowDialog();
            if (dlg.Result != MessageBoxResult.OK) {
                e.Cancel = true;
                return;
            }

            dataProc.Dispose();
        }

        private void Button1_Click(object sender, RoutedEventArgs e)
        {
            CustomerInfoWindow win = new CustomerInfoWindow();
            CustomerInfoWindowViewModel vm = win.DataContext as CustomerInfoWindowViewModel;
            vm.EnableRecOnlyFunction = true;
            win.Owner = System.Windows.Window.GetWindow(this);
            win.ShowDialog();
        }

        private void Button2_Click(object sender, RoutedEventArgs e)
        {
            CustomerDataSelectWindow win = new CustomerDataSelectWindow();
            win.Owner = System.Windows.Window.GetWindow(this);
            win.ShowDialog();
        }

        private void Button3_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.FolderBrowserDialog dlg = new System.Windows.Forms.FolderBrowserDialog();
            dlg.Description = Dchecker.Properties.Resources.DlgMsg012;
            dlg.ShowNewFolderButton = false;
            DirectoryInfo info = new DirectoryInfo(Directory.GetCurrentDirectory());
            if (Directory.Exists(lastOldDcheckerDataPath) == true) {
                dlg.SelectedPath = lastOldDcheckerDataPath;
            }
            else {
                dlg.SelectedPath = info.Parent.FullName;
            }
            System.Windows.Forms.DialogResult result = dlg.ShowDialog();
            lastOldDcheckerDataPath = dlg.SelectedPath;
            if (result != System.Windows.Forms.DialogResult.OK) return;
            //フォルダ内にcustomer.txtが存在するかチェック
            if (System.IO.File.Exists( dlg.SelectedPath + @"\customer.txt") == false) {
                MessageBoxEx dlg1 = new MessageBoxEx
                {
                    TextBlock = { Inlines = { Properties.Resources.DlgMsg012 } },
                    Owner = Window.GetWindow(this),
                    WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner,
                    Button = MessageBoxButton.OK, Image = MessageBoxImage.Asterisk, Result = MessageBoxResult.OK
                };
                dlg1.ShowDialog();
            }
            else {
                bool? ret = FileIO.GetInstance().ImportOldDcheckerData(dlg.SelectedPath, this, "shift_jis", false);
                MessageBoxEx dlg2 = new MessageBoxEx();
                if (ret == false) {
                    dlg2.TextBlock.Inlines.Add(Dchecker.Properties.Resources.DlgMsg018);
                }
                else if (ret == null) {
                    dlg2.TextBlock.Inlines.Add(Dchecker.Properties.Resources.DlgMsg017);
                }
                dlg2.Owner = Window.GetWindow(this);
                dlg2.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
                dlg2.Button = MessageBoxButton.OK;
                dlg2.Image = MessageBoxImage.Asterisk;
                dlg2.Result = MessageBoxResult.OK;
                if (ret != true) {
                    dlg2.ShowDialog();
                }
                Mouse.OverrideCursor = null;
            }
        }

        private void Button35_Click(object sender, RoutedEventArgs e)
        {
            string path = "";
            Microsoft.Win32.OpenFileDialog dlg1 = new Microsoft.Win32.OpenFileDialog();
            dlg1.InitialDirectory = System.Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory); 
            dlg1.FilterIndex = 0;
            dlg1.Filter = "tgz file(.tgz)|*.tgz|All Files (*.*)|*.*";
            if (dlg1.ShowDialog() == true) { path = dlg1.FileName; }
            else { return; }
            
            Mouse.OverrideCursor = Cursors.Wait;
            string decompDir = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
            decompDir = decompDir + @"\" + Path.GetFileNameWithoutExtension(path);
            bool? ret = FileIO.TgzDecompress(path, decompDir, this, "", true, false);
            Mouse.OverrideCursor = null;
            if (ret == null) {
                MessageBoxEx dlg2 = new MessageBoxEx
                {
                    TextBlock = { Inlines = { Properties.Resources.DlgMsg017 } },
                    Owner = Window.GetWindow(this),
                    WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner,
                    Button = MessageBoxButton.OK, Image = MessageBoxImage.Asterisk, Result = MessageBoxResult.OK
                };
                dlg2.ShowDialog();
            }
            else if (ret == false) {
                MessageBoxEx dlg3 = new MessageBoxEx
                {
                    TextBlock = { Inlines = { Properties.Resources.DlgMsg018 } },
                    Owner = Window.GetWindow(this),
                    WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner,
                    Button = MessageBoxButton.OK, Image = MessageBoxImage.Asterisk, Result = MessageBoxResult.OK
                };
                dlg3.ShowDialog();
            }
        }

        private void Button4_Click(object sender, RoutedEventArgs e)
        {
            CustomerInfoWindow win = new CustomerInfoWindow();
            CustomerInfoWindowViewModel vm = win.DataContext as CustomerInfoWindowViewModel;
            vm.EnableRecOnlyFunction = false;
            win.Owner = System.Windows.Window.GetWindow(this);
            win.ShowDialog();
        }

        private void Button5_Click(object sender, RoutedEventArgs e)
        {
            OptionsWindow win = new OptionsWindow();
            OptionsWindowViewModel vm = win.DataContext as OptionsWindowViewModel;
            vm.IsNormalMode = true;
            win.Owner = System.Windows.Window.GetWindow(this);
            win.ShowDialog();
            checkSSPerson();    //編集から戻ったときに入っていたら有効にする
        }
        #endregion

        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key) {
                case Key.F1:
                    if (Button1.IsEnabled == false) return;
                    Button1.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
                    break;
                case Key.F2:
                    if (Button2.IsEnabled == false) return;
                    Button2.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
                    break;
                case Key.F3:
                    if (Button3.IsEnabled == false) return;
                    Button3.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
                    break;
                case Key.F4:
                    if (Button35.IsEnabled == false) return;
                    Button35.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
                    break;
                case Key.F5:
                    if (Button4.IsEnabled == false) return;
                    Button4.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
                    break;
                case Key.F6:
                    if (Button5.IsEnabled == false) return;
                    Button5.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
                    break;
                case Key.F12:
                    if (ButtonExit.IsEnabled == false) return;
                    ButtonExit.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
                    break;

                default:
                    break;
            }
        }

        public static void PrintScreen(Window parent, Control target)
        {
            var dpiSize = GetDpiScaleFactor(target);

            using (var graphics = System.Drawing.Graphics.FromHwnd(((HwndSource)PresentationSource.FromVisual(target)).Handle)) {
                //フレームのサイズとDchackerトップのサイズ差を差引く必要あり
                int width = (int)(target.ActualWidth - SystemParameters.ResizeFrameVerticalBorderWidth * 2);
                int height = (int)(target.ActualHeight - SystemParameters.WindowCaptionHeight - SystemParameters.ResizeFrameHorizontalBorderHeight * 2);
                int imgWidth = (int)(width * dpiSize.X);
                height = (int)(height * dpiSize.Y);
                var screenshot = new RenderTargetBitmap(
                    imgWidth,
                    height,
                    graphics.DpiX,
                    graphics.DpiY,
                    PixelFormats.Pbgra32
                );
                screenshot.Render(target); 
                MessageBoxEx dlg = new MessageBoxEx
                {
                    TextBlock = { Inlines = { Properties.Resources.DlgMsg006 } },
                    Owner = parent,
                    WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner,
                    Button = MessageBoxButton.OKCancel, Image = MessageBoxImage.Question, Result = MessageBoxResult.No
                };
                dlg.ShowDialog();
                if (dlg.Result != MessageBoxResult.OK) {
                    return;
                }
                string path = @"c:\temp\Dchecker_screen.jpg";
                Microsoft.Win32.SaveFileDialog dlg1 = new Microsoft.Win32.SaveFileDialog();
                dlg1.InitialDirectory = System.Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
                dlg1.FileName = "Dchecker_screen.jpg";
                dlg1.FilterIndex = 0;
                dlg1.Filter = "Jpeg file(.jpg)|*.jpg|All Files (*.*)|*.*";
                if (dlg1.ShowDialog() == true) { path = dlg1.FileName; }
                else { return; }

                JpegBitmapEncoder encoder = new JpegBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(screenshot));
                using (var fs = File.Open(path, System.IO.FileMode.Create)) {
                    encoder.Save(fs);
                }
            }
        }

        public static Point GetDpiScaleFactor(Visual visual)
        {
            var source = PresentationSource.FromVisual(visual);
            if (source == null || source.CompositionTarget == null)
                return new Point(1, 1);   //scale on that dimension

            return new Point(source.CompositionTarget.TransformToDevice.M11, source.CompositionTarget.TransformToDevice.M22);
        }

        public static void WriteCSV(Window parent, string custId, string dataKey)
        {
            //保存するCSVファイルのパス
            string fileSource = custId + "_" + dataKey + ".csv";
            string filePath = @"c:\temp\" + fileSource;
            Microsoft.Win32.SaveFileDialog dlg1 = new Microsoft.Win32.SaveFileDialog();
            dlg1.InitialDirectory = System.Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
            dlg1.FileName = fileSource;
            dlg1.FilterIndex = 0;
            dlg1.Filter = "csv file(.csv)|*.csv|All Files (*.*)|*.*";
            if (dlg1.ShowDialog() == true) { filePath = dlg1.FileName; }
            else { return; }

            //書き出し実行
            Mouse.OverrideCursor = Cursors.Wait;
            ProgressBarWindow dlg = new ProgressBarWindow(Properties.Resources.LblProcessing, () =>
            {
                Dchecker.Models.DataProcModel.GetInstance().WriteCsvFile(custId, dataKey, filePath);
            })
            {
                Owner = parent,
                WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner
            };
            dlg.ShowDialog();
            Mouse.OverrideCursor = null;
        }
    }
}
