using System;
using System.IO;
using System.Runtime.CompilerServices;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Azure.Tests
{
    /// <summary>
    /// Points the app's data folder (the home folder, where settings and caches live) at a fresh temporary folder
    /// (also as the XDG documents folder, which .NET on Linux gives for SpecialFolder.Personal).
    /// </summary>
    public static class AppDataFolder
    {
        /// <summary>
        /// Runs before any test in the assembly, so even tests that never call UseFresh read and
        /// write a temporary home, not the real one.
        /// </summary>
        [ModuleInitializer]
        internal static void Initialize() => UseFresh();

        public static string UseFresh()
        {
            // Each call makes a new folder named by 32 hex digits, so nothing a previous test
            // stored carries over.
            var folder = Path.Combine(Path.GetTempPath(), "azure-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            // Environment variables are process-wide, which is why test parallelization is turned
            // off for the assembly.
            Environment.SetEnvironmentVariable("HOME", folder);
            Environment.SetEnvironmentVariable("XDG_DOCUMENTS_DIR", folder);
            return folder;
        }
    }
}
