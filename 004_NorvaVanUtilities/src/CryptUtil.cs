using log4net;
using System;
using System.Linq;
using System.Reflection;

namespace NorvaVanUtilities
{
    public static class CryptUtil
    {
        private static ILog m_log = LogManager.GetLogger(typeof(CryptUtil));

        /// <summary>
        /// True when the file is an assembly signed with the running program's strong-name key.
        /// A program without a strong-name key accepts no file.
        /// </summary>
        public static bool CheckIfFileHasSamePublicKey(string path)
        {
            try
            {
                Assembly program = Assembly.GetEntryAssembly();
                byte[] programKey = (program == null) ? null : program.GetName().GetPublicKey();
                if (programKey == null || programKey.Length == 0)
                {
                    return false;
                }
                byte[] fileKey = AssemblyName.GetAssemblyName(path).GetPublicKey();
                return fileKey != null && programKey.SequenceEqual(fileKey);
            }
            catch (Exception ex)
            {
                m_log.Debug("CheckIfFileHasSamePublicKey: " + path + ": " + ex.Message);
                return false;
            }
        }
    }
}
