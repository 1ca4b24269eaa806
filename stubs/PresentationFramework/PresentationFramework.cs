// Stand-in for WPF's PresentationFramework, which Mono does not have. The program builds against the
// real WPF; only the tests, which run the models and the logger under Mono, load this assembly. It
// holds the WPF types those classes name (CommModelBase keeps a CommLogViewer window, the options
// view model converts through an IValueConverter), so they load; nothing is shown.
namespace System.Windows
{
    public class Window
    {
        public string Title { get; set; }

        public void Show() { }

        public void Close() { }
    }
}

namespace System.Windows.Controls
{
    public class ListBox { }
}

namespace System.Windows.Data
{
    public interface IValueConverter
    {
        object Convert(object value, Type targetType, object parameter, Globalization.CultureInfo culture);

        object ConvertBack(object value, Type targetType, object parameter, Globalization.CultureInfo culture);
    }
}
