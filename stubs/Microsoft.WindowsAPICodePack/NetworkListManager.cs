// Stand-in for the Windows API Code Pack's network list (Microsoft.WindowsAPICodePack.Net), holding
// only what NorvaVanUtilities calls. It lists this machine's network interfaces that are up as
// networks, and keeps each network's category in a file in the user's local application data, so
// that a later run sees what an earlier one set. A network not yet in the file is public.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Text;

namespace Microsoft.WindowsAPICodePack.Net
{
    public enum NetworkCategory
    {
        Public,
        Private,
        Authenticated
    }

    public static class NetworkListManager
    {
        public static IEnumerable<NetworkConnection> GetNetworkConnections()
        {
            return NetworkInterface.GetAllNetworkInterfaces()
                .Where(nic => nic.OperationalStatus == OperationalStatus.Up)
                .Select(nic => new NetworkConnection(new Network(nic.Name)))
                .ToList();
        }
    }

    public class NetworkConnection
    {
        internal NetworkConnection(Network network)
        {
            Network = network;
        }

        public Network Network { get; private set; }
    }

    public class Network
    {
        internal Network(string name)
        {
            Name = name;
            using (var md5 = MD5.Create())
            {
                NetworkId = new Guid(md5.ComputeHash(Encoding.UTF8.GetBytes(name)));
            }
        }

        public string Name { get; private set; }

        public Guid NetworkId { get; private set; }

        public NetworkCategory Category
        {
            get
            {
                string stored;
                return ReadCategories().TryGetValue(NetworkId.ToString(), out stored)
                    ? (NetworkCategory)Enum.Parse(typeof(NetworkCategory), stored)
                    : NetworkCategory.Public;
            }
            set
            {
                var categories = ReadCategories();
                categories[NetworkId.ToString()] = value.ToString();
                Directory.CreateDirectory(Path.GetDirectoryName(StorePath));
                File.WriteAllLines(StorePath, categories.Select(entry => entry.Key + "=" + entry.Value));
            }
        }

        private static string StorePath
        {
            get
            {
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                    "NetworkList", "categories.txt");
            }
        }

        private static Dictionary<string, string> ReadCategories()
        {
            if (!File.Exists(StorePath))
            {
                return new Dictionary<string, string>();
            }
            return File.ReadAllLines(StorePath)
                .Select(line => line.Split('='))
                .Where(parts => parts.Length == 2)
                .ToDictionary(parts => parts[0], parts => parts[1]);
        }
    }
}
