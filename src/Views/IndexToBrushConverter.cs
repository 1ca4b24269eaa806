/*
 * Turns a label index string into the text "Red" or "Black" by checking it against the NG list of
 * the static GridSingleViewUserControl.ParentVM. Red requires all of the following: a view model
 * with IsNotDiagDisp false, a non-empty C cursor time equal to the A cursor time, and the parsed
 * index present in the NG list for the chosen time. Every other path gives "Black".
 */
using System;
using Dchecker.ViewModels;
using System.Globalization;

namespace Dchecker.Views
{
    /// <summary>
    /// ハイライト表示用のデータ系列色指定コンバーター
    /// </summary>
    public class IndexToBrushConverter :  System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if( null != parameter)
            {
                value = parameter;
            }
            if( value is string && !string.IsNullOrEmpty((string)value) )
            {
                DataViewWindowViewModel vm = GridSingleViewUserControl.ParentVM;
                if( null != vm && !vm.IsNotDiagDisp && !string.IsNullOrEmpty( vm.CursorTimeCString ))
                {
                    int targetInt = -1;
                    if( int.TryParse((string)value, out targetInt)) // 値の確認
                    {
                        bool isDiff = ! vm.CursorTimeAString.Equals( vm.CursorTimeCString);
                        string targetTime = vm.CursorTimeCString;
                        // In ONLINE mode with any NG entries, the first key that NgDataList
                        // enumerates replaces the C cursor time.
                        if ((DataViewWindowViewModel.PMode.ONLINE == vm.ProcMode) && 0 < vm.NgDataList.Count)
                        {
                            targetTime = System.Linq.Enumerable.FirstOrDefault(vm.NgDataList).Key;
                        }
                        System.Collections.Generic.List< int > ngList = null;
                        if( ! vm.NgDataList.ContainsKey( targetTime))
                        {
                            ngList = new System.Collections.Generic.List<int>();
                        }
                        else
                        {
                            ngList = vm.NgDataList[ targetTime];
                        }
                        // With an NG list of 4 and 7 for that time, "7" gives Red and "5" gives
                        // Black; the index is compared as parsed, with no one-based shift.
                        if( isDiff || ! ngList.Contains( targetInt) )
                        {
                            return "Black";
                        }
                        else
                        {
                            return "Red";
                        }
                    }

                }
            }
            return "Black";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new Exception("The method or operation is not implemented.");
        }
    }
}
