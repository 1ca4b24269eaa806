/*
 * Extends the text column with alignment and maximum-length settings that are copied onto each
 * cell's elements as the grid creates them. Display cells get a TextBlock aligned by both
 * properties. Edit cells get a TextBox whose text alignment is derived from the horizontal
 * setting, plus the vertical setting and the length limit. The properties are dependency
 * properties with no change callbacks, so their values are read only when an element is generated.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Dchecker.Views
{
    /// <summary>
    /// DataGridTextColumnEx.xaml の相互作用ロジック
    /// v4.0 对応(XAML无し，已修改成代码文件)
    /// </summary>
    public class DataGridTextColumnEx : DataGridTextColumn
    {
        //新加入版本，拓展类实现属性
        public HorizontalAlignment HorizontalAlignment
        {
            get { return (HorizontalAlignment)GetValue(HorizontalAlignmentProperty); }
            set { SetValue(HorizontalAlignmentProperty, value); }
        }

        /// <summary>
        /// With the default Left, display text sits at the cell's left edge and editing text is
        /// left-aligned unless a column definition sets something else.
        /// </summary>
        public static readonly DependencyProperty HorizontalAlignmentProperty
            = DependencyProperty.Register("HorizontalAlignment",
                                          typeof(HorizontalAlignment),
                                          typeof(DataGridTextColumnEx),
                                          new UIPropertyMetadata(HorizontalAlignment.Left));

        public VerticalAlignment VerticalAlignment
        {
            get { return (VerticalAlignment)GetValue(VerticalAlignmentProperty); }
            set { SetValue(VerticalAlignmentProperty, value); }
        }

        public static readonly DependencyProperty VerticalAlignmentProperty
            = DependencyProperty.Register("VerticalAlignment",
                                          typeof(VerticalAlignment),
                                          typeof(DataGridTextColumnEx),
                                          new UIPropertyMetadata(VerticalAlignment.Center));

        /// <summary>
        /// The default 0 is passed straight to TextBox.MaxLength, where 0 means no length limit.
        /// </summary>
        public static readonly DependencyProperty MaxLengthProperty
            = DependencyProperty.Register("MaxLength",
                                          typeof(int),
                                          typeof(DataGridTextColumnEx),
                                          new UIPropertyMetadata(0));

        public int MaxLength
        {
            get { return (int)GetValue(MaxLengthProperty); }
            set { SetValue(MaxLengthProperty, value); }
        }



        public DataGridTextColumnEx() : base()
        {
        }


        /// <summary>
        /// The base text column builds a TextBlock for display cells, and the cast relies on that.
        /// Alignment is set on the element itself, which places the whole block inside the cell.
        /// </summary>
        protected override FrameworkElement GenerateElement(DataGridCell cell, Object dataItem)
        {
            TextBlock txt = (TextBlock)(base.GenerateElement(cell, dataItem));
            txt.HorizontalAlignment = this.HorizontalAlignment;
            txt.VerticalAlignment = this.VerticalAlignment;
            return txt;
        }

        protected override FrameworkElement GenerateEditingElement(DataGridCell cell, Object dataItem)
        {
            TextBox txt = (TextBox)(base.GenerateEditingElement(cell, dataItem));
            // A TextBox fills its cell, so horizontal placement is expressed as text alignment
            // inside the box instead of element alignment.
            txt.TextAlignment = GetTextAlignment();
            txt.VerticalAlignment = this.VerticalAlignment;
            txt.MaxLength = MaxLength;
            return txt;
        }


        private TextAlignment GetTextAlignment()
        {
            switch (this.HorizontalAlignment)
            {
                case HorizontalAlignment.Left:
                    return TextAlignment.Left;
                case HorizontalAlignment.Right:
                    return TextAlignment.Right;
                case HorizontalAlignment.Center:
                    return TextAlignment.Center;
                case HorizontalAlignment.Stretch:
                    // Stretch has no direct text equivalent and is mapped to Justify, so a
                    // stretched column shows justified text while editing.
                    return TextAlignment.Justify;
                default:
                    throw new ArgumentOutOfRangeException("HorizontalAlignment");
            }
        }
    }
}
