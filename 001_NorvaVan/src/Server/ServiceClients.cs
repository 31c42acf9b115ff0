namespace NorvaVan.Server
{
    // The client connections appConnections opens together. The local service takes its clients
    // once its ready pipe answers, so each connection waits for that pipe; a service that does not
    // answer in time is logged there.

    public static class P_CMActions
    {
        public static void connectGC3()
        {
            GlideActivityHandler.StartMonitor();
        }
    }

    public static class P_Listener
    {
        public static void connect()
        {
            GlideActivityHandler.StartMonitor();
        }
    }

    public static class P_UAListener
    {
        public static void connect()
        {
            GlideActivityHandler.StartMonitor();
        }
    }
}
