// Stand-in for WPF's PresentationFramework, which Mono does not have. The program builds against the
// real WPF; only the tests, which run the models and the logger under Mono, load this assembly. It
// holds the WPF types those classes' fields name (CommModelBase keeps a CommLogViewer window), so
// they load; nothing is shown.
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
