using NorvaVanUtilities;
using System;
using System.IO;
using System.Reflection;
using System.Threading;

namespace UpdaterExample
{
    /// <summary>
    /// Does with the updater plug-in what NorvaVan does: loads HPUpdater.dll when it carries this
    /// program's key, runs the update analysis, then checks for and applies the updates of the
    /// titles given on the command line.
    /// </summary>
    class Program
    {
        static int Main(string[] titles)
        {
            if (titles.Length == 0)
            {
                Console.WriteLine("usage: UpdaterExample TITLE...");
                return 2;
            }
            IUpdater updater = null;
            string dll_file_path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "HPUpdater.dll");
            // As FakeUpdater.initUpdater: a file without this program's strong-name key is not loaded.
            if (!CryptUtil.CheckIfFileHasSamePublicKey(dll_file_path))
            {
                Console.WriteLine("HPUpdater.dll is refused: it is not signed with this program's key");
                return 1;
            }
            // As FakeUpdater.initUpdater: the first exported type that implements IUpdater.
            Assembly provider = Assembly.LoadFrom(dll_file_path);
            foreach (Type type in provider.GetExportedTypes())
            {
                if (type.GetInterface(typeof(IUpdater).FullName) != null)
                {
                    updater = provider.CreateInstance(type.FullName) as IUpdater;
                    break;
                }
            }
            if (updater == null)
            {
                Console.WriteLine("HPUpdater.dll holds no IUpdater");
                return 1;
            }
            using (var complete = new ManualResetEvent(false))
            {
                updater.RunAnalaysisComplete += (s, e) => complete.Set();
                Console.WriteLine("RunAnalaysis: " + updater.RunAnalaysis(1));
                complete.WaitOne();
            }
            string names = string.Join(", ", titles);
            Console.WriteLine("hasUpdates(" + names + "): " + updater.hasUpdates(titles));
            Console.WriteLine("Update(" + names + "): " + updater.Update(titles));
            return 0;
        }
    }
}
