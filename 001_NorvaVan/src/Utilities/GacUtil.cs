/*
 * Checks whether an assembly is registered in the global assembly cache by calling the fusion.dll
 * assembly cache through COM interop. IsAssemblyInGAC creates the cache object with
 * CreateAssemblyCache, then asks QueryAssemblyInfo about the name.
 */
using System;
using System.Runtime.InteropServices;

namespace NorvaVan.Utilities
{
    public static class GacUtil
    {
        /// <summary>
        /// Methods of a ComImport interface are called by their position in the COM vtable, so
        /// their declared order must stay as it is. PreserveSig returns raw result codes instead of
        /// throwing.
        /// </summary>
        [ComImport]
        [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        [Guid("e707dcde-d1cd-11d2-bab9-00c04f8eceae")]
        interface IAssemblyCache
        {
            [PreserveSig()]
            int UninstallAssembly(Int32 dwFlags, [MarshalAs(UnmanagedType.LPWStr)] String pszAssemblyName, ref AssemblyInfo pRefData);

            [PreserveSig()]
            IntPtr QueryAssemblyInfo(Int32 flags, [MarshalAs(UnmanagedType.LPWStr)] String assemblyName, ref AssemblyInfo assemblyInfo);

            [PreserveSig()]
            Int32 CreateAssemblyCacheItem(Int32 dwFlags, [MarshalAs(UnmanagedType.LPWStr)] String pszAssemblyName, out Int32 ppAsmItem, [MarshalAs(UnmanagedType.LPWStr)] String pszManifestFilePath);

            [PreserveSig()]
            Int32 CreateAssemblyScavenger(
                                            out Int32 ppAsmScavenger);

            [PreserveSig()]
            Int32 InstallAssembly(Int32 dwFlags, [MarshalAs(UnmanagedType.LPWStr)] String pszAssemblyFilePath,
                                    ref Int32 pRefData);
        }

        /// <summary>
        /// Sequential layout keeps the fields in declared order for the native side, which receives
        /// the struct by reference.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct AssemblyInfo
        {
            public Int32 cbAssemblyInfo;    // size of this structure for future expansion
            public Int32 assemblyFlags;
            public Int64 assemblySizeInKB;
            [MarshalAs(UnmanagedType.LPWStr)]
            public String currentAssemblyPath;
            public Int32 cchBuf;            // size of path buf.
        }

        [DllImport("fusion.dll", CharSet = CharSet.Auto)]
        static extern IntPtr CreateAssemblyCache(out IAssemblyCache ppAsmCache, int reserved);

        public static bool IsAssemblyInGAC(string assemblyName)
        {
            var aInfo = new AssemblyInfo();
            // Gives a 512-character buffer of null characters for the assembly path, with cchBuf
            // holding its length.
            aInfo.cchBuf = 512;
            aInfo.currentAssemblyPath = new string('\0', aInfo.cchBuf);

            IAssemblyCache ac;
            // The HRESULT arrives as an IntPtr, and zero means the cache object was created.
            IntPtr pac = CreateAssemblyCache(out ac, 0);
            if (pac == IntPtr.Zero)
            {
                var hr = ac.QueryAssemblyInfo(0x00000001,
                                            assemblyName, ref aInfo);
                // A zero query result counts as found; any other code gives false.
                return hr == IntPtr.Zero;
            }
            else
            {
                // Throws for failure codes. For a non-zero success code it returns, and the method
                // falls through to false.
                Marshal.ThrowExceptionForHR(pac.ToInt32());
            }

            return false;
        }

    }
}
