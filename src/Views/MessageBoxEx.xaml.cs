using System.IO;
using System.Windows;
using System.Windows.Media.Imaging;

namespace Dchecker.Views
{
    /// <summary>
    /// The program's message box: the caller fills TextBlock and sets Button, Image and a preset
    /// Result; a pressed button replaces Result and closes the box.
    /// </summary>
    public partial class MessageBoxEx : Window
    {
        public MessageBoxButton Button { get; set; }
        public MessageBoxImage Image { get; set; }
        public MessageBoxResult Result { get; set; }

        public MessageBoxEx()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (Button == MessageBoxButton.YesNo || Button == MessageBoxButton.YesNoCancel)
            {
                addButton(Properties.Resources.BtnDlgYES, MessageBoxResult.Yes);
                addButton(Properties.Resources.BtnDlgNO, MessageBoxResult.No);
            }
            else
            {
                addButton(Properties.Resources.BtnDlgOK, MessageBoxResult.OK);
            }
            if (Button == MessageBoxButton.OKCancel || Button == MessageBoxButton.YesNoCancel)
            {
                addButton(Properties.Resources.BtnDlgCancel, MessageBoxResult.Cancel);
            }

            System.Drawing.Bitmap bmp = null;
            switch (Image)
            {
                case MessageBoxImage.Error: bmp = Properties.Resources.error; break;
                case MessageBoxImage.Question: bmp = Properties.Resources.question; break;
                case MessageBoxImage.Warning: bmp = Properties.Resources.warning; break;
                case MessageBoxImage.Information: bmp = Properties.Resources.info; break;
            }
            if (bmp != null)
            {
                var stream = new MemoryStream();
                bmp.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
                stream.Position = 0;
                ImageIcon.Source = BitmapFrame.Create(stream, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
            }
        }

        private void addButton(string caption, MessageBoxResult result)
        {
            var button = new System.Windows.Controls.Button { Content = caption, MinWidth = 80, Margin = new Thickness(4) };
            button.Click += (s, e) => { Result = result; Close(); };
            ButtonPanel.Children.Add(button);
        }
    }
}
