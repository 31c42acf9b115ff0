/*
 * Integer event codes, numbered upward from 1025, one for each refresh or user-link notification.
 */
using Newtonsoft.Json;

namespace NorvaVan.Server
{
    public class ServerEvent
    {
        public const int REFRESH_TUMBNAILS = 1025;
        public const int REFRESH_USERS = 1026;
        public const int REFRESH_HUB_STATUS = 1027;
        public const int CURRENT_USER_LINKED = 1028;
    }
}
