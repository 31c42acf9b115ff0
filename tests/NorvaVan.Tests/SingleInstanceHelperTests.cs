/*
 * Checks that SingleInstanceHelper.AmIFirst holds the named mutex against a second owner on
 * another thread, and that Cleanup gives it up.
 */
using NorvaVanUtilities;
using System.Threading;
using Xunit;

namespace NorvaVan.Tests
{
    public class SingleInstanceHelperTests
    {
        // Another copy of the program holds the same named mutex from its own thread.
        private static bool OtherCopyCanOwn()
        {
            bool owned = false;
            // A separate thread is needed because a Mutex belongs to a thread, and a thread can
            // take again a mutex it already owns.
            var other = new Thread(() =>
            {
                using (var mutex = new Mutex(false, @"Local\OrbitAndContextMenuSingleInstanceHelper"))
                {
                    owned = mutex.WaitOne(100);
                    if (owned) mutex.ReleaseMutex();
                }
            });
            other.Start();
            other.Join();
            return owned;
        }

        [Fact]
        public void SecondOwnerIsRefusedUntilTheFirstCleansUp()
        {
            Assert.True(SingleInstanceHelper.AmIFirst());
            Assert.False(OtherCopyCanOwn());
            SingleInstanceHelper.Cleanup();
            Assert.True(OtherCopyCanOwn());
        }
    }
}
