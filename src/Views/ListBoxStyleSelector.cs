/*
 * Gives each list item a background brush chosen by the item's position in its list, plus black or
 * white text depending on how bright that brush is. The new style is based on BaseStyle, so the
 * base style's other setters still apply.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Dchecker.Views
{
    /// <summary>
    /// カスタマイズComboBoxのスタイルSelector
    /// </summary>
    public class ListBoxStyleSelector : StyleSelector
    {
        /// <summary>
        /// Windowに指定したリソースのスタイルを取得/設定する
        /// </summary>
        public Style BaseStyle { get; set; }
        
        public override System.Windows.Style SelectStyle(object item, System.Windows.DependencyObject container)
        {
            var listBox = ItemsControl.ItemsControlFromItemContainer(container);
            // Items are read as strings. A null or empty item gets index -1 instead of a position,
            // and the converter receives that number as a string.
            int index = string.IsNullOrEmpty((string)item) ? -1 : listBox.Items.IndexOf(item);
            var converter = new NumStringToBrushConverter();
            var brush = converter.Convert(null, null, index.ToString(), null) as Brush;
            var brushSolidColor = (SolidColorBrush)brush;

            // The sum of the color channels decides the text color. R 255, G 255, B 0 sums to 510,
            // which is above 480, so the text is black; darker colors get white text.
            Brush brush2 = (brushSolidColor.Color.R + brushSolidColor.Color.G + brushSolidColor.Color.B)
                            > 480 ? 
                            Brushes.Black : Brushes.White;

            Style s = new Style(typeof(ListBoxItem), BaseStyle)
            {
              Setters =
              {
                new Setter(Control.BackgroundProperty, brush),
                new Setter(Control.ForegroundProperty, brush2),
              }
            };
            return s;
        }
    }
}
