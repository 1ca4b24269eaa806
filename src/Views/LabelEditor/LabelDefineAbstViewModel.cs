/*
 * Abstract Livet view model base whose constructor sets a fixed version text that label editor
 * view models inherit.
 */
using Dchecker.Properties;

namespace Dchecker.Views.LabelEditor
{
    public abstract class LabelDefineAbstViewModel : Livet.ViewModel
    {
        public string VersionString { get; set; }

        public LabelDefineAbstViewModel()
            : base()
        {
            // Hard-coded literal, not read from the assembly, so it changes only when this line is
            // edited.
            VersionString = "Ver.2.3.1.0";  //!< 本プログラムバージョン
        }
    }
}
