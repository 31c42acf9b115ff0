using log4net;
using System.Threading;

namespace NorvaVanUtilities
{
    /// <summary>
    /// Helper class to restrict running of multiple instances of a program.
    /// Uses a Mutex object.
    /// </summary>
    public static class SingleInstanceHelper
    {
        static SingleInstanceHelper()
        {

        }

        //holding a reference so it doesn't get garbage collected. Represents a lock
        //If the object gets garbage collected, the helper loses ownership of the Mutex.
        private static Mutex m_Mutex;

        private const string m_globalMutexId = @"Local\{5ECCCE7A-F44C-45B0-9B83-7D568EAEE969}";

        /// <summary>
        /// Method to find whether it is the first process running
        /// or not
        /// </summary>
        /// <returns>returns whether it is the first process running or not</returns>
        public static bool AmIFirst()
        {
            // The name has the Local prefix, so only one instance is enforced per login session.
            // It differs from m_globalMutexId, which is never used.
            m_Mutex = new Mutex(false, @"Local\OrbitAndContextMenuSingleInstanceHelper");
            // Passing true for exitContext matters only in synchronized contexts. Ownership
            // belongs to the calling thread, so Cleanup must run on that thread to release it.
            if (m_Mutex.WaitOne(100, true))
            {
                return true;
            }
            else
            {
                // Only a losing instance closes its handle here; the winner keeps holding the
                // mutex until Cleanup or process exit.
                m_Mutex.Close();
                m_Mutex = null;
                return false;
            }
        }

        /// <summary>
        /// Cleanup the Mutex
        /// </summary>
        public static void Cleanup()
        {
            if (m_Mutex != null)
            {
                m_Mutex.ReleaseMutex();
                m_Mutex.Close();
                m_Mutex = null;
            }
        }
    }
}
