/*
 * Picks a fixed WPF brush for a string code so a binding can color an element by that code.
 * Convert reads the bound value, or the converter parameter when one is given, and looks it up by
 * exact string match. A matching code returns its brush, an unknown non-empty string returns
 * White, and anything else returns Transparent. The class holds no state, so each call stands
 * alone, and ConvertBack throws, so the converter only works in one-way bindings.
 */
using System;
using System.Windows.Data;
using System.Globalization;
using System.Windows.Media;

namespace Dchecker.Views
{
    public class SubIdStringToBrushConverter : IValueConverter
    {
        /// <summary>
        /// Returns one of the static brushes from System.Windows.Media.Brushes; targetType and
        /// culture are not read.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Any non-null parameter replaces the bound value, even a non-string one. With
            // ConverterParameter="0x10" the result is LightSalmon whatever the binding supplies;
            // with a numeric parameter the result is Transparent.
            if (parameter != null)
            {
                value = parameter;
            }

            // Null, empty and non-string values skip the table and fall through to Transparent, so
            // White is only returned for strings that are present but not in the table.
            if ((value is string) && !string.IsNullOrEmpty((string)value))
            {
                // The string switch compares ordinally and is case-sensitive: "0x2B" gives
                // LightBlue, but "0x2b" or " 0x2B" with a space falls to White.
                switch ((string)value)
                {
                    case ("0x00"):
                        return Brushes.PaleGreen;

                    case ("0x10"):
                        return Brushes.LightSalmon;
                    case ("0x11"):
                        return Brushes.DarkSalmon;

                    // Within the 0x2_ group the brush alternates on the low hex digit: even digits
                    // such as 0x20 or 0x2A (ten) give LightSkyBlue, and odd ones such as 0x21 or
                    // 0x2B give LightBlue, so neighboring codes are told apart.
                    case ("0x20"):
                        return Brushes.LightSkyBlue;
                    case ("0x21"):
                        return Brushes.LightBlue;
                    case ("0x22"):
                        return Brushes.LightSkyBlue;
                    case ("0x23"):
                        return Brushes.LightBlue;
                    case ("0x24"):
                        return Brushes.LightSkyBlue;
                    case ("0x25"):
                        return Brushes.LightBlue;
                    case ("0x26"):
                        return Brushes.LightSkyBlue;
                    case ("0x27"):
                        return Brushes.LightBlue;
                    case ("0x28"):
                        return Brushes.LightSkyBlue;
                    case ("0x29"):
                        return Brushes.LightBlue;
                    case ("0x2A"):
                        return Brushes.LightSkyBlue;
                    case ("0x2B"):
                        return Brushes.LightBlue;
                    case ("0x2C"):
                        return Brushes.LightSkyBlue;
                    case ("0x2D"):
                        return Brushes.LightBlue;
                    case ("0x2E"):
                        return Brushes.LightSkyBlue;
                    case ("0x2F"):
                        return Brushes.LightBlue;

                    // "0x3*" is matched as a literal string, not as a wildcard. Only that exact
                    // text hits this case, and "0x35" still reaches its own case below and gets
                    // LightPink.
                    case ("0x3*"):
                        return Brushes.Pink;
                    case ("0x30"):
                        return Brushes.Pink;
                    case ("0x31"):
                        return Brushes.LightPink;
                    case ("0x32"):
                        return Brushes.Pink;
                    case ("0x33"):
                        return Brushes.LightPink;
                    case ("0x34"):
                        return Brushes.Pink;
                    case ("0x35"):
                        return Brushes.LightPink;
                    case ("0x36"):
                        return Brushes.Pink;
                    case ("0x37"):
                        return Brushes.LightPink;
                    case ("0x38"):
                        return Brushes.Pink;
                    case ("0x39"):
                        return Brushes.LightPink;
                    case ("0x3A"):
                        return Brushes.Pink;
                    case ("0x3B"):
                        return Brushes.LightPink;
                    case ("0x3C"):
                        return Brushes.Pink;
                    case ("0x3D"):
                        return Brushes.LightPink;
                    case ("0x3E"):
                        return Brushes.Pink;
                    case ("0x3F"):
                        return Brushes.LightPink;

                    // Only 0x40 to 0x42 are listed here, so 0x43 gives White. No 0x8_ or 0x9_
                    // codes appear anywhere in the table.
                    case ("0x40"):
                        return Brushes.Plum;
                    case ("0x41"):
                        return Brushes.Violet;
                    case ("0x42"):
                        return Brushes.Plum;

                    case ("0x50"):
                        return Brushes.YellowGreen;

                    // Even low digits give Wheat and odd ones give Bisque; for example, 0x6C
                    // (twelve) gives Wheat and 0x6D gives Bisque.
                    case ("0x60"):
                        return Brushes.Wheat;
                    case ("0x61"):
                        return Brushes.Bisque;
                    case ("0x62"):
                        return Brushes.Wheat;
                    case ("0x63"):
                        return Brushes.Bisque;
                    case ("0x64"):
                        return Brushes.Wheat;
                    case ("0x65"):
                        return Brushes.Bisque;
                    case ("0x66"):
                        return Brushes.Wheat;
                    case ("0x67"):
                        return Brushes.Bisque;
                    case ("0x68"):
                        return Brushes.Wheat;
                    case ("0x69"):
                        return Brushes.Bisque;
                    case ("0x6A"):
                        return Brushes.Wheat;
                    case ("0x6B"):
                        return Brushes.Bisque;
                    case ("0x6C"):
                        return Brushes.Wheat;
                    case ("0x6D"):
                        return Brushes.Bisque;
                    case ("0x6E"):
                        return Brushes.Wheat;
                    case ("0x6F"):
                        return Brushes.Bisque;

                    // This is the same literal "*" case as 0x3*; its MediumSlateBlue matches the
                    // even-digit brush of the group that follows.
                    case ("0x7*"):
                        return Brushes.MediumSlateBlue;
                    case ("0x70"):
                        return Brushes.MediumSlateBlue;
                    case ("0x71"):
                        return Brushes.MediumPurple;
                    case ("0x72"):
                        return Brushes.MediumSlateBlue;
                    case ("0x73"):
                        return Brushes.MediumPurple;
                    case ("0x74"):
                        return Brushes.MediumSlateBlue;
                    case ("0x75"):
                        return Brushes.MediumPurple;
                    case ("0x76"):
                        return Brushes.MediumSlateBlue;
                    case ("0x77"):
                        return Brushes.MediumPurple;
                    case ("0x78"):
                        return Brushes.MediumSlateBlue;
                    case ("0x79"):
                        return Brushes.MediumPurple;
                    case ("0x7A"):
                        return Brushes.MediumSlateBlue;
                    case ("0x7B"):
                        return Brushes.MediumPurple;
                    case ("0x7C"):
                        return Brushes.MediumSlateBlue;
                    case ("0x7D"):
                        return Brushes.MediumPurple;
                    case ("0x7E"):
                        return Brushes.MediumSlateBlue;
                    case ("0x7F"):
                        return Brushes.MediumPurple;

                    // This group stops at 0xA9, so 0xAA to 0xAF give White.
                    case ("0xA0"):
                        return Brushes.LightYellow;
                    case ("0xA1"):
                        return Brushes.LemonChiffon;
                    case ("0xA2"):
                        return Brushes.LightYellow;
                    case ("0xA3"):
                        return Brushes.LemonChiffon;
                    case ("0xA4"):
                        return Brushes.LightYellow;
                    case ("0xA5"):
                        return Brushes.LemonChiffon;
                    case ("0xA6"):
                        return Brushes.LightYellow;
                    case ("0xA7"):
                        return Brushes.LemonChiffon;
                    case ("0xA8"):
                        return Brushes.LightYellow;
                    case ("0xA9"):
                        return Brushes.LemonChiffon;

                    // These single-digit codes reuse the Wheat and Bisque pair with the same
                    // parity rule as the 0x6_ group: odd 0x03 gives Bisque and even 0x04 gives
                    // Wheat. 0x00 is handled above with PaleGreen, and 0x08 to 0x0F give White.
                    case ("0x01"):
                        return Brushes.Bisque;
                    case ("0x02"):
                        return Brushes.Wheat;
                    case ("0x03"):
                        return Brushes.Bisque;
                    case ("0x04"):
                        return Brushes.Wheat;
                    case ("0x05"):
                        return Brushes.Bisque;
                    case ("0x06"):
                        return Brushes.Wheat;
                    case ("0x07"):
                        return Brushes.Bisque;

                    // Each single letter shares its brush with the first code of a group: P with
                    // 0x00, S with 0x10, T with 0x20 and U with 0x50.
                    case ("P"):
                        return Brushes.PaleGreen;
                    case ("S"):
                        return Brushes.LightSalmon;
                    case ("T"):
                        return Brushes.LightSkyBlue;
                    case ("U"):
                        return Brushes.YellowGreen;

                    // Both markers get the same Orange, which no hex code uses, so they stand
                    // apart from every code color.
                    case ("#FOR"):
                        return Brushes.Orange;
                    case ("#END"):
                        return Brushes.Orange;

                    // This fallback applies to every non-empty string not listed above, including
                    // lowercase variants and codes outside the listed ranges.
                    default:
                        return Brushes.White;
                }
            }
            return Brushes.Transparent;
        }

        /// <summary>
        /// Always throws a plain Exception. A TwoWay or OneWayToSource binding that writes back to
        /// its source through this converter raises it, so the binding must stay one-way.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new Exception("The method or operation is not implemented.");
        }
    }
}
