using System;
using System.IO;

namespace mValneLix.Tests
{
    /// <summary>
    /// Where the build put what the tests run: the tests live in tests/bin/Configuration/net48.
    /// </summary>
    static class TestPaths
    {
        public static readonly string Configuration = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory).Parent.Name;
        public static readonly string Root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", ".."));
        public static readonly string Plugins = Path.Combine(Root, "001_mValneLix", "bin", Configuration, "net48", "Plugins");

        public static string NewFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "mValneLixTests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }
    }
}
