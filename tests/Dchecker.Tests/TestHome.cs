using System;
using System.IO;
using System.Runtime.CompilerServices;

namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Method, Inherited = false)]
    internal sealed class ModuleInitializerAttribute : Attribute { }
}

namespace Dchecker.Tests
{
    /// <summary>
    /// The program finds its files from the working directory, and FileIO keeps it from its first
    /// use: every test of this assembly runs in one fresh temporary home.
    /// </summary>
    internal static class TestHome
    {
        public static string Folder { get; private set; }

        [ModuleInitializer]
        internal static void Create()
        {
            Folder = Path.Combine(Path.GetTempPath(), "dchecker-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Folder);
            // The label library that ships with the program.
            string shipped = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Storage");
            foreach (string file in Directory.GetFiles(shipped, "*", SearchOption.AllDirectories))
            {
                string target = Folder + file.Substring(AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/', '\\').Length);
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target);
            }
            Directory.SetCurrentDirectory(Folder);
        }
    }
}
