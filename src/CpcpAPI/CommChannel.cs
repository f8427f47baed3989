namespace CpcpAPI
{
    /// <summary>
    /// Which comm channels a call concerns. ANY selects all of them.
    /// </summary>
    public enum CommChannelSelectionType
    {
        ANY = 0,
        ETHERNET = 1,
        WIFI = 2,
        VPN = 3,
    }

    /// <summary>
    /// The kind of a comm channel. Numbered as CommChannelSelectionType.
    /// </summary>
    public enum CommChannelType
    {
        UNKNOWN = 0,
        ETHERNET = 1,
        WIFI = 2,
        VPN = 3,
    }

    public enum CommChannelState
    {
        DISABLED = 0,
        ENABLED = 1,
    }

    /// <summary>
    /// A channel an application prefers, or the one a change notice reports. A null, empty or
    /// zero IP address and port 0 leave the choice to the service.
    /// </summary>
    public class CommChannel
    {
        public CommChannelSelectionType type;
        private string ipAddress;
        private int port;

        public CommChannel(CommChannelSelectionType type, string ipAddress, int port)
        {
            this.type = type;
            this.ipAddress = ipAddress;
            this.port = port;
        }

        public CommChannelSelectionType getType() { return type; }
        public string getIpAddress() { return ipAddress; }
        public int getPort() { return port; }
    }

    /// <summary>
    /// Arguments of Cpcp.CommChannelChangedNotification.
    /// </summary>
    public class CommChannelEventArgs
    {
        public CommChannel commChannel;

        public CommChannelEventArgs(CommChannel commChannel)
        {
            this.commChannel = commChannel;
        }
    }

    public class CommChannelConfiguration
    {
        public string ipV4addr;
        public string ipV6addr;
        public uint port;
        public string ssid;
        public string domainName;
    }

    /// <summary>
    /// A comm channel of a device. identifier is what SetCommChannel takes.
    /// </summary>
    public class CommChannelDescription
    {
        public CommChannelType type;
        public string identifier;
        public string name;
        public CommChannelState state;
        public CommChannelConfiguration configuration = new CommChannelConfiguration();
    }

    /// <summary>
    /// The comm channel in DeviceMetadata. type is one of the constants below.
    /// </summary>
    public class CommChannelInfo
    {
        public const string ETHERNET = "ETHERNET";
        public const string WIFI = "WIFI";
        public const string VPN = "VPN";
        public const string UNKNOWN = "UNKNOWN";

        public string type;
        public CommChannelProperties properties;
    }

    public class CommChannelProperties
    {
        public string id;
        public string addr;
        public string name;
    }
}
