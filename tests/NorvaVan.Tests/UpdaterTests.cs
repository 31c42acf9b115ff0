/*
 * Writes a two-title catalogue for each test and points UPDATE_CATALOGUE at it. It then runs the
 * Updater's analysis to completion and checks which titles report updates and what Update leaves
 * in the file.
 */
using NorvaVanUpdater;
using System;
using System.IO;
using System.Threading;
using Xunit;

namespace NorvaVan.Tests
{
    /// <summary>
    /// The updater plug-in over the HP.SupportAssistant stand-in, whose catalogue file the
    /// UPDATE_CATALOGUE variable names.
    /// </summary>
    public class UpdaterTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own file.
        /// </summary>
        private readonly string m_catalogue = Path.Combine(Path.GetTempPath(), "NorvaVan.Tests." + Path.GetRandomFileName() + ".json");

        public UpdaterTests()
        {
            File.WriteAllText(m_catalogue, "{\"NorvaVan\": [{\"UpdateId\": \"NV-1.1\"}], \"Other\": [{\"UpdateId\": \"OT-2.0\"}]}");
            Environment.SetEnvironmentVariable("UPDATE_CATALOGUE", m_catalogue);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("UPDATE_CATALOGUE", null);
            File.Delete(m_catalogue);
        }

        // Runs the analysis and waits, at most 20 s, for RunAnalaysisComplete (the plug-in polls every 5 s).
        private static Updater Analysed()
        {
            var updater = new Updater();
            using (var complete = new ManualResetEvent(false))
            {
                // Subscribed before the run starts, so a quick completion is not missed.
                updater.RunAnalaysisComplete += (s, e) => complete.Set();
                Assert.True(updater.RunAnalaysis(1));
                // 20 s leaves room for four 5 s polls.
                Assert.True(complete.WaitOne(20000));
            }
            return updater;
        }

        [Fact]
        public void AnalysisCompletesAndFindsTheTitlesUpdates()
        {
            Updater updater = Analysed();
            Assert.True(updater.hasAnalysisRun());
            Assert.True(updater.hasUpdates(new[] { "NorvaVan" }));
            Assert.False(updater.hasUpdates(new[] { "Missing" }));
        }

        [Fact]
        public void UpdateAppliesTheTitlesUpdatesThenHasNothingToApply()
        {
            Updater updater = Analysed();
            Assert.True(updater.hasUpdates(new[] { "NorvaVan" }));
            Assert.True(updater.Update(new[] { "NorvaVan" }));
            Assert.False(updater.hasUpdates(new[] { "NorvaVan" }));
            string left = File.ReadAllText(m_catalogue);
            // Only the NorvaVan entry is removed; the other title's update stays.
            Assert.DoesNotContain("NV-1.1", left);
            Assert.Contains("OT-2.0", left);
            // With nothing left to apply, a second Update gives false.
            Assert.False(updater.Update(new[] { "NorvaVan" }));
        }
    }
}
