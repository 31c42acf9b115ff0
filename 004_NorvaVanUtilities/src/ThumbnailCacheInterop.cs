using System;
using System.Runtime.InteropServices;

namespace NorvaVanUtilities
{
    // Shell thumbnail cache declarations, as shobjidl.h and thumbcache.h declare them.

    [Flags]
    public enum CLSCTX : uint
    {
        CLSCTX_INPROC_SERVER = 0x1,
        CLSCTX_INPROC_HANDLER = 0x2,
        CLSCTX_LOCAL_SERVER = 0x4,
        CLSCTX_REMOTE_SERVER = 0x10,
        CLSCTX_INPROC = CLSCTX_INPROC_SERVER | CLSCTX_INPROC_HANDLER
    }

    [Flags]
    public enum WTS_FLAGS : uint
    {
        WTS_EXTRACT = 0x0,
        WTS_INCACHEONLY = 0x1,
        WTS_FASTEXTRACT = 0x2,
        WTS_FORCEEXTRACTION = 0x4,
        WTS_SLOWRECLAIM = 0x8,
        WTS_EXTRACTDONOTCACHE = 0x20,
        WTS_SCALETOREQUESTEDSIZE = 0x40,
        WTS_SKIPFASTEXTRACT = 0x80,
        WTS_EXTRACTINPROC = 0x100
    }

    [Flags]
    public enum WTS_CACHEFLAGS : uint
    {
        WTS_DEFAULT = 0x0,
        WTS_LOWQUALITY = 0x1,
        WTS_CACHED = 0x2
    }

    public enum WTS_ALPHATYPE : uint
    {
        WTSAT_UNKNOWN = 0,
        WTSAT_RGB = 1,
        WTSAT_ARGB = 2
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct WTS_THUMBNAILID
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public byte[] rgbKey;
    }

    [ComImport, Guid("43826d1e-e718-42ee-bc55-a1e261c37bfe"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IShellItem
    {
        // Only handed from SHCreateItemFromParsingName to the cache; none of its methods is called.
    }

    [ComImport, Guid("091162a4-bc96-411f-aae8-c5122cd03363"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface ISharedBitmap
    {
        void GetSharedBitmap(out IntPtr phbm);
        void GetSize(out long pSize);
        void GetFormat(out WTS_ALPHATYPE pat);
        void InitializeBitmap(IntPtr hbm, WTS_ALPHATYPE wtsAT);
        void Detach(out IntPtr phbm);
    }

    [ComImport, Guid("F676C15D-596A-4ce2-8234-33996F445DB1"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IThumbnailCache
    {
        void GetThumbnail(IShellItem pShellItem, uint cxyRequestedThumbSize, WTS_FLAGS flags,
            out ISharedBitmap ppvThumb, out WTS_CACHEFLAGS pOutFlags, out WTS_THUMBNAILID pThumbnailID);
        void GetThumbnailByID(WTS_THUMBNAILID thumbnailID, uint cxyRequestedThumbSize,
            out ISharedBitmap ppvThumb, out WTS_CACHEFLAGS pOutFlags);
    }
}
