/*
 * Maps a numeric string to one of sixteen fixed brushes for data series colours, with a non-null
 * parameter overriding the bound value. Non-string or empty input gives Transparent, and so do
 * numbers outside 0 to 15, such as -1.
 */
using System;
using System.Windows.Media;
using System.Windows.Data;
using Dchecker.ViewModels;

namespace Dchecker.Views {
    /// <summary>
    /// グラフ用のデータ系列色指定コンバーター
    /// </summary>
    public class NumStringToBrushConverter : IValueConverter {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            if (parameter != null) {
                value = parameter;
            }
            if (value is string && !string.IsNullOrEmpty((string)value)) {
                int index = -1;
                // A failed parse sets index to 0, so non-numeric text such as "ab" gets DarkBlue
                // rather than Transparent. Padded text like " 3" parses to 3, giving OrangeRed.
                int.TryParse((string)value, out index);
                switch (index) {
                    case 0: return Brushes.DarkBlue;
                    case 1: return Brushes.Red;
                    case 2: return Brushes.DarkGreen;
                    case 3: return Brushes.OrangeRed;
                    case 4: return Brushes.RoyalBlue;
                    case 5: return Brushes.Firebrick;
                    case 6: return Brushes.MediumSeaGreen;
                    case 7: return Brushes.BlueViolet;
                    case 8: return Brushes.Magenta;
                    case 9: return Brushes.Olive;
                    case 10: return Brushes.Goldenrod;
                    case 11: return Brushes.LightSkyBlue;
                    case 12: return Brushes.HotPink;
                    case 13: return Brushes.Indigo;
                    case 14: return Brushes.SlateGray;
                    case 15: return Brushes.LimeGreen;
                    default: return Brushes.Transparent;
                }
            }

            return Brushes.Transparent;
        }

        /// <summary>
        /// Conversion is one way only; a two-way binding through this converter throws here.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            throw new Exception("The method or operation is not implemented.");
        }
    }
}
