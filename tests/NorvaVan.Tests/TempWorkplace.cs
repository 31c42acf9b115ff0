using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace NorvaVan.Tests
{
    /// <summary>
    /// Tests that change process-wide state (the current directory, the environment, WebUtil's
    /// timeout, the static URLs) run alone, never beside another test.
    /// </summary>
    [CollectionDefinition(TempWorkplace.Collection, DisableParallelization = true)]
    public class ProcessStateCollection
    {
    }

    /// <summary>
    /// A fresh folder that is the current directory and holds the user's local application data
    /// (where the network list keeps its categories) until disposed; the earlier ones come back then.
    /// </summary>
    internal sealed class TempWorkplace : IDisposable
    {
        public const string Collection = "Process state";

        private readonly string m_savedDirectory = Directory.GetCurrentDirectory();
        private readonly string m_savedDataHome = Environment.GetEnvironmentVariable("XDG_DATA_HOME");

        public string Folder { get; } = Path.Combine(Path.GetTempPath(), "NorvaVan.Tests." + Path.GetRandomFileName());

        public TempWorkplace()
        {
            Directory.CreateDirectory(Folder);
            Directory.SetCurrentDirectory(Folder);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(Folder, "data"));
        }

        /// <summary>
        /// Writes an executable shell script into the folder.
        /// </summary>
        public string Script(string name, string body)
        {
            string path = Path.Combine(Folder, name);
            File.WriteAllText(path, "#!/bin/sh\n" + body + "\n");
            MakeExecutable(path);
            return path;
        }

        public static void MakeExecutable(string path)
        {
            using (var chmod = Process.Start(new ProcessStartInfo("chmod", "+x \"" + path + "\"") { UseShellExecute = false }))
            {
                chmod.WaitForExit();
            }
        }

        public void Dispose()
        {
            Directory.SetCurrentDirectory(m_savedDirectory);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", m_savedDataHome);
            Directory.Delete(Folder, true);
        }
    }
}
