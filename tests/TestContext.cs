/*
 * Gives each test its own CContext by copying every file under the output's config folder, keeping
 * subfolders, into a new temporary folder and initializing CContext there.
 */
using System;
using System.IO;
using TWS_Context;
using TWS_Interfaces;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TWS.Tests
{
    /// <summary>
    /// Starts CContext on a fresh temporary copy of config/.
    /// </summary>
    public static class TestContext
    {
        public static string Start()
        {
            string folder = Path.Combine(Path.GetTempPath(), "tws-test-" + Guid.NewGuid().ToString("N"));
            string config = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "config");
            foreach (string file in Directory.GetFiles(config, "*", SearchOption.AllDirectories))
            {
                // Cutting off the config prefix keeps the relative path, so config/a/b.xml becomes
                // folder/a/b.xml.
                string copy = folder + file.Substring(config.Length);
                Directory.CreateDirectory(Path.GetDirectoryName(copy));
                File.Copy(file, copy);
            }
            CContext.Initialize(folder);
            return folder;
        }
    }
}
