/*
 * Gives each test a fresh copy of the install folder's files (out/, without the assemblies) and
 * points the program at it through REPORTER_HOME.
 */
using System;
using System.IO;

namespace Tests.Support
{
    public static class TestHome
    {
        /// <summary>
        /// Copies the test output folder into a new temp folder with a unique name and points
        /// REPORTER_HOME at it for the whole process. Earlier copies are not deleted, and because
        /// the variable is shared, tests that call this must run one at a time.
        /// </summary>
        public static string Fresh()
        {
            string source = AppDomain.CurrentDomain.BaseDirectory;
            string home = Path.Combine(Path.GetTempPath(), "reporter-test-" + Guid.NewGuid().ToString("N"));
            Copy(source, home, true);
            Environment.SetEnvironmentVariable("REPORTER_HOME", home);
            return home;
        }

        private static void Copy(string from, string to, bool top)
        {
            Directory.CreateDirectory(to);
            foreach (string file in Directory.GetFiles(from))
            {
                string ext = Path.GetExtension(file);
                // Assemblies and symbol files are skipped only at the top level; nested folders
                // copy every file.
                if (top && (ext == ".dll" || ext == ".exe" || ext == ".pdb"))
                    continue;
                File.Copy(file, Path.Combine(to, Path.GetFileName(file)));
            }
            // At the top level, a subfolder is copied when it holds PluginConfig.xml or contains
            // no satellite resource assemblies. Below the top, every subfolder is copied.
            foreach (string dir in Directory.GetDirectories(from))
                if (!top || File.Exists(Path.Combine(dir, "PluginConfig.xml")) || Directory.GetFiles(dir, "*.resources.dll").Length == 0)
                    Copy(dir, Path.Combine(to, Path.GetFileName(dir)), false);
        }
    }
}
