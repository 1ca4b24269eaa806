using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Dchecker.Models;

namespace Dchecker.Views
{
    /// <summary>
    /// The cultures the program's texts (Properties.Resources) come in, and the switch between them.
    /// </summary>
    public static class CultureResources
    {
        /// <summary>
        /// The program's locale culture names that it has texts for: the neutral resources (English,
        /// en-US) and each one whose folder beside the program holds Dchecker.resources.dll.
        /// </summary>
        public static List<CultureInfo> SupportedCultures
        {
            get
            {
                string neutral = FileIO.GetLocStringFromLocaleIdent(LocaleIdent.En);
                string home = AppDomain.CurrentDomain.BaseDirectory;
                return Enum.GetValues(typeof(LocaleIdent)).Cast<LocaleIdent>()
                    .Select(FileIO.GetLocStringFromLocaleIdent).Distinct()
                    .Where(name => name == neutral || (name != "" && File.Exists(Path.Combine(home, name, "Dchecker.resources.dll"))))
                    .Select(name => new CultureInfo(name)).ToList();
            }
        }

        /// <summary>
        /// Texts read from Properties.Resources from now on come in this culture.
        /// </summary>
        public static void ChangeCulture(CultureInfo culture)
        {
            Properties.Resources.Culture = culture;
        }
    }
}
