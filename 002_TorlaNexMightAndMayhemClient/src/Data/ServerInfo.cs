using System;
using System.Globalization;

namespace TorlaNex.MightAndMayhem.Client.Data
{
    /// <summary>
    /// Where the game server is, as the routing host answers it. The answer is plain text, one
    /// key=value pair per line (blank lines and unknown keys are skipped, keys are not case
    /// sensitive, ports are decimal):
    /// <code>
    /// instanceServer=127.0.0.1
    /// instancePort=7000
    /// relayServer=::1
    /// relayPort=7000
    /// assetServer=http://127.0.0.1:8080
    /// </code>
    /// The instance server is tried over IPv4 first, the relay over IPv6 after it.
    /// </summary>
    public class ServerInfo
    {
        public string _instanceServer;
        public int _instancePort;
        public string _relayServer;
        public int _relayPort;
        public string _assetServer;

        public ServerInfo()
        {
        }

        /// <summary>
        /// Reads the routing host's answer; see the class summary for the format.
        /// </summary>
        public ServerInfo(string text)
        {
            if (text == null)
            {
                return;
            }

            foreach (string rawLine in text.Split('\n'))
            {
                string line = rawLine.Trim();
                int split = line.IndexOf('=');
                if (split <= 0)
                {
                    continue;
                }

                string key = line.Substring(0, split).Trim().ToLowerInvariant();
                string value = line.Substring(split + 1).Trim();
                switch (key)
                {
                    case "instanceserver":
                        _instanceServer = value;
                        break;
                    case "instanceport":
                        _instancePort = int.Parse(value, CultureInfo.InvariantCulture);
                        break;
                    case "relayserver":
                        _relayServer = value;
                        break;
                    case "relayport":
                        _relayPort = int.Parse(value, CultureInfo.InvariantCulture);
                        break;
                    case "assetserver":
                        _assetServer = value;
                        break;
                }
            }
        }
    }
}
