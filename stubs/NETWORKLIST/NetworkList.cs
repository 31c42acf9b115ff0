// Stand-in for the Network List Manager's COM interop (netprofm.dll's type library), holding only
// what NorvaVanUtilities uses, declared as Windows declares it. There is no COM off Windows.
using System;
using System.Runtime.InteropServices;

namespace NETWORKLIST
{
    [Flags]
    public enum NLM_CONNECTIVITY
    {
        NLM_CONNECTIVITY_DISCONNECTED = 0x0000,
        NLM_CONNECTIVITY_IPV4_NOTRAFFIC = 0x0001,
        NLM_CONNECTIVITY_IPV6_NOTRAFFIC = 0x0002,
        NLM_CONNECTIVITY_IPV4_SUBNET = 0x0010,
        NLM_CONNECTIVITY_IPV4_LOCALNETWORK = 0x0020,
        NLM_CONNECTIVITY_IPV4_INTERNET = 0x0040,
        NLM_CONNECTIVITY_IPV6_SUBNET = 0x0100,
        NLM_CONNECTIVITY_IPV6_LOCALNETWORK = 0x0200,
        NLM_CONNECTIVITY_IPV6_INTERNET = 0x0400
    }

    /// <summary>
    /// The manager's interface; the program only asks it for its connection points.
    /// </summary>
    [ComImport, Guid("DCB00000-570F-4A9B-8D69-199FDBA5723B"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface INetworkListManager
    {
    }

    [ComImport, Guid("DCB00001-570F-4A9B-8D69-199FDBA5723B"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface INetworkListManagerEvents
    {
        void ConnectivityChanged(NLM_CONNECTIVITY newConnectivity);
    }

    [ComImport, Guid("DCB00000-570F-4A9B-8D69-199FDBA5723B"), CoClass(typeof(NetworkListManagerClass))]
    public interface NetworkListManager : INetworkListManager
    {
    }

    [ComImport, Guid("DCB00C01-570F-4A9B-8D69-199FDBA5723B"), ClassInterface(ClassInterfaceType.None)]
    public class NetworkListManagerClass
    {
    }
}
