/*
 * Runs the NorvaVanNetworkConfig program through its Main, either by reflection or as a started
 * process, and reads the result back through NetworkListManagerWrapper. Each test sits in a
 * TempWorkplace, whose empty data folder makes every network start out public. The explorer tests
 * read back files that scripts write, or the log events the program records.
 */
using log4net.Appender;
using log4net.Config;
using Microsoft.WindowsAPICodePack.Net;
using NorvaVanUtilities;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace NorvaVan.Tests
{
    /// <summary>
    /// NorvaVanNetworkConfig.exe run as the user or the shell runs it, through its Main.
    /// </summary>
    [Collection(TempWorkplace.Collection)]
    public class NetworkConfigTests
    {
        private static void Run(params string[] args)
        {
            // Main is static, so the target is null; the array is wrapped so that it becomes
            // Main's single argument.
            typeof(NorvaVanNetworkConfig.Util).Assembly.EntryPoint.Invoke(null, new object[] { args });
        }

        private static bool IsPublic(string networkName)
        {
            return new NetworkListManagerWrapper().IsNetworkTypePublic(networkName);
        }

        /// <summary>
        /// The tests take element 0 as the network to change and the rest as networks that must
        /// stay public, so they need at least one connection.
        /// </summary>
        private static string[] Networks()
        {
            return NetworkListManager.GetNetworkConnections().Select(conn => conn.Network.Name).ToArray();
        }

        [Fact]
        public void NamedNetworkBecomesPrivateAndNoOther()
        {
            using (new TempWorkplace())
            {
                string[] networks = Networks();
                // An unknown name comes first, and it must leave the first network public.
                Run("no-such-network");
                Assert.True(IsPublic(networks[0]));
                Run(networks[0]);
                Assert.False(IsPublic(networks[0]));
                Assert.All(networks.Skip(1), other => Assert.True(IsPublic(other)));
            }
        }

        [Fact]
        public async Task TurnOnStartsTheConfigProgramBesideTheProgramOnTheNetwork()
        {
            using (new TempWorkplace())
            {
                string network = Networks()[0];
                // As the network banner's Turn on, run from the program's folder.
                Directory.SetCurrentDirectory(System.AppDomain.CurrentDomain.BaseDirectory);
                // The quotes keep a network name with spaces as one argument.
                Assert.True(await ProcessUtil.StartProcessFromCurrentWorkingDir(NorvaVanNetworkConfig.Util.GetExecutableName(), "\"" + network + "\"", true));
                Assert.False(IsPublic(network));
            }
        }

        [Fact]
        public void NoArgumentEndsAtOnce()
        {
            using (new TempWorkplace())
            {
                Run();
                Assert.All(Networks(), network => Assert.True(IsPublic(network)));
            }
        }

        [Fact]
        public void ExplorerStartsHpoaWithTheJoinedArgumentsWhenTheProgramIsNotRunning()
        {
            using (var place = new TempWorkplace())
            {
                // The script writes args.tmp and then renames it, so hpoa-args.txt only appears
                // once it is complete and the polling loop never reads a half-written record.
                place.Script("hpoa.exe", "printf '%s|' \"$@\" > args.tmp && mv args.tmp hpoa-args.txt");
                Run("explorer", "a b.txt", "c.txt");
                string record = Path.Combine(place.Folder, "hpoa-args.txt");
                // Polls up to 100 times at 100 ms, about 10 s in all.
                for (int wait = 0; wait < 100 && !File.Exists(record); ++wait)
                {
                    Thread.Sleep(100);
                }
                // Three arguments arrive, and the space in "a b.txt" stays inside one of them.
                Assert.Equal("explorer|a b.txt|c.txt|", File.ReadAllText(record));
            }
        }

        [Fact]
        public void ExplorerGoesToThePipeWhenHpoaIsMissingOrTheProgramRuns()
        {
            // The pipe's name needs the user's SID, which only Windows gives; elsewhere (and on
            // Windows with no program listening) sending fails, and the failure is only logged.
            var repository = log4net.LogManager.GetRepository(typeof(NorvaVanNetworkConfig.Util).Assembly);
            var log = new MemoryAppender();
            BasicConfigurator.Configure(repository, log);
            try
            {
                using (var place = new TempWorkplace())
                {
                    Run("explorer", "a.txt");

                    place.Script("hpoa.exe", "touch hpoa-ran.txt");
                    string program = Path.Combine(place.Folder, "NorvaVan");
                    // A process named NorvaVan, alive for up to 30 s, sets up the case where
                    // hpoa.exe must not start even though it is present.
                    File.Copy("/bin/sleep", program);
                    TempWorkplace.MakeExecutable(program);
                    using (var running = Process.Start(new ProcessStartInfo(program, "30") { UseShellExecute = false }))
                    {
                        Run("explorer", "a.txt");
                        running.Kill();
                        running.WaitForExit();
                    }
                    // Gives a wrongly started hpoa.exe time to create its file before the check.
                    Thread.Sleep(500);
                    Assert.False(File.Exists(Path.Combine(place.Folder, "hpoa-ran.txt")));
                }
            }
            finally
            {
                repository.ResetConfiguration();
            }
            // One failed pipe send per explorer call, each one logged by ProfileLauncher.
            Assert.Equal(2, log.GetEvents().Count(e => e.LoggerName == "ProfileLauncher" && e.RenderedMessage.StartsWith("Error Message:")));
        }
    }
}
